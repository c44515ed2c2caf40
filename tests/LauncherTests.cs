/*
 * Drives the Launcher scene from app start to sign-in: loading progress and texts, the no-internet
 * case, guest sign-in through device authentication, and Facebook sign-in, each against canned
 * server replies. A World built with false is launched by hand, after the test sets engine state
 * such as internet reachability. The stored device_auth preference decides whether a restarted
 * game signs in on its own. InMenu tells whether the scene change to Menu has been logged.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LauncherTests
{
    static readonly string[] loadingTexts = { "Building castle...", "Finding music scores...", "Mining diamonds...", "Digging golds..." };

    static bool InMenu(World w)
    {
        return w.Logged("activeSceneChanged: Launcher -> Menu");
    }

    [Fact]
    public void J1_Launch_shows_loading_progress_with_shuffled_texts_or_no_internet()
    {
        using (var w = new World())
        {
            // The progress follows game time, whatever the target frame rate (here the engine's default).
            Application.targetFrameRate = -1;
            var texts = new List<string>();
            var fills = new List<float>();
            // 18 samples 0.5 s apart cover 9 s of launch. Each distinct loading text is kept in
            // first-seen order, and a missing progress bar counts as full, so the list stays
            // ordered after the popup closes.
            for (int i = 0; i < 18; i++)
            {
                string screen = w.Do("wait 0.5", "show");
                Match text = Regex.Match(screen, "Loading Popup\\(Clone\\)/Loading Text: (.*)");
                Match fill = Regex.Match(screen, "Loading Popup\\(Clone\\)/Progress Bar \\[fill (.*)\\]");
                if (text.Success && !texts.Contains(text.Groups[1].Value))
                {
                    texts.Add(text.Groups[1].Value);
                }
                fills.Add(fill.Success ? float.Parse(fill.Groups[1].Value, CultureInfo.InvariantCulture) : 1f);
            }
            // All four texts appear, but not in the listed order.
            Assert.Equal(loadingTexts.OrderBy(t => t), texts.OrderBy(t => t));
            Assert.NotEqual(loadingTexts, texts);
            // The bar starts partway but below half, and it never goes down.
            Assert.True(fills[0] > 0 && fills[0] < 0.5f);
            Assert.Equal(fills.OrderBy(f => f), fills);
            Assert.DoesNotContain("Loading Popup", w.Show());
            Assert.Contains("Main Canvas/Guest [button: clickable]", w.Show());
        }
        using (var w = new World(false))
        {
            // With no reachability the launch ends in a full-page notice instead of loading, and
            // Facebook is never initialized.
            Application.internetReachability = NetworkReachability.NotReachable;
            w.Launch();
            string screen = w.Do("wait 9", "show");
            Assert.Contains("Fullpage Status Popup(Clone)/Title: No internet connection. Please make sure your device is connected.", screen);
            Assert.DoesNotContain("Loading Popup", screen);
            Assert.False(w.Logged("[Facebook] Init"));
        }
    }

    [Fact]
    public void J2_Guest_sign_in_enters_menu_is_remembered_and_reports_maintenance_timeout_and_a_failed_sign_in()
    {
        using (var w = new World())
        {
            // Device authentication and the status check are sent within 2.9 s of the Guest click,
            // but Menu is entered only after 3.2 s.
            w.Do("wait 9", "click Guest", "wait 2.9");
            Assert.True(w.Logged("[GameSparks] DeviceAuthenticationRequest"));
            Assert.True(w.Logged("[GameSparks] LogEventRequest CHECK_STATUS"));
            Assert.False(InMenu(w));
            w.Do("wait 0.3");
            Assert.True(InMenu(w));
            // device_auth 1 is what lets the next launch sign in as a guest without a click.
            Assert.Equal(1, PlayerPrefs.GetInt("device_auth"));

            // After a restart the automatic device authentication comes between 6.9 and 7.1 s.
            w.Restart();
            w.Log.Clear();
            w.Do("wait 6.9");
            Assert.False(w.Logged("DeviceAuthenticationRequest"));
            w.Do("wait 0.2");
            Assert.True(w.Logged("DeviceAuthenticationRequest"));
            w.Do("wait 3.2");
            Assert.True(InMenu(w));
            Assert.False(w.Logged("[Facebook] Init"));
        }
        // A 503 status reply and a missing reply each end sign-in: the notice shows, the session
        // disconnects, and device_auth stays 0, so the next launch does not sign in by itself.
        foreach (var (reply, text) in new[] { ("{ \"scriptData\": { \"status\": 503 } }", "Server is under maintenance. Please come back later"), (null, "Server timeout. Please try again.") })
        {
            using (var w = new World())
            {
                w.Reply("CHECK_STATUS", reply);
                w.SignIn();
                Assert.Contains("Fullpage Status Popup(Clone)/Title: " + text, w.Show());
                Assert.True(w.Logged("[GameSparks] Disconnect"));
                Assert.False(InMenu(w));
                Assert.Equal(0, PlayerPrefs.GetInt("device_auth"));
            }
        }
        using (var w = new World())
        {
            // A failed authentication brings back the Guest button; with device_auth already 1,
            // the restarted launch fails the same way without a click.
            w.Reply("DeviceAuthenticationRequest", World.Error);
            w.SignIn();
            Assert.Contains("Notification Popup(Clone)/Title: Failed to login", w.Show());
            Assert.Contains("Main Canvas/Guest [button: clickable]", w.Do("click OK", "wait 0.1", "show"));
            PlayerPrefs.SetInt("device_auth", 1);
            w.Restart();
            Assert.Contains("Notification Popup(Clone)/Title: Failed to login", w.Do("wait 8", "show"));
        }
    }

    [Fact]
    public void J3_Facebook_sign_in_enters_menu_later_launch_connects_by_itself_and_a_failed_connect_is_reported()
    {
        using (var w = new World())
        {
            // Facebook login passes its token to FacebookConnectRequest and then checks the server
            // status before Menu.
            string screen = w.Do("wait 9", "click Facebook", "wait 0.5", "show");
            Assert.Contains("Fullpage Status Popup(Clone)/Title: The slimes remember you.\nPlease wait.", screen);
            Assert.True(w.Logged("[Facebook] LogInWithReadPermissions"));
            Assert.True(w.Logged("[GameSparks] FacebookConnectRequest {\"accessToken\":\"local-facebook-token\""));
            Assert.True(w.Logged("LogEventRequest CHECK_STATUS"));
            w.Do("wait 3");
            Assert.True(InMenu(w));

            // On relaunch the Facebook SDK reports a login and the game connects by itself,
            // showing Initializing then Loading, without device authentication.
            w.Restart();
            w.Log.Clear();
            screen = w.Do("wait 7.5", "show");
            Assert.True(w.Logged("Initialized, logged in: True"));
            Assert.Contains("Fullpage Loading Popup(Clone)/Title: Initializing.", screen);
            Assert.Contains("Fullpage Loading Popup(Clone)/Title: Loading...", w.Do("wait 2", "show"));
            Assert.False(InMenu(w));
            w.Do("wait 4.5");
            Assert.True(InMenu(w));
            Assert.False(w.Logged("DeviceAuthenticationRequest"));
        }
        using (var w = new World())
        {
            // A failed connect shows Failed to login, and OK restores the Facebook button.
            w.Reply("FacebookConnectRequest", World.Error);
            Assert.Contains("Notification Popup(Clone)/Title: Failed to login", w.Do("wait 9", "click Facebook", "wait 1", "show"));
            Assert.Contains("Main Canvas/Facebook [button: clickable]", w.Do("click OK", "wait 0.1", "show"));
        }
    }
}
