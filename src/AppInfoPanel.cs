/*
 * Shows the app's version string in a text field once the panel starts, after the base panel wires
 * its dismiss button.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppInfoPanel : SettingPanel
{
    public Text versionText;

    protected override void Start()
    {
        base.Start();

        string text = string.Format(
            "version: {0}",
            Application.version
            );

        versionText.text = text;
    }

    // Update is called once per frame
    private void Update()
    {

    }
}
