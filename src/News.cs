/*
 * Serializable news record whose public fields Unity can save and show.
 */
using UnityEngine;

[System.Serializable]
public class News
{
    public int order;
    public string title;
    public string subtitle;
    public string details;
    public string icon;
}
