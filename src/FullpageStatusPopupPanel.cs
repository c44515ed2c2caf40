/// <summary>
/// Adds nothing to StatusPopupPanel; LoadingPopupPanel derives from it.
/// </summary>
public class FullpageStatusPopupPanel : StatusPopupPanel
{
}
