/*
 * Tests three pieces, each in a fresh World that does not launch the program: object pooling, a
 * selector moved by direction messages, and floating text that hides itself on a timer. One shared
 * check runs against both poolers. The pooling test then launches the Game scene to confirm its
 * active tiles come from the pooler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PartsTests
{
    /// <summary>
    /// Two pool entries: an expandable Tile entry with two objects and a fixed Other entry with
    /// one, so a filled pool starts with 2 + 1 = 3 objects.
    /// </summary>
    static List<ObjectPoolItem> Items()
    {
        GameObject tile = new GameObject("Tile") { tag = "Tile" };
        GameObject other = new GameObject("Other") { tag = "Other" };
        return new List<ObjectPoolItem>
        {
            new ObjectPoolItem { amountToPool = 2, objectToPool = tile, shouldExpand = true },
            new ObjectPoolItem { amountToPool = 1, objectToPool = other, shouldExpand = false },
        };
    }

    // Two Tiles then growth, one Other then null, an unknown tag null.
    static void CheckPool(Func<string, GameObject> get, List<GameObject> pooled)
    {
        Assert.Equal(3, pooled.Count);
        Assert.True(pooled.All(o => !o.activeSelf));
        GameObject first = get("Tile");
        Assert.Same(pooled[0], first);
        // A returned object that is never activated stays inactive, so the same one is handed out
        // again.
        Assert.Same(first, get("Tile"));
        first.SetActive(true);
        GameObject second = get("Tile");
        Assert.Same(pooled[1], second);
        second.SetActive(true);
        // With both Tiles active, the expandable entry appends a fourth object that is inactive
        // and tagged Tile.
        GameObject grown = get("Tile");
        Assert.Equal(4, pooled.Count);
        Assert.Same(pooled[3], grown);
        Assert.Equal("Tile", grown.tag);
        Assert.False(grown.activeSelf);
        first.SetActive(false);
        // Once deactivated, the first object wins over the grown one, so the earliest inactive
        // match in the list is returned.
        Assert.Same(first, get("Tile"));
        get("Other").SetActive(true);
        // Other cannot expand, so with its only object active the pooler gives null; an unknown
        // tag also gives null and adds nothing, leaving the count at 4.
        Assert.Null(get("Other"));
        Assert.Null(get("Missing"));
        Assert.Equal(4, pooled.Count);
    }

    [Fact]
    public void J27_Pools_reuse_inactive_objects_of_the_tag_grow_when_allowed_else_null()
    {
        using var w = new World(start: false);
        ObjectPooler pooler = new GameObject("Object Pooler").AddComponent<ObjectPooler>();
        pooler.itemsToPool = Items();
        UIObjectPooler ui = new GameObject("UI Pooler").AddComponent<UIObjectPooler>();
        ui.itemsToPool = Items();
        ui.mainCanvas = new GameObject("Main Canvas").AddComponent<Canvas>();
        // One frame lets both poolers build their pools before they are checked.
        Host.Frame();
        CheckPool(pooler.GetPooledObject, pooler.pooledObjects);
        CheckPool(ui.GetPooledObject, ui.pooledObjects);
        // The UI pooler parents every pooled object, grown ones included, to its main canvas.
        Assert.True(ui.pooledObjects.All(o => o.transform.parent == ui.mainCanvas.transform));
        // The Game scene's tiles come from its ObjectPooler.
        w.Restart();
        w.SignIn();
        w.Do("click Play#1", "wait 1", "click Start", "wait 7");
        List<GameObject> tiles = Host.Objects().Where(o => o.tag == "Tile" && o.activeInHierarchy).ToList();
        Assert.NotEmpty(tiles);
        // Every active tile must be one of the pooler's objects.
        Assert.Subset(ObjectPooler.Instance.pooledObjects.ToHashSet(), tiles.ToHashSet());
    }

    /// <summary>
    /// Exposes CompleteAction so the test can send direction messages directly.
    /// </summary>
    class Select : BaseSelect
    {
        public void Send(string message)
        {
            CompleteAction(message);
        }
    }

    [Fact]
    public void J28_BaseSelect_right_and_left_move_the_ItemSelector_with_wrap_around()
    {
        using var w = new World(start: false);
        ItemSelector selector = new GameObject("Item Selector").AddComponent<ItemSelector>();
        selector.items = Enumerable.Range(0, 3).Select(i => new GameObject("Item " + i).AddComponent<ItemBase>()).ToList();
        Select select = new GameObject("Select").AddComponent<Select>();
        select.itemSelector = selector;
        Host.Frame();
        void Expect(int index)
        {
            Assert.Equal(index, selector.selectedIndex);
            // Only the selected item's object is active.
            Assert.Equal(new[] { 0, 1, 2 }.Select(i => i == index), selector.items.Select(x => x.gameObject.activeSelf));
        }
        select.Send("right");
        Expect(1);
        select.Send("right");
        // From 0, three rights go to 1, then 2, then wrap back to 0.
        select.Send("right");
        Expect(0);
        select.Send("left");
        Expect(2);
        // An unknown direction and a null message both leave the selection unchanged.
        select.Send("up");
        select.Send(null);
        Expect(2);
        select.Send("left");
        Expect(1);
    }

    [Fact]
    public void J30_FloatingAnimatedText_plays_Popup_when_enabled_and_hides_4_s_later()
    {
        using var w = new World(start: false);
        GameObject go = new GameObject("Floating Text");
        // The object is made inactive before the components are added, so each SetActive(true)
        // below is a fresh enable.
        go.SetActive(false);
        FloatingAnimatedText text = go.AddComponent<FloatingAnimatedText>();
        text.animator = go.AddComponent<Animator>();
        text.textLabel = go.AddComponent<Text>();
        for (int i = 0; i < 2; i++)
        {
            // Clearing lastState shows that every enable plays Popup again.
            text.animator.lastState = null;
            go.SetActive(true);
            Assert.Equal("Popup", text.animator.lastState);
            // 3.9 s and then 4.1 s bracket the 4 s hide time.
            Host.Run(3.9f);
            Assert.True(go.activeSelf);
            Host.Run(0.2f);
            Assert.False(go.activeSelf);
        }
    }
}
