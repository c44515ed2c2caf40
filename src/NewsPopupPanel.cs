/*
 * A notification popup with one extra text for its details.
 */
using UnityEngine.UI;

public class NewsPopupPanel : NotificationPopupPanel
{
    public Text detailText;
}
