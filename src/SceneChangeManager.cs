/*
 * Changes scenes from a persistent singleton: it releases unused assets, shows a full-page loading
 * popup, waits the given delay, then loads the target scene asynchronously and hands that
 * operation to the popup. The two ChangeSceneWithDelay overloads differ only in taking a scene
 * name or a build index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SceneChangeManager : MonoBehaviour
{
    private static SceneChangeManager instance = null;
    /// <summary>
    /// Cached once in Start; if no PopupSpawner exists by then, scene changes run without a loading
    /// screen.
    /// </summary>
    private PopupSpawner popupSpawner;
    private LoadingPopupPanel popup;
    public static SceneChangeManager Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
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
        popupSpawner = PopupSpawner.Instance;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Must run through StartCoroutine; calling it directly only creates the iterator and nothing
    /// happens.
    /// </summary>
    public IEnumerator ChangeSceneWithDelay(string sceneName, float seconds)
    {
        // Releases unreferenced assets and collects garbage before the next scene adds its own.
        Resources.UnloadUnusedAssets();
        GC.Collect();

        if (popupSpawner != null)
        {
            //If popupSpawner exists, spawn a loading page while loading the corresponding scene
            popup = popupSpawner.SpawnFullpageLoadingPopup(string.Empty);
            // The progress function gets the same seconds value as the wait below.
            popup.SetProgressFunction(new LinearProgressFunction(seconds, "Loading..."));
            popup.FakeProgress();
        }
        yield return new WaitForSeconds(seconds);
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName);
        if (popup != null)
        {
            popup.async = async;
        }
        // Keeps the coroutine alive until loading ends, checking once per frame.
        while (!async.isDone)
        {
            yield return null;
        }
    }

    public IEnumerator ChangeSceneWithDelay(int index, float seconds)
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();

        if (popupSpawner != null)
        {
            //If popupSpawner exists, spawn a loading page while loading the corresponding scene
            popup = popupSpawner.SpawnFullpageLoadingPopup(string.Empty);
            popup.SetProgressFunction(new LinearProgressFunction(seconds, "Loading..."));
            popup.FakeProgress();
        }

        yield return new WaitForSeconds(seconds);
        AsyncOperation async = SceneManager.LoadSceneAsync(index);
        if (popup != null)
        {
            popup.async = async;
        }
        while (!async.isDone)
        {
            yield return null;
        }
    }
}
