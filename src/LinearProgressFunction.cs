/*
 * Drives a progress bar that fills from 0 to 1 at a constant rate over a set duration, with one
 * fixed loading message.
 */
using UnityEngine;

public class LinearProgressFunction : IProgressFunction
{
    private float currentFillAmount;
    private float progressDuration;
    private string loadingText;
    private float t = 0;

    private LinearProgressFunction() { }

    public LinearProgressFunction(float duration, string text)
    {
        this.progressDuration = duration;
        this.loadingText = text;
    }

    public float GetFillAmount()
    {
        // Each call adds deltaTime/duration, e.g. duration 2 at 60 fps adds about 0.0083 per
        // frame, so t reaches 1 after 2 seconds and Lerp clamps anything beyond.
        t += (1f / progressDuration) * Time.deltaTime;
        currentFillAmount = Mathf.Lerp(0f, 1f, t);
        return (currentFillAmount);
    }

    public string GetLoadingText()
    {
        return loadingText;
    }
}
