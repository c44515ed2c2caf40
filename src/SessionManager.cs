/*
 * Routes session navigation: logout, starting the game, restarting at the launcher and returning
 * to the menu all end in a SceneChangeManager scene change started from this persistent object.
 */
using System.Collections;
using Facebook.Unity;
using UnityEngine;

public class SessionManager : MonoBehaviour
{
    private static SessionManager instance = null; // Create an object in a static state

    public static SessionManager Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void FacebookLogout()
    {
        StartCoroutine(Logout());
    }

    /// <summary>
    /// Logout takes about 2.5 seconds: one second after the Facebook logout the status text
    /// changes, and 1.5 seconds later the launcher starts loading and the popup closes.
    /// </summary>
    IEnumerator Logout()
    {
        StatusPopupPanel popup = PopupSpawner.Instance.SpawnStatusPopup("Logging out...");
        FB.LogOut();
        yield return new WaitForSeconds(1f);
        popup.titleText.text = "Logged out. Back to start screen.";
        yield return new WaitForSeconds(1.5f);
        StartCoroutine(SceneChangeManager.Instance.ChangeSceneWithDelay("Launcher", 0f));
        popup.CloseWithDelay(0f);
    }

    public void StartGame(float delay)
    {
        // The scene change runs as a coroutine on this object, which survives scene loads, so
        // unloading the old scene does not cut it short.
        StartCoroutine(SceneChangeManager.Instance.ChangeSceneWithDelay("Game", delay));
    }

    public void Restart(float delay)
    {
        StartCoroutine(SceneChangeManager.Instance.ChangeSceneWithDelay("Launcher", delay));
    }

    public void BackToMenu(float delay)
    {
        StartCoroutine(SceneChangeManager.Instance.ChangeSceneWithDelay("Menu", delay));
    }
}
