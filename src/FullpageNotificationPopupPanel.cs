/// <summary>
/// Adds nothing to NotificationPopupPanel; only its type differs.
/// </summary>
public class FullpageNotificationPopupPanel : NotificationPopupPanel
{
}
