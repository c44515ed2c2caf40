using UnityEngine;

public class PopupPanel : MonoBehaviour
{
    public virtual void Awake()
    {
    }

    public virtual void Start()
    {
        if (MenuSFXManager.Instance != null)
        {
            MenuSFXManager.Instance.Play("open-popup");
        }
    }

    /// <summary>
    /// Closing twice does nothing the second time: a popup no longer in PopupSpawner's list is
    /// already closed.
    /// </summary>
    public void Close()
    {
        if (!PopupSpawner.Instance.popups.Remove(gameObject))
        {
            return;
        }
        if (MenuSFXManager.Instance != null)
        {
            MenuSFXManager.Instance.Play("close-popup");
        }
        Destroy(gameObject);
        PopupSpawner.Instance.checkLock();
    }

    public void CloseWithDelay(float seconds)
    {
        Invoke("Close", seconds);
    }
}
