using UnityEngine;
using UnityEngine.UI;

public class EventLevelListItem : LevelListItem
{
    // Start is called before the first frame update
    protected override void Start()
    {
        titleText.text = level.name;
        composerText.text = level.composer;
        remarksText.text = GetPartName(level.default_part);
    }
}
