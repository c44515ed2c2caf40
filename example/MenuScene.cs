// The Menu scene: dashboard, screens with their tables, settings panels, the menu managers and the list prefabs.
using System.Collections.Generic;
using BeldaFen.RhythmGame;
using BeldaFen.Social;
using UnityEngine;
using UnityEngine.UI;
using static Scenes;

public static class MenuScene
{
    public static void Build()
    {
        Transform canvas = Canvas();
        MenuUIController ui = canvas.gameObject.AddComponent<MenuUIController>();
        MenuSFXManager sfx = Add<AudioSource>("Menu SFX Manager").gameObject.AddComponent<MenuSFXManager>();
        // PopupPanel plays "open-popup" and "close-popup" by name through MenuSFXManager.Instance,
        // as the settings buttons below do, so these clip names match those strings.
        sfx.confirm = Clip("confirm");
        sfx.openPopup = Clip("open-popup");
        sfx.closePopup = Clip("close-popup");
        ui.menuSFXManager = sfx;
        BGMManager bgm = Add<AudioSource>("BGM Manager").gameObject.AddComponent<BGMManager>();
        bgm.backgroundMusicClips = new List<AudioClip> { Clip("menu-music-1"), Clip("menu-music-2") };

        // The top dashboard and the bottom menu sit 1100 above and below the canvas centre.
        Transform top = Obj("Top Dashboard", canvas, 0, 1100).transform;
        ui.topDashboard = (RectTransform)top;
        ui.playerNameText = Label("Player Name", top);
        ui.currencyText = Label("Coins", top);
        ui.premiumCurrencyText = Label("Diamonds", top);
        ui.levelText = Label("Level", top);
        ui.XPBar = Picture("XP Bar", top);

        // All screens go under one UIScaler, with iPhoneScale 1 and iPadScale 0.8.
        UIScaler scaler = Add<UIScaler>("Screens", canvas);
        scaler.iPhoneScale = 1f;
        scaler.iPadScale = 0.8f;
        Transform bottom = Obj("Bottom Menu", canvas, 0, -1100).transform;
        ui.bottomMenu = (RectTransform)bottom;
        // The order of these names fixes the screen indexes used below: 0 Store, 1 Hall of Fame, 2
        // Levels, 3 News, 4 Settings.
        string[] names = { "Store", "Hall of Fame", "Levels", "News", "Settings" };
        ui.screens = new List<MenuScreen>();
        for (int i = 0; i < names.Length; i++)
        {
            // The copy is needed because every lambda would otherwise share the one loop variable
            // i, which ends at 5, so every button would call ChangeScreen(5).
            int index = i;
            ui.screens.Add(Add<MenuScreen>(names[i] + " Screen", scaler.transform));
            // Only the Levels screen, index 2, starts active.
            ui.screens[i].gameObject.SetActive(i == 2);
            Btn(names[i], bottom, () => ui.ChangeScreen(index));
        }
        Transform store = ui.screens[0].transform, hof = ui.screens[1].transform, levels = ui.screens[2].transform, settings = ui.screens[4].transform;

        ui.premiumCoinIAPScrollTable = Obj("IAP Table", store);
        RewardedAdController rewarded = Add<RewardedAdController>("Rewarded Ad", store);
        // The whole panel is a button on the controller's own object, besides the child Watch Ad
        // button.
        rewarded.panelButton = rewarded.gameObject.AddComponent<Button>();
        rewarded.watchButton = Btn("Watch Ad", rewarded.transform);
        rewarded.badge = Picture("Ad Badge", rewarded.transform);
        // The diamonds label is a child of the badge, so hiding the badge hides it too.
        rewarded.diamondsAvailable = Label("Ad Diamonds", rewarded.badge.transform);

        ui.hofTotalScoreScrollTable = Obj("Total Score Table", hof);
        ui.hofScorePerHitScrollTable = Obj("Score Per Hit Table", hof);
        ui.hofAccuracyScrollTable = Obj("Accuracy Table", hof);
        // The player's own rows are built by Cell, in the same shape as the HOF cell prefab.
        ui.hofSelfTotalScoreCell = Cell("Own Total Score", hof).gameObject;
        ui.hofSelfScorePerHitCell = Cell("Own Score Per Hit", hof).gameObject;
        ui.hofSelfAccuracyCell = Cell("Own Accuracy", hof).gameObject;
        ui.hofUpdatedTimeText = Label("Updated Time", hof);

        ui.levelScrollTable = Obj("Levels Table", levels);
        ui.premiumLevelScrollTable = Obj("Premium Levels Table", levels);
        ui.eventLevelScrollTable = Obj("Event Levels Table", levels);
        ui.newsScrollTable = Obj("News Table", ui.screens[3].transform);

        // Each settings panel starts inactive with an Animator and its own dismiss button; names
        // like "Close Stats" keep the dismiss buttons apart for click.
        PlayerStatsPanel stats = Panel<PlayerStatsPanel>("Player Stats Panel", "Close Stats", canvas);
        stats.playerNameText = Label("Name", stats.transform);
        stats.levelText = Label("Level", stats.transform);
        stats.expBar = Picture("Exp Bar", stats.transform);
        stats.expText = Label("Exp", stats.transform);
        stats.expNeededText = Label("Exp Needed", stats.transform);
        stats.dateJoinedText = Label("Played Since", stats.transform);
        ui.playerStatsPanel = stats;
        SettingRenamePanel rename = Panel<SettingRenamePanel>("Rename Panel", "Close Rename", canvas);
        // Named NameField, so "type NameField TEXT" reaches it once the rename panel is open.
        rename.inputField = Add<InputField>("NameField", rename.transform);
        rename.currentNameText = Label("Current Name", rename.transform);
        rename.renameButton = Btn("Rename", rename.transform);
        AppInfoPanel info = Panel<AppInfoPanel>("App Info Panel", "Close App Info", canvas);
        info.versionText = Label("Version", info.transform);
        AchievementPanel achievements = Panel<AchievementPanel>("Achievement Panel", "Close Achievements", canvas);
        // panels and opens are paired by index and must keep the same length and order.
        SettingPanel[] panels = { stats, rename, info, achievements };
        string[] opens = { "Open Stats", "Open Rename", "Open App Info", "Open Achievements" };
        for (int i = 0; i < panels.Length; i++)
        {
            // The panel is copied inside the loop body, so each lambda keeps its own; reading
            // panels[i] in the lambda would see i at 4, past the array.
            GameObject panel = panels[i].gameObject;
            Btn(opens[i], settings, () =>
            {
                panel.SetActive(true);
                sfx.Play("open-popup");
            });
        }
        FacebookConnect facebook = Add<FacebookConnect>("Facebook Connect");
        facebook.menuUIController = ui;
        facebook.connectButton = Btn("Connect Facebook", settings);
        // SessionManager.Instance is read when the button is clicked, not at build; the Session
        // Manager object itself is made in the Launcher scene.
        Btn("Logout", settings, () => SessionManager.Instance.FacebookLogout());
        Label("App Version", settings).gameObject.AddComponent<AppVersion>();

        // These loaders and managers are root objects that each get a reference to the menu UI;
        // LevelManager also gets the ContentLoader.
        ContentLoader content = Add<ContentLoader>("Content Loader");
        content.menuUIController = ui;
        LevelManager levelManager = Add<LevelManager>("Level Manager");
        levelManager.menuUIController = ui;
        levelManager.contentLoader = content;
        Add<HOFManager>("HOF Manager").menuUIController = ui;
        Add<NewsManager>("News Manager").menuUIController = ui;
        Add<IAPManager>("IAP Manager").menuManager = ui;

        Transform p = Prefabs();
        ui.levelItemPrefab = LevelItem<LevelListItem>("Level Item", p, "Play").gameObject;
        // The prefab is stored as a GameObject, so its button is found again through GetComponent
        // to add the "Play" caption.
        Label("Text", ui.levelItemPrefab.GetComponent<LevelListItem>().button.transform, "Play");
        PremiumLevelListItem premium = LevelItem<PremiumLevelListItem>("Premium Level Item", p, "Premium Play");
        premium.diamondSprite = new Sprite();
        premium.coinSprite = new Sprite();
        // The premium play button holds a Panel with a hidden "Play" caption and a currency image
        // carrying a Price label.
        Transform panelInButton = Obj("Panel", premium.button.transform).transform;
        Label("Play Text", panelInButton, "Play").gameObject.SetActive(false);
        premium.currencyImage = Picture("Image", panelInButton);
        Label("Price", premium.currencyImage.transform);
        ui.premiumLevelItemPrefab = premium.gameObject;
        EventLevelListItem eventItem = LevelItem<EventLevelListItem>("Event Level Item", p, "Event Play");
        Label("Text", eventItem.button.transform, "Play");
        ui.eventLevelItemPrefab = eventItem.gameObject;
        ui.hofCellPrefab = Cell("HOF Cell", p).gameObject;

        NewsCell news = Add<NewsCell>("News Cell", p);
        news.titleText = Label("Title", news.transform);
        news.subtitleText = Label("Subtitle", news.transform);
        news.iconImage = Picture("Icon", news.transform);
        news.cellButton = news.gameObject.AddComponent<Button>();
        // The news cell's own button starts not interactable.
        news.cellButton.interactable = false;
        ui.newsCellPrefab = news.gameObject;

        IAPListItem iap = Add<IAPListItem>("IAP Item", p);
        iap.titleText = Label("Title", iap.transform);
        iap.descriptionText = Label("Description", iap.transform);
        iap.priceText = Label("Price", iap.transform);
        iap.button = Btn("Buy", iap.transform);
        ui.premiumCoinIAPItemPrefab = iap.gameObject;
    }

    /// <summary>
    /// Three labels, Rank, Name and Stat, used both for the Hall of Fame's own rows and for its
    /// cell prefab.
    /// </summary>
    static HOFCell Cell(string name, Transform parent)
    {
        HOFCell cell = Add<HOFCell>(name, parent);
        cell.rankText = Label("Rank", cell.transform);
        cell.playerNameText = Label("Name", cell.transform);
        cell.statText = Label("Stat", cell.transform);
        return cell;
    }

    static T Panel<T>(string name, string dismiss, Transform parent) where T : SettingPanel
    {
        T panel = Add<T>(name, parent);
        panel.gameObject.AddComponent<Animator>();
        panel.dismissButton = Btn(dismiss, panel.transform);
        // Hidden only after the Animator and the dismiss button are added, so the open buttons
        // above have to activate it.
        panel.gameObject.SetActive(false);
        return panel;
    }

    /// <summary>
    /// Every level item gets two buttons: cellButton on the item's own object and a child button
    /// named by the caller, "Play", "Premium Play" or "Event Play".
    /// </summary>
    static T LevelItem<T>(string name, Transform parent, string button) where T : LevelListItem
    {
        T item = Add<T>(name, parent);
        item.titleText = Label("Title", item.transform);
        item.composerText = Label("Composer", item.transform);
        item.requiredLevelText = Label("Required Level", item.transform);
        item.remarksText = Label("Part", item.transform);
        item.lockIcon = Picture("Lock", item.transform);
        item.unlockSprite = new Sprite();
        item.cellButton = item.gameObject.AddComponent<Button>();
        item.button = Btn(button, item.transform);
        return item;
    }
}
