/*
 * Plays the rhythm-game scene end to end through a scripted World: each test signs in, starts the
 * event level, sends touches at fixed lane x coordinates with timed waits, and then checks the HUD
 * text from Show, the log lines from Logged and Count, and the TrackManager's stats. Play, Tap and
 * Until are the shared steps. Track builds a GET_TRACK_BY_ID reply that a test registers with
 * Reply before Play, so a level of chosen length and tempo is played instead of the default one.
 * Every test that ends in NoExceptions also requires that no exception line reached the log.
 */
using System;
using System.IO;
using System.Linq;
using BeldaFen.Music;
using BeldaFen.Music.Core;
using GameSparks.Core;
using UnityEngine;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Screen x of the four lane centres, indexed by lane 0 to 3; every touch in this file pairs
    /// one of these with y 348.
    /// </summary>
    static readonly int[] laneX = { 171, 432, 693, 954 };

    // Signs in, starts the event level and waits until its first note is on the tap line.
    static World Play(World w)
    {
        w.SignIn();
        w.Do("click Event Play", "wait 0.5", "click Start", "wait 9");
        return w;
    }

    /// <summary>
    /// Touches the lane, then runs the given wait, so consecutive Tap calls pace taps against the
    /// falling notes; faster tracks pass a shorter wait.
    /// </summary>
    static void Tap(World w, int lane, string wait = "wait 0.9833")
    {
        w.Do("touch " + laneX[lane] + " 348", wait);
    }

    static void Until(World w, Func<bool> done)
    {
        // Checks the condition before each 0.01 s step and gives up after 1200 steps, so it waits
        // at most 12 s of game time; a condition already true costs no wait at all.
        for (int i = 0; i < 1200 && !done(); i++)
        {
            w.Do("wait 0.01");
        }
        // Fails the test when the 12 s ran out with the condition still false.
        Assert.True(done());
    }

    // A track reply: n right-hand notes every half beat on lanes 0..3 in turn, one left-hand note.
    static string Track(int bpm, int n)
    {
        // Note i sits in bar i / 8 at beat (i % 8) / 2, with .5 appended for odd i, in lane i % 4;
        // for i = 9 that gives bar 1, offset 0.5, position 1.
        string notes = string.Join(",", Enumerable.Range(0, n).Select(i => "{\"bar\":" + i / 8 + ",\"offset\":" + (i % 8) / 2 + (i % 2 == 1 ? ".5" : "") + ",\"position\":" + i % 4 + ",\"pitch\":60}"));
        // (n + 7) / 8 rounds the bar count up, so Track(150, 8) has 1 bar and Track(120, 70) has
        // 9; the left-hand part holds a single note at the start.
        return "{\"scriptData\":{\"response\":{\"track\":{\"bars\":" + (n + 7) / 8 + ",\"bpm\":" + bpm + ",\"tsNumerator\":4,\"tsDenominator\":4,\"parts\":["
            + "{\"partName\":\"right-hand\",\"notes\":[" + notes + "]},{\"partName\":\"left-hand\",\"notes\":[{\"bar\":0,\"offset\":0,\"position\":0,\"pitch\":48}]}]}}}}";
    }

    static void NoExceptions(World w)
    {
        // Any log line starting with [exception] fails the test.
        Assert.DoesNotContain(w.Log, line => line.StartsWith("[exception]"));
    }

    [Fact]
    public void J19_Track_download_splits_parts_counts_in_then_spawns_tiles_in_lanes_and_synthesizes_the_background()
    {
        using (var w = new World())
        {
            w.SignIn();
            w.Do("click Event Play", "wait 0.5", "click Start");
            // Until waits for the track request of the event level; the loading popup must be up
            // at that moment and gone 0.9 s later.
            Until(w, () => w.Logged("[GameSparks] LogEventRequest GET_TRACK_BY_ID {\"identifier\":\"event\"}"));
            Assert.Contains("Status Popup(Clone)/Title: Loading...", w.Show());
            w.Do("wait 0.9");
            TrackManager track = w.Find<TrackManager>();
            Assert.DoesNotContain("Loading...", w.Show());
            // With the default track the right-hand part is played, the left-hand part is the
            // background, notes are shown 10 beats ahead and the count-in is 3.
            Assert.Equal(("right-hand", "left-hand", 10f, 3), (track.playablePart.partName, track.backgroundPart.partName, track.beatsShownInAdvance, track.countIn));
            // No blip has sounded yet; 0.2 s later the label reads 12, one blip has played and the
            // song has started.
            Assert.Equal(0, w.Count("count-in-blip"));
            w.Do("wait 0.2");
            Assert.Contains("Main Canvas/Count In: 12\n", w.Show());
            Assert.Equal(1, w.Count("[audio] play count-in-blip"));
            Assert.True(w.Logged("[audio] play song at "));
            // Only active tiles count: the first five spawned tiles cycle through lanes 0 to 3 and
            // back to 0, each at its lane transform's x.
            Tile[] tiles = w.All<Tile>().Where(t => t.gameObject.activeInHierarchy).ToArray();
            Assert.Equal(new[] { 0, 1, 2, 3, 0 }, tiles.Select(t => t.lanePosition));
            Assert.All(tiles, t => Assert.Equal(track.lanes[t.lanePosition].position.x, t.transform.position.x));
            // After 6 s more the count-in label is empty and all 12 blips have played.
            w.Do("wait 6");
            Assert.Contains("Main Canvas/Count In: \n", w.Show());
            Assert.Equal(12, w.Count("[audio] play count-in-blip"));
            // Background notes are synthesized from a sampled clip played at a pitch ratio of
            // 2^(semitones / 12): Synth Track 4 plays A3 nine semitones down, and Synth Track 5
            // plays A2 two semitones down. Both sides are rounded to 4 places so the floats
            // compare.
            AudioSource synth = w.Named("Synth Track 4").GetComponent<AudioSource>();
            Assert.Equal(("A3", Math.Round(Math.Pow(2, -9 / 12.0), 4)), (synth.clip.name, Math.Round(synth.pitch, 4)));
            w.Do("wait 2");
            synth = w.Named("Synth Track 5").GetComponent<AudioSource>();
            Assert.Equal(("A2", Math.Round(Math.Pow(2, -2 / 12.0), 4)), (synth.clip.name, Math.Round(synth.pitch, 4)));
            NoExceptions(w);
        }
        using (var w = new World())
        {
            // A 150 bpm reply raises beatsShownInAdvance to 12, against 10 for the default track,
            // while the count-in stays 3.
            w.Reply("GET_TRACK_BY_ID", Track(150, 8));
            Play(w);
            TrackManager track = w.Find<TrackManager>();
            Assert.Equal((12f, 3), (track.beatsShownInAdvance, track.countIn));
        }
    }

    [Fact]
    public void J20_Hits_grade_by_distance_and_score_streak_mana_and_2x_and_a_wrong_press_costs_HP_and_streak()
    {
        using var w = Play(new World());
        GameLevelStats stats = w.Find<TrackManager>().stats;
        // Each wait runs after its tap and sets how early or late the next touch comes relative to
        // its tile, which decides the grade checked for that touch.
        string[] grades = { "Excellent", "Good", "Fair", "Excellent" };
        string[] waits = { "wait 0.8333", "wait 0.8333", "wait 1.2833", "wait 0.9833" };
        int score = 0;
        for (int i = 0; i < 4; i++)
        {
            w.Do("touch " + laneX[i] + " 348");
            // The score gained by this tap alone, found by subtracting the previous total.
            int added = stats.score - score;
            score = stats.score;
            // Accepted gains per tap: Excellent 93 to 100, Good 87 to 93, Fair 1 to 87.
            Assert.InRange(added, new[] { 93, 87, 1, 93 }[i], new[] { 100, 93, 87, 100 }[i]);
            Assert.Contains("Accuracy Comment: " + grades[i] + " !", w.Show());
            Assert.Contains("Streak: " + (i + 1), w.Show());
            // Each hit adds 2 mana, so after tap i mana is 2 × (i + 1).
            Assert.Equal(2f * (i + 1), stats.manaPoint);
            Assert.NotNull(w.Named("Tile Explosion(Clone)"));
            // A hit tints the lane effect white; the wrong press further down tints it red.
            Assert.Equal(Color.white, w.Named("Lane Effect").GetComponent<SpriteRenderer>().color);
            w.Do(waits[i]);
        }
        // Two Excellent, one Good and one Fair; by now the lane effect has been removed.
        Assert.Equal((2, 1, 1), (stats.excellent, stats.good, stats.fair));
        Assert.Null(w.Named("Lane Effect"));
        // Four more hits raise the streak to 8, which turns the multiplier to 2X and plays the
        // multiplier sound once.
        for (int i = 0; i < 4; i++)
        {
            Tap(w, i);
        }
        Assert.Contains("Main Canvas/Multiplier: 2X", w.Show());
        Assert.Equal(1, w.Count("[audio] play multiplier"));
        // This lane 0 touch finds no tile. It costs 5 HP, resets the streak to 0 and the
        // multiplier to 1, shows Missed and shakes the camera. It plays the multiplier sound again
        // for the drop and logs the missed sound last.
        w.Do("touch " + laneX[0] + " 348");
        Assert.Equal((95f, 0, 1), (stats.healthPoint, stats.streak, stats.multipler));
        Assert.Contains("Streak: Missed !", w.Show());
        Assert.Equal(new Color(1f, 0f, 0f, 1f), w.Named("Lane Effect").GetComponent<SpriteRenderer>().color);
        Assert.True(w.Find<CameraShake>().shakeDuration > 0);
        Assert.Equal(2, w.Count("[audio] play multiplier"));
        Assert.EndsWith("[audio] play missed", w.Log.Last());
        NoExceptions(w);
    }

    [Fact]
    public void J21_A_tile_passing_the_line_falls_into_the_collector_as_a_miss()
    {
        using var w = Play(new World());
        GameLevelStats stats = w.Find<TrackManager>().stats;
        // Only the first two tiles are hit; Until then waits for the third tile to pass the line.
        Tap(w, 0);
        Tap(w, 1);
        Until(w, () => stats.missed == 1);
        // One miss costs 5 HP and the whole streak.
        Assert.Equal((95f, 0), (stats.healthPoint, stats.streak));
        Assert.Contains("Streak: Missed !", w.Show());
        Assert.True(w.Find<CameraShake>().shakeDuration > 0);
        Assert.Equal(1, w.Count("[audio] play missed"));
        // After 10 s all six untouched tiles are missed, losing 6 × 5 = 30 HP, and the
        // COMPLETE_LEVEL report carries MISSED 6.
        w.Do("wait 10");
        Assert.Equal((6, 70f), (stats.missed, stats.healthPoint));
        Assert.Contains("\"MISSED\":6,", w.Log.Single(line => line.Contains("COMPLETE_LEVEL")));
        NoExceptions(w);
    }

    [Fact]
    public void J22_Full_mana_after_50_hits_shows_Special_giving_8x_and_powerup_for_10_s_past_3x_and_4x_streaks()
    {
        using var w = new World();
        // 70 notes in 9 bars at 120 bpm leave enough tiles for 64 paced hits and the taps after
        // Special.
        w.Reply("GET_TRACK_BY_ID", Track(120, 70));
        Play(w);
        GameLevelStats stats = w.Find<TrackManager>().stats;
        for (int i = 0; i < 64; i++)
        {
            // The Special panel is absent for the first 50 hits and present from then on, as 50
            // hits at 2 mana each fill the bar; a streak of 16 shows 3X.
            Assert.Equal(i >= 50, w.Named("Special Panel") != null);
            if (i == 16)
            {
                Assert.Contains("Main Canvas/Multiplier: 3X", w.Show());
            }
            // With this pacing every one of the 64 hits grades Excellent and the streak never
            // breaks, as checked after the loop.
            Tap(w, i % 4, "wait 0.2333");
        }
        Assert.Equal((64, 64), (stats.excellent, stats.streak));
        Assert.Contains("Main Canvas/Multiplier: 4X", w.Show());
        // Three multiplier sounds were played, one each for 2X, 3X and 4X.
        Assert.Equal(3, w.Count("[audio] play multiplier"));
        // Using Special plays the powerup sound, closes the panel and, as the next tap shows,
        // leaves mana at 0.
        w.Do("click Special");
        Assert.EndsWith("[audio] play powerup", w.Log.Last());
        Assert.Null(w.Named("Special Panel"));
        int score = stats.score;
        Tap(w, 0, "wait 0.2333");
        // Under 8X a single Excellent gains 745 to 800, about eight times the 93 to 100 of a plain
        // one.
        Assert.InRange(stats.score - score, 745, 800);
        Assert.Equal(0f, stats.manaPoint);
        // A wrong press during the powerup still costs 5 HP but keeps the streak at 65 and the 8X
        // multiplier.
        w.Do("touch 954 348");
        Assert.Equal((65, 95f), (stats.streak, stats.healthPoint));
        Assert.Contains("Main Canvas/Multiplier: 8X", w.Show());
        // About 9.7 s after Special the multiplier is still 8X, and 0.35 s later it is back to 4X,
        // which bounds the powerup at about 10 s.
        w.Do("wait 9.5");
        Assert.Contains("Main Canvas/Multiplier: 8X", w.Show());
        w.Do("wait 0.35");
        Assert.Contains("Main Canvas/Multiplier: 4X", w.Show());
        NoExceptions(w);
    }

    // The reward popup's lines, each from the popup's own path on.
    static string Reward(World w)
    {
        // Keeps only the lines containing the popup path, cuts each down to the text after that
        // path, and joins them with |; with no popup the result is empty.
        string at = "Level Reward Popup(Clone)/";
        return string.Join("|", w.Show().Split('\n').Where(l => l.Contains(at)).Select(l => l.Substring(l.IndexOf(at) + at.Length)));
    }

    [Fact]
    public void J23_Victory_sends_COMPLETE_LEVEL_after_3_s_shows_rewards_and_top_scores_then_the_ad_then_Menu()
    {
        using var w = Play(new World());
        for (int i = 0; i < 8; i++)
        {
            Tap(w, i % 4);
        }
        // COMPLETE_LEVEL is not sent within 2.9 s of the last tap's pause, but it has been sent by
        // 3.1 s.
        w.Do("wait 2.9");
        Assert.False(w.Logged("COMPLETE_LEVEL"));
        w.Do("wait 0.2");
        int score = w.Find<TrackManager>().stats.score;
        // All eight notes of the default level were Excellent, so the report has EXCELLENT 8, no
        // misses, VICTORY 1 and the final score.
        Assert.Equal("[GameSparks] LogEventRequest COMPLETE_LEVEL {\"LEVEL_ID\":\"event\",\"PART_ID\":\"right-hand\",\"SCORE\":" + score
            + ",\"EXCELLENT\":8,\"GOOD\":0,\"FAIR\":0,\"MISSED\":0,\"VICTORY\":1}", w.Log.Single(l => l.Contains("COMPLETE_LEVEL")));
        Assert.True(w.Logged("[audio] play victory"));
        // A touch after the end changes nothing: HP stays 100.
        w.Do("touch 171 348");
        Assert.Equal(100f, w.Find<TrackManager>().stats.healthPoint);
        // Score uses n0 grouping; the board and rewards come from the server's COMPLETE_LEVEL
        // reply, and the own-score row repeats the player's Top 3 entry.
        Assert.Equal("Title: Victory !|Done [button: clickable]|Music Title: Normal Level|Composer: Composer|Score: " + score.ToString("n0")
            + "|Excellent: 8|Good: 0|Fair: 0|Missed: 0|Accuracy: 75.0%|Coins: 100|Exp: 50|Level: 5|Exp Bar [fill 0.50]"
            + "|Score Board/Top 1/Rank: 1|Score Board/Top 1/Name: Bram|Score Board/Top 1/Score: 5,200|Score Board/Top 2/Rank: 2|Score Board/Top 2/Name: Aria|Score Board/Top 2/Score: 4,800"
            + "|Score Board/Top 3/Rank: 3|Score Board/Top 3/Name: Player One|Score Board/Top 3/Score: 4,100|Score Board/Top 4/Rank: 4|Score Board/Top 4/Name: Cato|Score Board/Top 4/Score: 3,000"
            + "|Score Board/Top 5/Rank: 5|Score Board/Top 5/Name: Dana|Score Board/Top 5/Score: 1,200|Score Board/Own Score/Rank: 3|Score Board/Own Score/Name: Player One|Score Board/Own Score/Score: 4,100", Reward(w));
        // Done opens the interstitial first; the scene changes to Menu only after the ad has
        // closed.
        w.Do("click Done", "wait 0.5");
        Assert.True(w.Logged("[Ads] InterstitialAd opening"));
        Assert.False(w.Logged("Game -> Menu"));
        w.Do("wait 3");
        Assert.True(w.Log.FindIndex(l => l.Contains("[Ads] InterstitialAd closed")) < w.Log.FindIndex(l => l.Contains("activeSceneChanged: Game -> Menu")));
        NoExceptions(w);
    }

    [Fact]
    public void J23_Game_over_at_HP_0_clears_tiles_and_Done_without_ad_goes_to_Menu_a_COMPLETE_LEVEL_timeout_to_Launcher_and_an_error_to_Menu()
    {
        // The COMPLETE_LEVEL.json text with showAd switched to false, so Done must skip the ad.
        string complete = File.ReadAllText(Path.Combine(GS.ServerFolder, "COMPLETE_LEVEL.json")).Replace("\"showAd\": true", "\"showAd\": false");
        // Three replies to COMPLETE_LEVEL: a success without an ad, no reply at all, and
        // World.Error.
        foreach (string reply in new[] { complete, null, World.Error })
        {
            using var w = new World();
            w.Reply("COMPLETE_LEVEL", reply);
            w.SignIn();
            // Next Part picks the left-hand part, which the report then names.
            w.Do("click Event Play", "wait 0.5", "click Next Part", "click Start", "wait 4");
            TrackManager track = w.Find<TrackManager>();
            Assert.NotEmpty(track.tiles);
            // Twenty presses in lane 3 with no wait hit no tile; at 5 HP each they take HP from
            // 100 to 0.
            for (int i = 0; i < 20; i++)
            {
                w.Do("touch 954 348");
            }
            w.Do("wait 0.5");
            // Game over empties track.tiles and deactivates every Tile object.
            Assert.Empty(track.tiles);
            Assert.DoesNotContain(w.All<Tile>(), t => t.gameObject.activeInHierarchy);
            // The report has score and every count at zero and VICTORY 0; the wrong presses did
            // not add to MISSED.
            Assert.Equal("[GameSparks] LogEventRequest COMPLETE_LEVEL {\"LEVEL_ID\":\"event\",\"PART_ID\":\"left-hand\",\"SCORE\":0,\"EXCELLENT\":0,\"GOOD\":0,\"FAIR\":0,\"MISSED\":0,\"VICTORY\":0}",
                w.Log.Single(l => l.Contains("COMPLETE_LEVEL")));
            // An error reply shows a notice whose OK leads to Menu.
            if (reply == World.Error)
            {
                Assert.Contains("Notification Popup(Clone)/Title: Server error. Please try again.", w.Show());
                w.Do("click OK", "wait 3");
                Assert.True(w.Logged("activeSceneChanged: Game -> Menu"));
                continue;
            }
            // No reply shows a full-page timeout with no reward popup, and Continue goes to
            // Launcher rather than Menu.
            if (reply == null)
            {
                Assert.Contains("Fullpage Notification Popup(Clone)/Title: Server timeout. Please try again.", w.Show());
                Assert.Equal("", Reward(w));
                w.Do("click Continue", "wait 3");
                Assert.True(w.Logged("activeSceneChanged: Game -> Launcher"));
                continue;
            }
            // On success the death sound plays, and the Game Over popup shows the reply's board
            // with '-' for the own rank and score.
            Assert.True(w.Logged("[audio] play death"));
            Assert.StartsWith("Title: Game Over !|", Reward(w));
            Assert.Contains("|Score Board/Top 1/Name: Aria|Score Board/Top 1/Score: 2,600|", Reward(w));
            Assert.EndsWith("|Score Board/Own Score/Rank: -|Score Board/Own Score/Name: Player One|Score Board/Own Score/Score: -", Reward(w));
            // With showAd false, Done goes to Menu without opening an ad.
            w.Do("click Done", "wait 3");
            Assert.False(w.Logged("InterstitialAd opening"));
            Assert.True(w.Logged("activeSceneChanged: Game -> Menu"));
            NoExceptions(w);
        }
    }

    [Fact]
    public void J24_Without_a_track_reply_Server_error_shows_after_10_s_and_OK_returns_to_Menu()
    {
        using var w = new World();
        w.Reply("GET_TRACK_BY_ID", null);
        w.SignIn();
        w.Do("click Event Play", "wait 0.5", "click Start");
        Until(w, () => w.Logged("GET_TRACK_BY_ID"));
        // The error appears between 9.9 and 10.1 s after the request; no popup title is shown
        // before that.
        w.Do("wait 9.9");
        Assert.DoesNotContain("Popup(Clone)/Title:", w.Show());
        w.Do("wait 0.2");
        Assert.Contains("Notification Popup(Clone)/Title: Server error. Please try again.", w.Show());
        w.Do("click OK", "wait 3");
        Assert.True(w.Logged("activeSceneChanged: Game -> Menu"));
        NoExceptions(w);
    }

    [Fact]
    public void J25_HUD_counts_score_up_and_follows_accuracy_progress_HP_and_mana_and_the_background_stops_at_the_end()
    {
        using var w = Play(new World());
        TrackManager track = w.Find<TrackManager>();
        string hud = w.Show();
        Assert.Contains("Main Canvas/Score: 0\n", hud);
        Assert.Contains("Main Canvas/Multiplier: 1X\n", hud);
        Assert.Contains("Main Canvas/Accuracy: 0.0%\n", hud);
        Assert.DoesNotContain("Debug UI/", hud);
        w.Do("touch 171 348");
        // Right after the first hit the Score label has started counting up but has not reached
        // the total, so its value lies strictly between 0 and the score.
        Assert.InRange(int.Parse(w.Named("Score").GetComponent<UnityEngine.UI.Text>().text), 1, track.stats.score - 1);
        w.Do("wait 0.5");
        hud = w.Show();
        Assert.Contains("Main Canvas/Score: " + track.stats.score + "\n", hud);
        Assert.Contains("Main Canvas/Accuracy: 100.0%\n", hud);
        // A fill of 0.02 is the 2 mana of one hit, out of the 100 that 50 hits reach.
        Assert.Contains("Main Canvas/Mana Bar [fill 0.02]", hud);
        w.Do("wait 2.5");
        // HP fill 0.90: two tiles missed at 5 HP each.
        Assert.Contains("Main Canvas/HP Bar [fill 0.90]", w.Show());
        // The pinpoint moves linearly from x −221 at progress 0 to 197 at progress 1, that is −221
        // + 418.
        Assert.Equal(-221 + 418 * track.trackProgress, w.Named("Progress Pinpoint").transform.localPosition.x, 2);
        Material background = w.Named("Background").GetComponent<MeshRenderer>().material;
        float offset = background.mainTextureOffset.y;
        // The background scrolls while the song plays. By the end, one hit out of eight notes
        // gives 12.5% accuracy, and seven misses leave HP at 0.65.
        w.Do("wait 9");
        Assert.NotEqual(offset, background.mainTextureOffset.y);
        Assert.Contains("Main Canvas/Accuracy: 12.5%\n", w.Show());
        Assert.Contains("Main Canvas/HP Bar [fill 0.65]", w.Show());
        Assert.Equal(197f, w.Named("Progress Pinpoint").transform.localPosition.x);
        offset = background.mainTextureOffset.y;
        // Once the song is over the texture offset no longer changes.
        w.Do("wait 1");
        Assert.Equal(offset, background.mainTextureOffset.y);
        NoExceptions(w);
    }
}
