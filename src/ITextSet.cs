/*
 * Contract for a source of text strings, returning either one string or a list for a requested
 * amount.
 */
using System.Collections.Generic;

public interface ITextSet
{
    string GetSingleText();
    List<string> GetMultipleText(int amount);
}
