/*
 * Checks the level data the Menu shows and uses. This covers the level tables for each kind of
 * level, the loadout popup that picks a part, premium purchases in coins and diamonds, and JSON
 * parsing of Track and GameLevel with its note timing. UI tests read the lines under a path
 * through Seen, whose result joins them with |. The parsing test feeds the same JSON through
 * Resources and as a string, and expects both routes to give the same Track.
 */
using System.Linq;
using BeldaFen.Music;
using BeldaFen.Music.Core;
using BeldaFen.RhythmGame;
using UnityEngine;
using Xunit;

public class LevelTests
{
    [Fact]
    public void J5_Level_list_shows_every_kind_locked_owned_priced_and_debug_only_in_debug_build()
    {
        // Runs once as a release build and once as a debug build; only the debug run lists the
        // Debug Level.
        foreach (bool debug in new[] { false, true })
        {
            using var w = new World();
            Debug.isDebugBuild = debug;
            w.SignIn();
            string normal = w.Seen("/Levels Table/"), premium = w.Seen("/Premium Levels Table/");
            // The normal table starts with a playable level, then a level requiring 10 that is
            // shown Locked with both of its buttons not interactable.
            Assert.StartsWith("Level Item(Clone) [button: clickable]|Title: Normal Level|Composer: Composer|Required Level: 1|Part: Right Hand|Play [button: clickable]|Text: Play|"
                + "Level Item(Clone) [button: not interactable]|Title: Locked Level|Composer: Composer|Required Level: 10|Part: Right Hand|Play [button: not interactable]|Text: Locked", normal);
            Assert.Equal(debug, normal.Contains("Title: Debug Level"));
            // Premium items: the owned one shows Play, priced ones show their amount, one without
            // a price shows Coming Soon, and the one requiring level 10 is Locked.
            Assert.Equal("Premium Level Item(Clone) [button: clickable]|Title: Owned Premium Level|Composer: Composer|Required Level: 1|Part: Right Hand|Premium Play [button: clickable]|Play Text: Play|"
                + "Premium Level Item(Clone) [button: clickable]|Title: Coin Premium Level|Composer: Composer|Required Level: 2|Part: Right Hand|Premium Play [button: clickable]|Price: 1000|"
                + "Premium Level Item(Clone) [button: clickable]|Title: Diamond Premium Level|Composer: Composer|Required Level: 3|Part: Left Hand|Premium Play [button: clickable]|Price: 500|"
                + "Premium Level Item(Clone) [button: clickable]|Title: Coming Soon Premium Level|Composer: Composer|Required Level: 1|Part: Right Hand|Premium Play [button: clickable]|Price: Coming Soon|"
                + "Premium Level Item(Clone) [button: not interactable]|Title: Locked Premium Level|Composer: Composer|Required Level: 10|Part: Right Hand|Premium Play [button: not interactable]|Play Text: Locked", premium);
            // The event level shows an empty Required Level.
            Assert.Equal("Event Level Item(Clone) [button: clickable]|Title: Event Level|Composer: Composer|Required Level: |Part: Right Hand|Event Play [button: clickable]|Text: Play", w.Seen("/Event Levels Table/"));
            // Items without a level are skipped before indexing by identifier; each currency image
            // must hold the very coin or diamond sprite object.
            var items = w.All<PremiumLevelListItem>().Where(i => i.level != null).ToDictionary(i => i.level.identifier);
            Assert.Same(items["premium-coin"].coinSprite, items["premium-coin"].currencyImage.sprite);
            Assert.Same(items["premium-diamond"].diamondSprite, items["premium-diamond"].currencyImage.sprite);
        }
    }

    [Fact]
    public void J6_Loadout_lists_the_parts_and_the_chosen_part_is_played()
    {
        using var w = new World();
        w.SignIn();
        w.Do("click Play#1", "wait 1");
        // The popup opens on the right-hand part.
        Assert.Equal("Title: Top Musicians|Start [button: clickable]|Part: right-hand|Next Part [button: clickable]", w.Seen("Level Loadout Popup(Clone)/"));
        // Two Next Part clicks come back to right-hand, so the level has two parts. A third click
        // picks left-hand, which is then played with right-hand as the background.
        w.Do("click Next Part", "click Next Part");
        Assert.Contains("Part: right-hand", w.Seen("Level Loadout Popup(Clone)/"));
        w.Do("click Next Part", "click Start", "wait 3");
        // The track is requested by the level's identifier.
        Assert.True(w.Logged("GET_TRACK_BY_ID {\"identifier\":\"normal\"}"));
        TrackManager track = w.Find<TrackManager>();
        Assert.Equal("left-hand", track.playablePart.partName);
        Assert.Equal("right-hand", track.backgroundPart.partName);
    }

    [Fact]
    public void J7_Buy_premium_level_completes_refuses_with_reason_and_cancels()
    {
        using var w = new World();
        w.SignIn();
        w.Do("click Premium Play#2", "wait 1");
        // The coin price shows the coin sprite as the override and 1,000 with grouping.
        PurchasePopupPanel popup = w.Find<PurchasePopupPanel>();
        Assert.Same(popup.coinSprite, popup.currencyImage.overrideSprite);
        Assert.Equal("Title: Are you sure to purchase \"Coin Premium Level\"?|Cancel Purchase [button: clickable]|Confirm Purchase [button: clickable]|Amount: 1,000", w.Seen("Purchase Popup(Clone)/"));
        // Counts taken before buying, so the refresh after a completed purchase shows as exactly
        // one more levels fetch and one more account fetch.
        int levels = w.Count("GET_ALL_LEVELS"), player = w.Count("AccountDetailsRequest");
        w.Do("click Confirm Purchase", "wait 1");
        Assert.True(w.Logged("PURCHASE_LEVEL {\"LEVEL_ID\":\"premium-coin\",\"CURRENCY\":\"coin\"}"));
        Assert.Equal("Title: Purchase completed|OK [button: clickable]", w.Seen("Popup(Clone)/"));
        w.Do("click OK", "wait 1");
        Assert.Equal((levels + 1, player + 1), (w.Count("GET_ALL_LEVELS"), w.Count("AccountDetailsRequest")));

        w.Do("click Premium Play#3", "wait 1");
        popup = w.Find<PurchasePopupPanel>();
        Assert.Same(popup.diamondSprite, popup.currencyImage.overrideSprite);
        Assert.Contains("Amount: 500", w.Seen("Purchase Popup(Clone)/"));
        // The diamond purchase is refused with a reason. Cancel sends no request, so there are two
        // purchase requests in all, and neither the refusal nor the cancel fetches levels or the
        // account again.
        w.Do("click Confirm Purchase", "wait 1");
        Assert.Equal("Title: Not enough diamonds. Purchase cancelled|OK [button: clickable]", w.Seen("Popup(Clone)/"));
        w.Do("click OK", "wait 1", "click Premium Play#3", "wait 1", "click Cancel Purchase", "wait 1");
        Assert.Equal("", w.Seen("Popup(Clone)/"));
        Assert.Equal(2, w.Count("PURCHASE_LEVEL"));
        Assert.Equal((levels + 1, player + 1), (w.Count("GET_ALL_LEVELS"), w.Count("AccountDetailsRequest")));
    }

    [Fact]
    public void J26_Track_and_level_data_from_Resources_json_and_note_timing()
    {
        using var w = new World();
        w.SignIn();
        // A level is started first so that a track is playing when the notes below are built.
        w.Do("click Play#1", "wait 1", "click Start", "wait 3");
        const string json = "{\"bars\":2,\"bpm\":90,\"audioFile\":\"waltz\",\"tsNumerator\":6,\"tsDenominator\":8,\"parts\":[{\"partName\":\"left-hand\",\"notes\":["
            + "{\"bar\":0,\"offset\":0,\"position\":0,\"noteType\":\"normal\",\"pitch\":48},{\"bar\":1,\"offset\":1.5,\"position\":3,\"noteType\":\"normal\",\"pitch\":55}]}]}";
        // Resources is given both files, so CreateTrackFromJsonFile and CreateGameLevelFromJson
        // find them by name without the .json extension.
        w.Resources(("json/waltz.json", json), ("json/level.json",
            "{\"identifier\":\"waltz\",\"name\":\"Waltz\",\"composer\":\"C\",\"type\":\"event\",\"requiredLevel\":4,\"rewardCoin\":30,\"parts\":[\"left-hand\"],\"default_part\":\"left-hand\"}"));
        // Both ways of building a Track must give the same result.
        foreach (Track track in new[] { Track.CreateTrackFromJsonFile("waltz"), Track.CreateTrackFromJsonData(json) })
        {
            // A 6/8 signature gives 3 beats per bar. The second note, bar 1 at offset 1.5, lands
            // on beat 1 × 3 + 1.5 = 4.5, which at 120 bpm is 4.5 × 0.5 = 2.25 s; lane 3 maps to
            // Right.
            Assert.Equal((2, 90, "waltz", 3), (track.bars, track.bpm, track.audioFile, track.beatPerBar));
            Note note = track.parts.Single().notes[1];
            Assert.Same(track, note.parentTrack);
            // spawnPosition uses the playing track's 120 bpm
            Assert.Equal((4.5f, 2.25f, 2, LanePosition.Right), (note.noteEvent, note.spawnPosition, note.displayBar, note.lanePosition));
        }
        // A missing denominator gives 0 beats per bar. 2/2 gives 4, so bar 1 at offset 1 is beat 1
        // × 4 + 1 = 5.
        Assert.Equal(0, Track.CreateTrackFromJsonData("{\"tsNumerator\":4,\"parts\":[]}").beatPerBar);
        Track halfTime = Track.CreateTrackFromJsonData("{\"tsNumerator\":2,\"tsDenominator\":2,\"parts\":[{\"partName\":\"p\",\"notes\":[{\"bar\":1,\"offset\":1,\"position\":0,\"noteType\":\"normal\",\"pitch\":48}]}]}");
        Assert.Equal((4, 5f), (halfTime.beatPerBar, halfTime.parts.Single().notes.Single().noteEvent));
        // difficultyCode is 0 when the JSON gives none.
        GameLevel level = GameLevel.CreateGameLevelFromJson("level");
        Assert.Equal(("waltz", "Waltz", "event", 4, 30, "left-hand", 0), (level.identifier, level.name, level.type, level.requiredLevel, level.rewardCoin, level.parts.Single(), level.difficultyCode));
    }
}
