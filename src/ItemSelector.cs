/*
 * Cycles through a list of items, keeping only the selected one's object active; the index wraps
 * both ways, so previous from 0 of 3 gives (0+3-1)%3 = 2.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemSelector : MonoBehaviour
{
    public List<ItemBase> items;
    public int selectedIndex;

    public void nextItem()
    {
        Select((selectedIndex + 1) % items.Count);
    }

    public void previousItem()
    {
        Select((selectedIndex + items.Count - 1) % items.Count);
    }

    private void Select(int index)
    {
        selectedIndex = index;
        for (int i = 0; i < items.Count; i++)
        {
            items[i].gameObject.SetActive(i == selectedIndex);
        }
    }
}
