/*
 * Runs a loading popup: FakeProgress starts a coroutine that each frame copies fill and text from
 * the function given to SetProgressFunction, which must be set first, until async is set and done,
 * then closes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadingPopupPanel : FullpageStatusPopupPanel
{
    public Image progressBar;
    public Text loadingText;

    /// <summary>
    /// The scene load handed over by SceneChangeManager; the popup closes once it is done.
    /// </summary>
    public AsyncOperation async;

    private IProgressFunction progressFunction;

    public void SetProgressFunction(IProgressFunction function)
    {
        progressFunction = function;
    }

    public void FakeProgress()
    {
        StartCoroutine(Progress());
    }

    private IEnumerator Progress()
    {
        while (async == null || !async.isDone)
        {
            progressBar.fillAmount = progressFunction.GetFillAmount();
            loadingText.text = progressFunction.GetLoadingText();
            yield return null;
        }
        Close();
    }
}
