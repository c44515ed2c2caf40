using UnityEngine.UI;

public class NotificationPopupPanel : PopupPanel
{
    public Text titleText;
    public Button button;

    /// <summary>
    /// Callers add their listeners right after spawning, so they run before this closing one.
    /// </summary>
    public override void Start()
    {
        base.Start();
        button.onClick.AddListener(Close);
    }
}
