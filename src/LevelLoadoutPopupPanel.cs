using System.Collections.Generic;
using UnityEngine.UI;

public class LevelLoadoutPopupPanel : NotificationPopupPanel
{
    /// <summary>
    /// Set by LevelManager right after spawning; the first one is chosen at start.
    /// </summary>
    public List<string> partIDs;
    public Text partText;
    public Button nextPartButton;

    private int selectedIndex = 0;

    public override void Start()
    {
        base.Start();
        partText.text = partIDs[selectedIndex];
        nextPartButton.onClick.AddListener(() =>
        {
            selectedIndex = (selectedIndex + 1) % partIDs.Count;
            partText.text = partIDs[selectedIndex];
        });
    }

    public string GetSelectedPartID()
    {
        return partIDs[selectedIndex];
    }
}
