/*
 * Popup panel whose only addition is the title text set by the spawner.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusPopupPanel : PopupPanel
{
    public Text titleText;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }
}
