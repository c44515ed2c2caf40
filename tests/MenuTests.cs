/*
 * Exercises the Menu scene after sign-in: the top dashboard and stats panel built from the account
 * reply, the bottom navigation and its screen event, and renaming. It also covers linking
 * Facebook, logging out, the settings panels and their scaling, menu music and a manual refresh.
 * Tests count log lines before and after an action, so each server request or sound the action
 * causes is checked as an exact increment. Items counts list entries in a screen dump by their
 * Title lines.
 */
using System.Linq;
using BeldaFen.Social;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    static readonly string[] screens = { "Store", "Hall of Fame", "Levels", "News", "Settings" };

    static int Items(string screen, string item)
    {
        return screen.Split('\n').Count(line => line.Contains(item + "(Clone)/Title: "));
    }

    [Fact]
    public void J4_Dashboard_shows_player_data_and_stats_and_keeps_facebook_id()
    {
        using var w = new World();
        // A custom account reply: 700 total exp between marks 500 and 1000 gives an exp fill of
        // (700 − 500) / (1000 − 500) = 0.40, and 1000 − 700 = 300 exp still needed.
        w.Reply("AccountDetailsRequest", "{ \"displayName\": \"Slime King\", \"currency1\": 1234567, \"currency2\": 2500, \"externalIds\": { \"FB\": \"42\" }, "
            + "\"scriptData\": { \"level\": 12, \"totalExp\": 700, \"previousLevelExpMark\": 500, \"nextLevelExpMark\": 1000, \"created_time\": 1546344000000 } }");
        w.SignIn();
        string screen = w.Show();
        Assert.Contains("Top Dashboard/Player Name: Slime King", screen);
        // Currencies are shown with n0 grouping.
        Assert.Contains("Top Dashboard/Coins: " + 1234567.ToString("n0"), screen);
        Assert.Contains("Top Dashboard/Diamonds: " + 2500.ToString("n0"), screen);
        Assert.Contains("Top Dashboard/Level: 12", screen);
        Assert.Contains("Top Dashboard/XP Bar [fill 0.40]", screen);
        screen = w.Do("click Settings", "click Open Stats", "wait 0.1", "show");
        Assert.Contains("Player Stats Panel/Name: Slime King", screen);
        Assert.Contains("Player Stats Panel/Level: 12", screen);
        Assert.Contains("Player Stats Panel/Exp Bar [fill 0.40]", screen);
        Assert.Contains("Player Stats Panel/Exp: 700 / 1000", screen);
        Assert.Contains("Player Stats Panel/Exp Needed: 300 exp points required to level up", screen);
        Assert.Contains("Player Stats Panel/Played Since: Played since 2019/01/01 ", screen);
        // The FB external id from the reply is kept on the social network object.
        Assert.Equal("42", w.Find<MenuUIController>().socialNetwork.facebook);
    }

    [Fact]
    public void J13_Bottom_buttons_show_one_screen_with_confirm_sound_and_raise_music_screen_event()
    {
        using var w = new World();
        w.SignIn();
        MenuUIController ui = w.Find<MenuUIController>();
        // Each bottom button leaves exactly its own screen active and plays one confirm sound.
        for (int i = 0; i < screens.Length; i++)
        {
            int sounds = w.Count("[audio] play confirm");
            w.Do("click " + screens[i]);
            Assert.Equal(new[] { screens[i] + " Screen" }, ui.screens.Where(s => s.gameObject.activeSelf).Select(s => s.name));
            Assert.Equal(sounds + 1, w.Count("[audio] play confirm"));
        }
        // With no subscriber the screen event only logs a warning, and only once across the five
        // clicks.
        Assert.Equal(1, w.Count("[warning] MenuUIController.TrackScreenEvent: No methods subscribed"));
        int raised = 0;
        // With a subscriber, Store then Levels raises MusicScreenEvent once, and no new warning is
        // logged.
        ui.MusicScreenEvent += () => raised++;
        w.Do("click Store", "click Levels");
        Assert.Equal(1, raised);
        Assert.True(w.Logged("Track Screen Event"));
        Assert.Equal(1, w.Count("No methods subscribed"));
    }

    [Fact]
    public void J14_Rename_checks_empty_and_long_names_then_renames()
    {
        using var w = new World();
        w.SignIn();
        w.Do("click Settings", "click Open Rename", "wait 0.1");
        Assert.Contains("Rename Panel/Current Name: Current name: Player One", w.Show());
        // An empty name and a 21-character name are both refused without sending any request.
        Assert.Contains("Notification Popup(Clone)/Title: You must enter a name.", w.Do("click Rename", "wait 0.1", "show"));
        w.Do("click OK", "type NameField ABCDEFGHIJKLMNOPQRSTU");
        Assert.Contains("Notification Popup(Clone)/Title: Your name must be shorter than 20 characters.", w.Do("click Rename", "wait 0.1", "show"));
        Assert.False(w.Logged("ChangeUserDetailsRequest"));
        int fetches = w.Count("AccountDetailsRequest");
        // A 20-character name with a space is accepted: the request is sent, the panel closes, and
        // the account is fetched once more, so the reopened panel shows the new name.
        w.Do("click OK", "type NameField ABCDEFGHIJ KLMNOPQRS", "click Rename", "wait 0.5");
        Assert.True(w.Logged("[GameSparks] ChangeUserDetailsRequest {\"displayName\":\"ABCDEFGHIJ KLMNOPQRS\"}"));
        Assert.Contains("Notification Popup(Clone)/Title: You have a new name now!", w.Show());
        Assert.Null(w.Named("Rename Panel"));
        Assert.Equal(fetches + 1, w.Count("AccountDetailsRequest"));
        Assert.Contains("Rename Panel/Current Name: Current name: ABCDEFGHIJ KLMNOPQRS", w.Do("click OK", "click Open Rename", "wait 0.1", "show"));
    }

    [Fact]
    public void J15_Connect_Facebook_in_settings_links_refreshes_and_disables_button()
    {
        using var w = new World();
        w.SignIn();
        int players = w.Count("AccountDetailsRequest"), boards = w.Count("GET_HALL_OF_FAME");
        // The connecting notice shows at once. 0.2 s later the link has succeeded, the button is
        // disabled, and player, account and Hall of Fame data have been fetched again.
        Assert.Contains("Status Popup(Clone)/Title: Connecting to Facebook...", w.Do("click Settings", "click Connect Facebook", "show"));
        string screen = w.Do("wait 0.2", "show");
        Assert.Contains("Status Popup(Clone)/Title: Authentication succeeded. Please wait.", screen);
        Assert.Contains("Settings Screen/Connect Facebook [button: not interactable]", screen);
        Assert.True(w.Logged("[GameSparks] FacebookConnectRequest"));
        Assert.True(w.Logged("LogEventRequest PLAYER_INIT"));
        Assert.Equal(players + 1, w.Count("AccountDetailsRequest"));
        Assert.Equal(boards + 1, w.Count("GET_HALL_OF_FAME"));
        // device_auth stays 0 after the link.
        Assert.Equal(0, PlayerPrefs.GetInt("device_auth"));
        Assert.DoesNotContain("Status Popup(Clone)", w.Do("wait 2", "show"));
    }

    [Fact]
    public void J15_A_failed_Facebook_link_closes_the_status_popup_with_a_notice()
    {
        // Failure cases: the connect is refused for a guest, or PLAYER_INIT fails after either
        // sign-in. Each ends in Failed to login and leaves the button clickable.
        foreach (var (signIn, failing) in new[] { ("Guest", "FacebookConnectRequest"), ("Guest", "PLAYER_INIT"), ("Facebook", "PLAYER_INIT") })
        {
            using var w = new World();
            w.Reply(failing, World.Error);
            w.Do("wait 9", "click " + signIn, "wait 4");
            Assert.Contains("Notification Popup(Clone)/Title: Failed to login", w.Do("click Settings", "click Connect Facebook", "wait 1", "show"));
            Assert.Contains("Settings Screen/Connect Facebook [button: clickable]", w.Do("click OK", "wait 0.1", "show"));
        }
    }

    [Fact]
    public void J16_Logout_says_so_and_returns_to_launcher_logged_out()
    {
        using var w = new World();
        // Logout passes through two notices to Launcher; the next launch finds no Facebook login
        // and shows the Facebook button.
        w.Do("wait 9", "click Facebook", "wait 4");
        Assert.Contains("Status Popup(Clone)/Title: Logging out...", w.Do("click Settings", "click Logout", "wait 0.1", "show"));
        Assert.Contains("Status Popup(Clone)/Title: Logged out. Back to start screen.", w.Do("wait 1", "show"));
        w.Do("wait 1.5");
        Assert.True(w.Logged("activeSceneChanged: Menu -> Launcher"));
        w.Log.Clear();
        Assert.Contains("Main Canvas/Facebook [button: clickable]", w.Do("wait 9", "show"));
        Assert.True(w.Logged("Not logged in Facebook"));
    }

    [Fact]
    public void J17_Settings_panels_open_and_dismiss_show_version_and_scale_by_screen()
    {
        using (var w = new World())
        {
            // The version set here is what Settings and App Info display.
            Application.version = "2.3.4";
            w.SignIn();
            Assert.Contains("Settings Screen/App Version: 2.3.4", w.Do("click Settings", "wait 0.1", "show"));
            string[] panels = { "Stats", "Rename", "App Info", "Achievements" };
            // Each panel's Close sets the Close trigger and plays the close sound; the panel is
            // still active at 0.2 s and inactive by 0.4 s.
            foreach (string panel in panels)
            {
                w.Do("click Open " + panel, "wait 0.1");
                GameObject shown = w.Named("Close " + panel).transform.parent.gameObject;
                int sounds = w.Count("[audio] play close-popup");
                w.Do("click Close " + panel, "wait 0.2");
                Assert.Equal("Close", shown.GetComponent<Animator>().lastTrigger);
                Assert.Equal(sounds + 1, w.Count("[audio] play close-popup"));
                Assert.True(shown.activeSelf);
                w.Do("wait 0.2");
                Assert.False(shown.activeSelf);
            }
            Assert.Contains("App Info Panel/Version: version: 2.3.4", w.Do("click Open App Info", "wait 0.1", "show"));
            // At the default screen size no scaling is applied.
            Assert.Equal(Vector3.one, w.Find<UIScaler>().transform.localScale);
            Assert.Equal(Vector3.one, w.Find<PlayerStatsPanel>().transform.localScale);
        }
        using (var w = new World(false))
        {
            // A 1536 × 2048 screen, set before launch, scales the UI and the stats panel to 0.8.
            Host.SetScreen(1536, 2048);
            w.Launch();
            w.SignIn();
            w.Do("click Settings", "click Open Stats", "wait 0.1");
            Assert.Equal(new Vector3(0.8f, 0.8f, 1), w.Find<UIScaler>().transform.localScale);
            Assert.Equal(new Vector3(0.8f, 0.8f, 1), w.Find<PlayerStatsPanel>().transform.localScale);
        }
    }

    [Fact]
    public void J18_Menu_plays_one_music_clip_and_popup_sounds()
    {
        using var w = new World();
        w.SignIn();
        // Exactly one menu track is started, and it is one of the two clips.
        Assert.Equal(1, w.Count("[audio] play menu-music-"));
        AudioSource music = w.Named("BGM Manager").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Contains(music.clip.name, new[] { "menu-music-1", "menu-music-2" });
        w.Do("click Settings", "click Open Rename", "wait 0.1");
        int opens = w.Count("[audio] play open-popup"), closes = w.Count("[audio] play close-popup");
        // The rename error popup plays the open sound once, and its OK plays the close sound once.
        w.Do("click Rename", "wait 0.1");
        Assert.Equal(opens + 1, w.Count("[audio] play open-popup"));
        w.Do("click OK");
        Assert.Equal(closes + 1, w.Count("[audio] play close-popup"));
    }

    [Fact]
    public void J29_Refresh_fetches_player_levels_and_hall_of_fame_again()
    {
        using var w = new World();
        w.SignIn();
        string before = w.Show();
        string[] requests = { "AccountDetailsRequest", "GET_ALL_LEVELS", "GET_HALL_OF_FAME" };
        int[] counts = requests.Select(w.Count).ToArray();
        // Refresh is called directly. Each of the three requests is sent once more, and the level
        // list keeps the same non-zero count.
        w.Find<GameSparksManager>().Refresh();
        string after = w.Do("wait 1", "show");
        Assert.Equal(counts.Select(c => c + 1), requests.Select(w.Count));
        Assert.Equal(Items(before, "Levels Table/Level Item"), Items(after, "Levels Table/Level Item"));
        Assert.True(Items(after, "Levels Table/Level Item") > 0);
        Assert.Contains("Top Dashboard/Player Name: Player One", after);
    }
}
