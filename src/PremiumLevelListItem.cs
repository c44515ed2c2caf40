using UnityEngine;
using UnityEngine.UI;

public class PremiumLevelListItem : LevelListItem
{
    public Sprite diamondSprite;
    public Sprite coinSprite;
    public Image currencyImage;

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
