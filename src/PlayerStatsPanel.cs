/*
 * Sets up the player stats panel and shrinks it to 80% on screens between 1243 and 1536 pixels
 * wide.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatsPanel : SettingPanel
{
    public Text playerNameText;

    public Text levelText;

    public Image expBar;
    public Text expText;
    public Text expNeededText;

    public Text dateJoinedText;

    protected override void Start()
    {
        base.Start();

        if (Screen.width <= 640)
        {
        }
        else if (Screen.width <= 750)
        {
        }
        else if (Screen.width <= 1242)
        {
            if (Screen.height <= 2208)
            {
            }
        }
        else if (Screen.width <= 1536)
        {
            // Reached only when width is above 1242 and at most 1536, e.g. 1536; height is left
            // unscaled by keeping z at 1.
            RectTransform rect = gameObject.GetComponent<RectTransform>();
            rect.localScale = new Vector3(0.8f, 0.8f, 1f);
        }

    }

    // Update is called once per frame
    private void Update()
    {

    }
}
