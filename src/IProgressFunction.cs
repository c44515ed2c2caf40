/// <summary>
/// Contract for a loading indicator's source, supplying a fill amount and the text to show with it.
/// </summary>
public interface IProgressFunction
{
    float GetFillAmount();
    string GetLoadingText();
}
