/*
 * One price entry parsed from server JSON; Contains is an exact, case-sensitive identifier match.
 */
using UnityEngine;

[System.Serializable]
public class PremiumLevelPriceListItem
{
    public string identifier;
    public string currency;
    public int amount;

    public bool Contains(string id)
    {
        if (identifier == id)
        {
            return true;
        }
        return false;
    }
}
