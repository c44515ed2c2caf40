/*
 * Drives the game through the World harness with one xUnit test per content screen: each test
 * signs in, runs scripted clicks and waits with Do, and checks the pipe-joined UI text that Seen
 * returns, the log lines that Logged and Count find, and components got from Find and All. Reply
 * sets the answer a named server request will get from then on, which lets a test replay a screen
 * under another server state. The store tests rely on billing that declines every purchase, and
 * call IAPManager.ProcessPurchase directly to fake a paid one.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ContentTests
{
    [Fact]
    public void J8_Hall_of_fame_sorts_boards_fills_own_cells_and_update_time_or_prompt_without_own_stats()
    {
        using var w = new World();
        w.SignIn();
        w.Do("click Hall of Fame", "wait 1");
        Assert.Equal("Rank: 1|Name: Bram|Stat: 40,000|Rank: 2|Name: Aria|Stat: 25,000|Rank: 3|Name: Player One|Stat: 15,000", w.Seen("/Total Score Table/"));
        Assert.Equal("Rank: 1|Name: Player One|Stat: 300.0|Rank: 2|Name: Aria|Stat: 250.0|Rank: 3|Name: Bram|Stat: 200.0", w.Seen("/Score Per Hit Table/"));
        Assert.Equal("Rank: 1|Name: Player One|Stat: 96.2%|Rank: 2|Name: Aria|Stat: 90.9%|Rank: 3|Name: Bram|Stat: 80.0%", w.Seen("/Accuracy Table/"));
        // The own rows repeat the player's place on each board above: 15,000 is third of three in
        // total score, while 300.0 and 96.2% lead their boards, giving ranks 3, 1 and 1.
        Assert.Equal("Rank: 3|Name: Player One|Stat: 15,000|Rank: 1|Name: Player One|Stat: 300.0|Rank: 1|Name: Player One|Stat: 96.2%", w.Seen("/Own "));
        // The expected text formats a fixed UTC instant in the local time of the machine running
        // the test, with the same pattern, so the check holds in any time zone.
        Assert.Equal($"Updated Time: Last updated: {new DateTime(2019, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime():yyyy/MM/dd H:mm:ss}", w.Seen("/Updated Time"));

        // An empty board with updated_time 0: no table cells may show, the own rows fall back to
        // dashes with the self name, and the update line becomes a prompt to play more.
        w.Reply("GET_HALL_OF_FAME", "{\"scriptData\":{\"updated_time\":0,\"selfName\":\"Newbie\",\"HOFStats\":[]}}");
        w.Restart();
        w.Do("wait 12", "click Hall of Fame", "wait 1");
        Assert.Equal("", w.Seen("Table/HOF Cell"));
        Assert.Equal("Rank: -|Name: Newbie|Stat: 0|Rank: -|Name: Newbie|Stat: -|Rank: -|Name: Newbie|Stat: -", w.Seen("/Own "));
        Assert.Equal("Updated Time: Play more games to participate in global leaderboard", w.Seen("/Updated Time"));
    }

    [Fact]
    public void J9_News_cells_with_details_open_a_popup_without_are_not_clickable_and_a_refetch_replaces_them()
    {
        using var w = new World();
        w.SignIn();
        w.Do("click News", "wait 1");
        Assert.Equal("News Cell(Clone) [button: clickable]|Title: New levels|Subtitle: Two premium levels are out|"
            + "News Cell(Clone) [button: not interactable]|Title: Welcome|Subtitle: Thanks for playing", w.Seen("/News Table/"));
        // Only the first cell, the one with details, carries an icon sprite named "news"; the
        // second cell has no sprite at all.
        Assert.Equal(new[] { "news", null }, w.All<NewsCell>().Where(c => c.gameObject.activeInHierarchy).Select(c => c.iconImage.overrideSprite?.name));
        w.Do("click News Cell(Clone)#1", "wait 1");
        Assert.Equal("Title: New levels|Close News [button: clickable]|Details: Play the new premium levels from the level list.", w.Seen("News Popup(Clone)/"));
        w.Do("click Close News", "wait 1");
        // The second cell has no details, so its button is not interactable and the click is
        // refused with that message and no popup opens.
        Assert.Equal("refused: not interactable\n", w.Do("click News Cell(Clone)#2", "wait 1"));
        Assert.Equal("", w.Seen("Popup(Clone)/"));
        BeldaFen.RhythmGame.ContentLoader.Instance.isFetchedNews = false;
        BeldaFen.RhythmGame.ContentLoader.Instance.FetchNews();
        w.Do("wait 1");
        // Fetching again must leave two active cells, not four, so a refetch replaces the old
        // cells rather than adding to them.
        Assert.Equal(2, w.All<NewsCell>().Count(c => c.gameObject.activeInHierarchy));
    }

    [Fact]
    public void J10_Diamond_store_lists_products_billing_declines_and_a_paid_purchase_is_confirmed()
    {
        using var w = new World();
        w.SignIn();
        w.Do("click Store", "wait 1");
        Assert.True(w.Logged("GET_IAP_LIST"));
        Assert.Equal("Title: diamonds_100|Description: Description of diamonds_100|Price: Price of diamonds_100|Buy [button: clickable]|"
            + "Title: diamonds_500|Description: Description of diamonds_500|Price: Price of diamonds_500|Buy [button: clickable]", w.Seen("/IAP Table/"));
        // Buy#2 is the button of the second product, diamonds_500; billing answers on the next
        // frame, so the connecting popup shows until the wait.
        w.Do("click Buy#2");
        Assert.Equal("Title: Connecting to store...", w.Seen("Popup(Clone)/"));
        w.Do("wait 1");
        Assert.True(w.Logged("InitiatePurchase diamonds_500: declined"));
        Assert.Equal("Title: Purchase failed.|OK [button: clickable]", w.Seen("Popup(Clone)/"));
        w.Do("click OK", "wait 1");

        IAPManager iap = w.Find<IAPManager>();
        // A product without a receipt is left Pending; with a receipt the purchase completes and,
        // a frame later, the json and signature of the receipt's Payload go out as signedData and
        // signature, the purchase is confirmed and account details are asked for exactly once
        // more.
        Assert.Equal(PurchaseProcessingResult.Pending, iap.ProcessPurchase(new PurchaseEventArgs(new Product("diamonds_100", null))));
        int player = w.Count("AccountDetailsRequest");
        string receipt = """{"Store":"GooglePlay","TransactionID":"t1","Payload":"{\"json\":\"signed-data\",\"signature\":\"sig\"}"}""";
        Assert.Equal(PurchaseProcessingResult.Complete, iap.ProcessPurchase(new PurchaseEventArgs(new Product("diamonds_100", receipt))));
        w.Do("wait 1");
        Assert.True(w.Logged("GooglePlayBuyGoodsRequest {\"signature\":\"sig\",\"signedData\":\"signed-data\"}"));
        Assert.True(w.Logged("ConfirmPendingPurchase diamonds_100"));
        Assert.Equal(player + 1, w.Count("AccountDetailsRequest"));
        Assert.Equal("Title: The item has been bought.|OK [button: clickable]", w.Seen("Popup(Clone)/"));
    }

    [Fact]
    public void J11_Rewarded_video_badge_reward_reason_music_paused_an_error_reply_and_no_ad_unit_id()
    {
        using var w = new World();
        w.SignIn();
        w.Do("click Store", "wait 1");
        Assert.Equal("Rewarded Ad [button: clickable]|Watch Ad [button: clickable]|Ad Diamonds: 5", w.Seen("/Rewarded Ad"));
        AudioSource music = w.Find<BGMManager>().GetComponent<AudioSource>();
        int player = w.Count("AccountDetailsRequest");
        w.Reply("CHECK_AD_DIAMONDS", "{\"scriptData\":{\"adDiamonds\":0}}");
        w.Do("click Watch Ad");
        Assert.Equal("Title: Loading your rewards...", w.Seen("Popup(Clone)/"));
        w.Do("wait 0.6");
        Assert.True(w.Logged("Reward video started playing"));
        // Music must be paused while the video plays and running again once it ends.
        Assert.False(music.isPlaying);
        w.Do("wait 1");
        Assert.True(music.isPlaying);
        Assert.True(w.Logged("REWARD_DIAMONDS {\"REQUEST_REASON\":\"ad\"}"));
        Assert.Equal(player + 1, w.Count("AccountDetailsRequest"));
        Assert.Equal("Title: You got 5 diamonds for watching the video.|OK [button: clickable]", w.Seen("Popup(Clone)/"));
        Assert.Equal("Rewarded Ad [button: locked by CanvasGroup \"Main Canvas\"]|Watch Ad [button: locked by CanvasGroup \"Main Canvas\"]", w.Seen("/Rewarded Ad"));

        string reward = File.ReadAllText(Path.Combine(GameSparks.Core.GS.ServerFolder, "REWARD_DIAMONDS.json"));
        // With an error reply no reward popup appears; putting back the saved reply from the
        // server folder brings the reward popup back.
        w.Reply("REWARD_DIAMONDS", World.Error);
        w.Do("click OK", "wait 1", "click Watch Ad", "wait 2");
        Assert.Equal("", w.Seen("Popup(Clone)/"));
        w.Reply("REWARD_DIAMONDS", reward);
        w.Do("click Watch Ad", "wait 2");
        Assert.Equal("Title: You got 5 diamonds for watching the video.|OK [button: clickable]", w.Seen("Popup(Clone)/"));

        w.Find<AdManager>().rewardedVideoAdUnitId = "";
        w.Do("click OK", "wait 1", "click Rewarded Ad", "wait 1");
        Assert.Equal("Title: Rewarded video currently not available. Please try again later.|OK [button: clickable]", w.Seen("Popup(Clone)/"));
        // Three reward requests: the first video, the errored one and the restored one; the run
        // with an empty ad unit id sends none.
        Assert.Equal(3, w.Count("REWARD_DIAMONDS"));
    }

    [Fact]
    public void J12_Banner_moves_the_menu_up_once_when_loaded_and_is_destroyed_in_game()
    {
        using var w = new World();
        w.SignIn();
        w.Do("wait 3");
        MenuUIController ui = w.Find<MenuUIController>();
        Assert.Equal(1, w.Count("BannerView LoadAd android-banner"));
        Assert.Equal(1, w.Count("Adapt for android banner view"));
        // After the banner loads, the bottom menu sits at y -990 and every screen's bottom offset
        // is 110, and the counts of 1 show this is done once though three seconds pass.
        Assert.Equal(-990f, ui.bottomMenu.localPosition.y);
        Assert.All(ui.screens, s => Assert.Equal(110f, s.GetComponent<RectTransform>().offsetMin.y));
        w.Do("click Play#1", "wait 1", "click Start", "wait 3");
        // Starting a game must destroy the banner.
        Assert.True(w.Logged("BannerView Destroy"));
    }
}
