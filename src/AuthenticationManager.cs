/*
 * Drives a Unity scene's login to GameSparks, either by device identity or by a Facebook account.
 * On Start, if the network is reachable, a full-page loading popup shows progress and, after a
 * delay, an automatic path runs: device authentication when the saved "device_auth" flag is 1,
 * otherwise Facebook initialization that continues only if a Facebook session already exists.
 * AuthenticateFacebook and AuthenticateDevice are public entry points that use their own status
 * popup. Once authenticated, each path except an already-logged-in Facebook session sends a
 * CHECK_STATUS event whose "status" result decides between loading the Menu scene (200) and a
 * maintenance message with disconnect (503), while a "timeout" error shows a retry message and
 * disconnects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Facebook.Unity;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class AuthenticationManager : MonoBehaviour
{
    /// <summary>
    /// Status popup spawned by the public entry points; their asynchronous callbacks write its
    /// title and close it later, so it must still refer to the popup spawned by the same call.
    /// </summary>
    private FullpageStatusPopupPanel popupPanel;
    /// <summary>
    /// Loading popup spawned in Start; the automatic paths (AutoAuthenticateDevice,
    /// AutoconnectToFacebook, autoprogress) report through its title.
    /// </summary>
    private LoadingPopupPanel fullpagePopupPanel;

    /// <summary>
    /// Seconds passed to ChangeSceneWithDelay before the Menu scene is requested.
    /// </summary>
    private float changeSceneWaitTime = 3.0f;
    /// <summary>
    /// Seconds Invoke waits before the automatic login path starts, while the loading popup shows
    /// its progress.
    /// </summary>
    private float initWaitTime = 7.0f;

    private void Start()
    {
        // Without network access only a status popup is shown; no automatic login is scheduled and
        // fullpagePopupPanel stays null.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            fullpagePopupPanel = PopupSpawner.Instance.SpawnFullpageLoadingPopup(string.Empty);

            MultistageProgressFunction progressFunction = new MultistageProgressFunction(3, 4, new RandomLoadingText(4));
            fullpagePopupPanel.SetProgressFunction(progressFunction);
            fullpagePopupPanel.FakeProgress();
            // PlayerPrefs.GetInt returns 0 for a missing key, so a first launch takes the Facebook
            // path; the flag becomes 1 only after a device login whose status check returned 200.
            if(PlayerPrefs.GetInt("device_auth") == 1)
            {
                // Invoke looks the method up by its name string, so renaming
                // AutoAuthenticateDevice or InitializeFB would stop this call from finding it.
                Invoke("AutoAuthenticateDevice", initWaitTime);
            }
            else
            {
                Invoke("InitializeFB", initWaitTime);
            }
        }
        else
        {
            PopupSpawner.Instance.SpawnFullpageStatusPopup("No internet connection. Please make sure your device is connected.");
        }
    }

    private void Update()
    {
    }

    public void AuthenticateFacebook()
    {
        // The popup is spawned before Facebook starts so that ConnectToFacebook and its callbacks
        // can update or close it.
        popupPanel = PopupSpawner.Instance.SpawnFullpageStatusPopup("Connecting to Facebook...");

        Debug.Log("Connecting Facebook With GameSparks...");

        // FB.Init runs ConnectToFacebook as its completion callback; when the SDK is already
        // initialized, the app is activated and the same method is called directly.
        if (!FB.IsInitialized)
        {
            Debug.Log("Initializing Facebook...");
            FB.Init(ConnectToFacebook);
        } else
        {
            FB.ActivateApp();
            ConnectToFacebook();
        }
    }

    /// <summary>
    /// Manual device login: the GameSparks device request runs first and only on success is the
    /// server status checked, reporting through popupPanel.
    /// </summary>
    public void AuthenticateDevice()
    {
        popupPanel = PopupSpawner.Instance.SpawnFullpageStatusPopup("Loading...");
        new DeviceAuthenticationRequest().Send((device_response) => {
            if (!device_response.HasErrors)
            {
                Debug.Log("Device Authenticated...");
                if (popupPanel != null)
                {
                    popupPanel.titleText.text = "Loading...";
                }
                else
                {
                    Debug.LogError("AuthenticationManager AuthenticateDevice(): Failed to downcast PopupPanel to StatusPopupPanel");
                }
                // A status other than 200 or 503, or an error other than "timeout", leaves the
                // popup showing "Loading..." with no further step.
                new LogEventRequest().SetEventKey("CHECK_STATUS").Send((response) =>
                {
                    if (!response.HasErrors)
                    {
                        // GetInt yields a nullable value, so .Value needs the server script to
                        // have set "status" in its script data.
                        int status_code = response.ScriptData.GetInt("status").Value;
                        if (status_code == 200)
                        {
                            StartCoroutine(SceneChangeManager.Instance.ChangeSceneWithDelay("Menu", changeSceneWaitTime));
                            // Saving the flag makes the next Start take AutoAuthenticateDevice
                            // instead of the Facebook path.
                            PlayerPrefs.SetInt("device_auth", 1);
                            popupPanel.CloseWithDelay(2.0f);
                        }
                        else if(status_code == 503)
                        {
                            popupPanel.titleText.text = "Server is under maintenance. Please come back later";
                            GS.Disconnect();
                        }
                    }
                    else
                    {
                        if(response.Errors.GetString("error")=="timeout")
                        {
                            popupPanel.titleText.text = "Server timeout. Please try again.";
                            GS.Disconnect();
                        }
                    }
                });
            }
            else
            {
                Debug.Log("Error Authenticating Device...");
                // A timeout keeps the popup open with a retry message; any other error closes it
                // and raises a "Failed to login" notification instead.
                if (device_response.Errors.GetString("error") == "timeout")
                {
                    popupPanel.titleText.text = "Server timeout. Please try again.";
                    Debug.Log("GSM| Unable To Reach GameSparks...");
                    GS.Disconnect();
                }
                else
                {
                    popupPanel.Close();
                    PopupSpawner.Instance.SpawnNotificationPopup("Failed to login");
                }
            }
        });
    }

    /// <summary>
    /// Automatic Facebook path called by Invoke from Start; it mirrors AuthenticateFacebook but
    /// continues with AutoconnectToFacebook, which never prompts for a login.
    /// </summary>
    public void InitializeFB()
    {
        // connect with fb if loggged in
        if (!FB.IsInitialized)
        {
            Debug.Log("Initializing Facebook...");
            FB.Init(AutoconnectToFacebook);
        }
        else
        {
            FB.ActivateApp();
            AutoconnectToFacebook();
        }
    }

    /// <summary>
    /// Checks only for an existing Facebook session; with none, the loading popup closes after one
    /// second and nothing else is scheduled.
    /// </summary>
    public void AutoconnectToFacebook()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            Debug.Log("Logging in Facebook...");
            if (FB.IsLoggedIn)
            {
                Debug.Log("Logged in Facebook");
                // No FacebookConnectRequest is sent here; the status check goes out over whatever
                // GameSparks session is already in place.
                new LogEventRequest().SetEventKey("CHECK_STATUS").Send((response) =>
                {
                    if (!response.HasErrors)
                    {
                        int status_code = response.ScriptData.GetInt("status").Value;
                        if (status_code == 200)
                        {
                            // Status 200 hands off to autoprogress, which steps the popup text
                            // before the Menu scene is requested.
                            StartCoroutine(autoprogress());
                        }
                        else if (status_code == 503)
                        {
                            fullpagePopupPanel.titleText.text = "Server is under maintenance. Please come back later";
                            GS.Disconnect();
                        }
                    }
                    else
                    {
                        if (response.Errors.GetString("error") == "timeout")
                        {
                            fullpagePopupPanel.titleText.text = "Server timeout. Please try again.";
                            GS.Disconnect();
                        }
                    }
                });
            } else
            {
                Debug.Log("Not logged in Facebook");
                fullpagePopupPanel.CloseWithDelay(1.0f);
            }
        }
    }

    /// <summary>
    /// Same sequence as AuthenticateDevice but reporting through fullpagePopupPanel: the title is
    /// cleared on success and, unlike the manual path, the popup is not closed when the status is
    /// 200.
    /// </summary>
    public void AutoAuthenticateDevice()
    {
        new DeviceAuthenticationRequest().Send((device_response) => {
            if (!device_response.HasErrors)
            {
                Debug.Log("Device Authenticated...");
                if (fullpagePopupPanel != null)
                {
                    fullpagePopupPanel.titleText.text = string.Empty;
                }
                else
                {
                    Debug.LogError("AuthenticationManager AuthenticateDevice(): Failed to downcast PopupPanel to StatusPopupPanel");
                }
                new LogEventRequest().SetEventKey("CHECK_STATUS").Send((response) =>
                {
                    if (!response.HasErrors)
                    {
                        int status_code = response.ScriptData.GetInt("status").Value;
                        if (status_code == 200)
                        {
                            StartCoroutine(SceneChangeManager.Instance.ChangeSceneWithDelay("Menu", changeSceneWaitTime));
                            // The flag is already 1 on this path, since Start only schedules this
                            // method when it is.
                            PlayerPrefs.SetInt("device_auth", 1);
                        }
                        else if (status_code == 503)
                        {
                            fullpagePopupPanel.titleText.text = "Server is under maintenance. Please come back later";
                            GS.Disconnect();
                        }
                    }
                    else
                    {
                        if (response.Errors.GetString("error") == "timeout")
                        {
                            fullpagePopupPanel.titleText.text = "Server timeout. Please try again";
                            GS.Disconnect();
                        }
                    }
                });
            }
            else
            {
                Debug.Log("Error Authenticating Device...");
                if (device_response.Errors.GetString("error") == "timeout")
                {
                    fullpagePopupPanel.titleText.text = "Server timeout. Please try again.";
                    Debug.Log("GSM| Unable To Reach GameSparks...");
                    GS.Disconnect();
                }
                else
                {
                    fullpagePopupPanel.Close();
                    PopupSpawner.Instance.SpawnNotificationPopup("Failed to login");
                }
            }
        });
    }

    /// <summary>
    /// With the popup present, it shows "Initializing." for 2 seconds, then "Loading..." for 2
    /// more, so the Menu change is requested about 4 seconds after the coroutine starts, with its
    /// own 2-second delay passed along.
    /// </summary>
    public IEnumerator autoprogress()
    {
        if (fullpagePopupPanel != null)
        {
            fullpagePopupPanel.titleText.text = "Initializing.";
            yield return new WaitForSeconds(2.0f);
            fullpagePopupPanel.titleText.text = "Loading...";
            yield return new WaitForSeconds(2.0f);
        }
        else
        {
            Debug.LogError("AuthenticationManager ConnectToFacebook(): Failed to downcast PopupPanel to StatusPopupPanel");
        }

        fullpagePopupPanel.CloseWithDelay(2.0f);
        StartCoroutine(SceneChangeManager.Instance.ChangeSceneWithDelay("Menu", 2.0f));
    }

    /// <summary>
    /// Completion callback for FB.Init in AuthenticateFacebook. An already-logged-in session goes
    /// straight to the Menu scene with no GameSparks request; otherwise the user is asked for read
    /// permissions and the resulting token is passed to GameSparks.
    /// </summary>
    private void ConnectToFacebook()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            Debug.Log("Logging Into Facebook...");
            if (FB.IsLoggedIn)
            {
                if (popupPanel != null)
                {
                    popupPanel.titleText.text = "Loading...";
                }
                else
                {
                    Debug.LogError("AuthenticationManager ConnectToFacebook(): Failed to downcast PopupPanel to StatusPopupPanel");
                }
                popupPanel.CloseWithDelay(2.0f);
                StartCoroutine(SceneChangeManager.Instance.ChangeSceneWithDelay("Menu", changeSceneWaitTime));
            }
            else
            {
                // Read permissions requested at login; FB.LogInWithReadPermissions takes only read
                // permissions, not publish ones.
                List<string> perms = new List<string>() { "public_profile", "email", "user_friends" };
                FB.LogInWithReadPermissions(perms, (result) => {
                    // FB.IsLoggedIn is checked rather than the result fields, so a cancelled or
                    // failed login falls to the else branch, which logs result.Error.
                    if (FB.IsLoggedIn)
                    {
                        Debug.Log("Logged In, Connecting GS via FB..");
                        // The current access token is sent with flags asking GameSparks to link
                        // the account to the current player and to switch to another player
                        // already linked to it when possible.
                        new FacebookConnectRequest().SetAccessToken(AccessToken.CurrentAccessToken.TokenString).SetDoNotLinkToCurrentPlayer(false).SetSwitchIfPossible(true).Send((fbauth_response) =>
                        {
                            if (!fbauth_response.HasErrors)
                            {
                                new LogEventRequest().SetEventKey("CHECK_STATUS").Send((response) =>
                                {
                                    if (!response.HasErrors)
                                    {
                                        int status_code = response.ScriptData.GetInt("status").Value;
                                        if (status_code == 200)
                                        {
                                            if (popupPanel != null)
                                            {
                                                popupPanel.titleText.text = "The slimes remember you.\nPlease wait.";
                                            }
                                            else
                                            {
                                                Debug.LogError("AuthenticationManager ConnectToFacebook(): Failed to downcast PopupPanel to StatusPopupPanel");
                                            }
                                            StartCoroutine(SceneChangeManager.Instance.ChangeSceneWithDelay("Menu", changeSceneWaitTime));
                                            // The popup closes after 2 seconds, before the scene
                                            // change requested with changeSceneWaitTime of 3
                                            // seconds.
                                            popupPanel.CloseWithDelay(2);
                                        }
                                        else if (status_code == 503)
                                        {
                                            popupPanel.titleText.text = "Server is under maintenance. Please come back later";
                                            GS.Disconnect();
                                        }
                                    }
                                    else
                                    {
                                        if (response.Errors.GetString("error") == "timeout")
                                        {
                                            popupPanel.titleText.text = "Server timeout. Please try again.";
                                            GS.Disconnect();
                                        }
                                    }
                                });
                            }
                            else
                            {
                                Debug.LogWarning(fbauth_response.Errors.JSON);
                                popupPanel.Close();
                                PopupSpawner.Instance.SpawnNotificationPopup("Failed to login");
                            }
                        });
                    }
                    else
                    {
                        popupPanel.Close();
                        PopupSpawner.Instance.SpawnNotificationPopup("Failed to login");
                        Debug.LogWarning("Facebook Login Failed:" + result.Error);
                    }
                });
            }
        }
        else
        {
            // If the SDK is not initialized, this re-enters AuthenticateFacebook, which spawns a
            // new status popup and calls FB.Init again with this method as its callback.
            AuthenticateFacebook();
        }
    }

}
