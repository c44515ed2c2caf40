/*
 * Creates popups from prefabs and locks the main UI while any popup is open. A single instance
 * survives scene loads; on each scene change it looks up the canvas named "Main Canvas", destroys
 * every tracked popup and recomputes the lock. Each Spawn method follows the same steps:
 * instantiate, parent under the spawner, add to the list, lock the canvas, set the title, and
 * return the panel so the caller can fill in the rest. checkLock is the only place that changes
 * the canvas's interactable state, based solely on how many popups are in the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PopupSpawner : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake keeps this slot; later copies destroy their own GameObject.
    /// </summary>
    private static PopupSpawner instance = null;
    public static PopupSpawner Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Tracks every spawned popup that has not been removed; its count alone decides whether the
    /// main UI is locked.
    /// </summary>
    public List<GameObject> popups;
    /// <summary>
    /// Found by name, so only an active object called exactly "Main Canvas" is picked up; it is
    /// refreshed on every active scene change.
    /// </summary>
    private GameObject mainCanvas;

    public GameObject statusPopupPrefab;
    public GameObject fullpageStatusPopupPrefab;
    public GameObject fullpageNotificationPopupPrefab;

    public GameObject fullpageLoadingPopupPrefab;
    public GameObject notificationPopupPrefab;
    public GameObject newsPopupPrefab;
    public GameObject levelRewardPopupPrefab;
    public GameObject levelLoadoutPopupPrefab;
    public GameObject purchasePopupPrefab;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // Keeps the spawner, and the popups parented under it, alive when a new scene loads.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        popups = new List<GameObject>();
        mainCanvas = GameObject.Find("Main Canvas");
    }

    // Use this for initialization
    private void Start()
    {
        // Subscribing here means every active scene switch refreshes the canvas reference and
        // clears the popups.
        UnityEngine.SceneManagement.SceneManager.activeSceneChanged
            += ChangeCanvas;
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void ChangeCanvas(Scene previousScene, Scene nextScene)
    {
        Debug.LogFormat(
            "SceneManager.activeSceneChanged: {0} -> {1}",
            previousScene.name, nextScene.name);
        // The canvas must be looked up again because the previous scene's canvas is gone.
        mainCanvas = GameObject.Find("Main Canvas");
        KillAllPopups();
        // KillAllPopups does not update the lock itself, so this call is what unlocks the new
        // scene's canvas once the list is empty.
        checkLock();
    }

    public StatusPopupPanel SpawnStatusPopup(string title)
    {
        GameObject newStatusPopup = Instantiate(
            statusPopupPrefab);
        // Popups go under the spawner rather than under the main canvas, so they stay clickable
        // while that canvas is made non-interactable; passing false keeps the prefab's local
        // layout.
        newStatusPopup.transform.SetParent(
            this.transform, false);

        popups.Add(newStatusPopup);
        // Called after adding to the list, so the count is at least one and the canvas is locked.
        checkLock();

        // The prefab must carry a StatusPopupPanel, or the title assignment below fails.
        StatusPopupPanel popupPanel =
            newStatusPopup.GetComponent<StatusPopupPanel>();

        popupPanel.titleText.text = title;
        return popupPanel;
    }

    public FullpageStatusPopupPanel SpawnFullpageStatusPopup(string title)
    {
        GameObject newFullpageStatusPopup = Instantiate(
            fullpageStatusPopupPrefab);
        newFullpageStatusPopup.transform.SetParent(
            this.transform, false);

        popups.Add(newFullpageStatusPopup);
        checkLock();

        FullpageStatusPopupPanel popupPanel =
            newFullpageStatusPopup.GetComponent<FullpageStatusPopupPanel>();

        popupPanel.titleText.text = title;
        return popupPanel;
    }

    /// <summary>
    /// Same spawn sequence as above, using the full-page notification prefab.
    /// </summary>
    public FullpageNotificationPopupPanel SpawnFullpageNotificationPopup(string title)
    {
        GameObject newFullpageNotificationPopup = Instantiate(
            fullpageNotificationPopupPrefab);
        newFullpageNotificationPopup.transform.SetParent(
            this.transform, false);

        popups.Add(newFullpageNotificationPopup);
        checkLock();

        FullpageNotificationPopupPanel popupPanel =
            newFullpageNotificationPopup.GetComponent<FullpageNotificationPopupPanel>();

        popupPanel.titleText.text = title;
        return popupPanel;
    }

    /// <summary>
    /// Same spawn sequence, returning the loading panel from the full-page loading prefab.
    /// </summary>
    public LoadingPopupPanel SpawnFullpageLoadingPopup(string title)
    {
        GameObject newFullpageLoadingPopup = Instantiate(
            fullpageLoadingPopupPrefab);
        newFullpageLoadingPopup.transform.SetParent(
            this.transform, false);

        popups.Add(newFullpageLoadingPopup);
        checkLock();

        LoadingPopupPanel popupPanel =
            newFullpageLoadingPopup.GetComponent<LoadingPopupPanel>();

        popupPanel.titleText.text = title;
        return popupPanel;
    }

    public NotificationPopupPanel SpawnNotificationPopup(string title)
    {
        GameObject newNotificationPopup = Instantiate(
            notificationPopupPrefab);
        newNotificationPopup.transform.SetParent(
            this.transform, false);

        popups.Add(newNotificationPopup);
        checkLock();

        NotificationPopupPanel popupPanel =
            newNotificationPopup.GetComponent<NotificationPopupPanel>();

        popupPanel.titleText.text = title;
        return popupPanel;
    }

    public NewsPopupPanel SpawnNewsPopup(string title)
    {
        GameObject newNewsPopup = Instantiate(
            newsPopupPrefab);
        newNewsPopup.transform.SetParent(
            this.transform, false);

        popups.Add(newNewsPopup);
        checkLock();

        NewsPopupPanel popupPanel =
            newNewsPopup.GetComponent<NewsPopupPanel>();

        popupPanel.titleText.text = title;
        return popupPanel;
    }

    public LevelRewardPopupPanel SpawnLevelRewardPopupPanel(string title)
    {
        GameObject newPopup = Instantiate(
            levelRewardPopupPrefab);
        newPopup.transform.SetParent(
            this.transform, false);

        popups.Add(newPopup);
        checkLock();

        LevelRewardPopupPanel popupPanel =
            newPopup.GetComponent<LevelRewardPopupPanel>();

        popupPanel.titleText.text = title;
        return popupPanel;
    }

    public LevelLoadoutPopupPanel SpawnLevelloadoutPopupPanel(string title)
    {
        GameObject newPopup = Instantiate(
            levelLoadoutPopupPrefab);
        newPopup.transform.SetParent(
            this.transform, false);

        popups.Add(newPopup);
        checkLock();

        LevelLoadoutPopupPanel popupPanel =
            newPopup.GetComponent<LevelLoadoutPopupPanel>();

        popupPanel.titleText.text = title;
        return popupPanel;
    }

    /// <summary>
    /// Same spawn sequence for the purchase prefab; the caller fills in the price details on the
    /// returned panel.
    /// </summary>
    public PurchasePopupPanel SpawnPurchasePopupPanel(string title)
    {
        GameObject newPopup = Instantiate(
            purchasePopupPrefab);
        newPopup.transform.SetParent(
            this.transform, false);

        popups.Add(newPopup);
        checkLock();

        PurchasePopupPanel popupPanel =
            newPopup.GetComponent<PurchasePopupPanel>();

        popupPanel.titleText.text = title;
        return popupPanel;
    }

    /// <summary>
    /// Logs and returns without touching the UI if the canvas or its CanvasGroup is missing.
    /// Otherwise the canvas is interactable only when no popups are tracked.
    /// </summary>
    public void checkLock()
    {
        if (mainCanvas == null)
        {
            Debug.LogError(
                "PopupSpawner.mainCanvas: reference is null.");
            return;
        }
        CanvasGroup canvasGroup = mainCanvas.GetComponent<CanvasGroup>();

        if (canvasGroup == null)
        {
            Debug.LogError(
                "PopupSpawner.mainCanvas: Canvas Group component is required on Main Canvas game object.");
            return;
        }

        if (popups.Count == 0)
        {
            Debug.Log("unlock UI");
            canvasGroup.interactable = true;
        }
        else
        {
            Debug.Log("lock UI");
            canvasGroup.interactable = false;
        }
    }

    public void KillAllPopups()
    {
        // Iterates backward so RemoveAt never shifts an entry that has not been visited yet.
        for (int a = popups.Count - 1; a >= 0; a--)
        {
            Destroy(popups[a]);
            popups.RemoveAt(a);
        }
    }
}
