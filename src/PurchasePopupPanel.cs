/*
 * Extends the notification popup with a confirm button, currency icons and an amount label for
 * purchases.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchasePopupPanel : NotificationPopupPanel
{
    public Button confirmButton;

    public Sprite diamondSprite;
    public Sprite coinSprite;

    public Image currencyImage;
    public Text amountText;

    public override void Start()
    {
        base.Start();
    }
}
