using UnityEngine;

public class AchievementPanel : SettingPanel
{
    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    private void Update()
    {

    }
}
