// The Launcher scene: sign-in buttons and the managers kept through scene loads, with the popup prefabs.
using UnityEngine;
using UnityEngine.UI;
using static Scenes;

public static class LauncherScene
{
    public static void Build()
    {
        Transform canvas = Canvas();
        AuthenticationManager auth = Add<AuthenticationManager>("Authentication Manager");
        // Each sign-in button calls its AuthenticationManager method directly, so "click Facebook"
        // or "click Guest" starts that sign-in.
        Btn("Facebook", canvas, auth.AuthenticateFacebook);
        Btn("Guest", canvas, auth.AuthenticateDevice);

        Add<GameSparksManager>("GameSparks Manager");
        Add<SessionManager>("Session Manager");
        Add<SceneChangeManager>("Scene Change Manager");
        Add<NotificationManager>("Notification Manager");
        AdManager ads = Add<AdManager>("Ad Manager");
        // The chained assignment sets all four ad flags to true.
        ads.enableAds = ads.enableBanner = ads.enableInterstitial = ads.enableRewardBasedVideo = true;
        ads.androidBannerAdUnitId = "android-banner";
        ads.androidInterstitialAdUnitId = "android-interstitial";
        ads.androidRewardedVideoAdUnitId = "android-rewarded-video";

        PopupSpawner spawner = Add<PopupSpawner>("Popup Spawner");
        // The popup prefabs sit under an inactive holder parented to the spawner, so show and
        // click pass them by.
        Transform p = Prefabs(spawner.transform);
        spawner.statusPopupPrefab = Status<StatusPopupPanel>("Status Popup", p).gameObject;
        spawner.fullpageStatusPopupPrefab = Status<FullpageStatusPopupPanel>("Fullpage Status Popup", p).gameObject;
        // LoadingPopupPanel derives from FullpageStatusPopupPanel, a StatusPopupPanel, so Status
        // accepts it; it also gets the bar and text its progress coroutine writes.
        LoadingPopupPanel loading = Status<LoadingPopupPanel>("Fullpage Loading Popup", p);
        loading.progressBar = Picture("Progress Bar", loading.transform);
        loading.loadingText = Label("Loading Text", loading.transform);
        spawner.fullpageLoadingPopupPrefab = loading.gameObject;
        // Each notice popup gets a differently named button, "OK", "Continue", "Close News" and so
        // on, so clicking by name tells the kinds apart.
        spawner.notificationPopupPrefab = Notice<NotificationPopupPanel>("Notification Popup", p, "OK").gameObject;
        spawner.fullpageNotificationPopupPrefab = Notice<FullpageNotificationPopupPanel>("Fullpage Notification Popup", p, "Continue").gameObject;
        NewsPopupPanel news = Notice<NewsPopupPanel>("News Popup", p, "Close News");
        news.detailText = Label("Details", news.transform);
        spawner.newsPopupPrefab = news.gameObject;

        LevelRewardPopupPanel reward = Notice<LevelRewardPopupPanel>("Level Reward Popup", p, "Done");
        Transform r = reward.transform;
        reward.musicTitleText = Label("Music Title", r);
        reward.musicComposerText = Label("Composer", r);
        reward.scoreText = Label("Score", r);
        reward.excellentText = Label("Excellent", r);
        reward.goodText = Label("Good", r);
        reward.fairText = Label("Fair", r);
        reward.missedText = Label("Missed", r);
        reward.accuracyText = Label("Accuracy", r);
        reward.coinsText = Label("Coins", r);
        reward.expText = Label("Exp", r);
        reward.levelText = Label("Level", r);
        reward.expBar = Picture("Exp Bar", r);
        reward.scoreBoard = Add<QuickScoreBoard>("Score Board", r);
        // Six items: i 0..4 are named "Top 1".."Top 5" and i 5 is "Own Score", each stored at the
        // index it was made with.
        reward.scoreBoard.items = new QuickScoreBoardItem[6];
        for (int i = 0; i < 6; i++)
        {
            QuickScoreBoardItem item = Add<QuickScoreBoardItem>(i < 5 ? "Top " + (i + 1) : "Own Score", reward.scoreBoard.transform);
            item.rankText = Label("Rank", item.transform);
            item.displayNameText = Label("Name", item.transform);
            item.scoreText = Label("Score", item.transform);
            reward.scoreBoard.items[i] = item;
        }
        spawner.levelRewardPopupPrefab = reward.gameObject;

        // The "Start" button closes the popup through NotificationPopupPanel, and "Next Part"
        // steps through partIDs, which must be filled before its Start.
        LevelLoadoutPopupPanel loadout = Notice<LevelLoadoutPopupPanel>("Level Loadout Popup", p, "Start");
        loadout.partText = Label("Part", loadout.transform);
        loadout.nextPartButton = Btn("Next Part", loadout.transform);
        spawner.levelLoadoutPopupPrefab = loadout.gameObject;

        PurchasePopupPanel purchase = Notice<PurchasePopupPanel>("Purchase Popup", p, "Cancel Purchase");
        purchase.confirmButton = Btn("Confirm Purchase", purchase.transform);
        purchase.diamondSprite = new Sprite();
        purchase.coinSprite = new Sprite();
        purchase.currencyImage = Picture("Currency", purchase.transform);
        purchase.amountText = Label("Amount", purchase.transform);
        spawner.purchasePopupPrefab = purchase.gameObject;
    }

    /// <summary>
    /// Status popups get only a Title label; the caller adds anything else.
    /// </summary>
    static T Status<T>(string name, Transform parent) where T : StatusPopupPanel
    {
        T panel = Add<T>(name, parent);
        panel.titleText = Label("Title", panel.transform);
        return panel;
    }

    /// <summary>
    /// Adds a Title label and one button named by the caller; NotificationPopupPanel's Start hooks
    /// Close to that button, so it closes the popup.
    /// </summary>
    static T Notice<T>(string name, Transform parent, string button) where T : NotificationPopupPanel
    {
        T panel = Add<T>(name, parent);
        panel.titleText = Label("Title", panel.transform);
        panel.button = Btn(button, panel.transform);
        return panel;
    }
}
