/*
 * Links the player's account to Facebook through GameSparks when the connect button is clicked.
 * Connect spawns a status popup and initialises the Facebook SDK if needed, then ConnectToFacebook
 * chooses between an existing Facebook session and a fresh login. A fresh login passes the access
 * token to GameSparks. Both paths then log a PLAYER_INIT event, and when it succeeds the popup
 * closes, player data is reloaded through Refresh and the button is disabled. The popupPanel field
 * is shared across these steps so the asynchronous callbacks can retitle and close the popup
 * spawned at the start.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine.UI; 

namespace BeldaFen.Social
{ 
    public class FacebookConnect : SocialConnect
    {
        /// <summary>
        /// Status popup spawned by the latest AuthenticateFacebook call; the callbacks retitle and
        /// close it, so it must be set before ConnectToFacebook runs.
        /// </summary>
        private PopupPanel popupPanel;

        protected override void Start()
        {
            base.Start();
            // The button is made clickable here only when the menu controller holds no Facebook
            // entry; otherwise its scene state is kept.
            if(menuUIController.socialNetwork.facebook == null)
            {
                connectButton.interactable = true;
            }
            // Routes every click through the overridden Connect, which reaches
            // AuthenticateFacebook after the base call.
            connectButton.onClick.AddListener(() => Connect());
        }

        void Update()
        {

        }

        public override void Connect()
        {
            base.Connect();
            AuthenticateFacebook();
        }

        void AuthenticateFacebook()
        {
            popupPanel = PopupSpawner.Instance.SpawnStatusPopup("Connecting to Facebook...");
            UnityEngine.Debug.Log("Connecting Facebook With GameSparks...");
            
            // FB.Init is asynchronous and calls ConnectToFacebook as its callback once
            // initialisation finishes, so the login step always runs after init.
            if (!FB.IsInitialized)
            {
                UnityEngine.Debug.Log("Initializing Facebook...");
                FB.Init(ConnectToFacebook);
            }
            else
            {
                // Already initialized, signal an app activation App Event
                FB.ActivateApp();
                ConnectToFacebook();
            }
            
        }

        void ConnectToFacebook()
        {
            // If the SDK is still not initialised, control loops back to AuthenticateFacebook,
            // which spawns another status popup and calls FB.Init again.
            if (FB.IsInitialized)
            {
                FB.ActivateApp();

                UnityEngine.Debug.Log("Logging Into Facebook...");

                // With an existing Facebook session no GameSparks connect request is sent; only
                // the PLAYER_INIT event is logged.
                if (FB.IsLoggedIn)
                {
                    StatusPopupPanel statusPopupPanel = popupPanel as StatusPopupPanel;

                    if (statusPopupPanel != null)
                    {
                        statusPopupPanel.titleText.text = "Authentication succeeded. Please wait.";
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("AuthenticationManager ConnectToFacebook(): Failed to downcast PopupPanel to StatusPopupPanel");
                    }

                    new LogEventRequest()
                        .SetEventKey("PLAYER_INIT")
                        .Send((response) => {
                            // The popup closes two seconds later when the event succeeds; on an
                            // error it closes at once with a notice, and the button stays clickable.
                            if (!response.HasErrors)
                            {
                                popupPanel.CloseWithDelay(2f);
                                Refresh();
                                connectButton.interactable = false;
                            }
                            else
                            {
                                popupPanel.Close();
                                PopupSpawner.Instance.SpawnNotificationPopup("Failed to login");
                            }
                        });
                }
                else
                {
                    // The callback tests FB.IsLoggedIn rather than the result, so a cancelled or
                    // failed login falls to the else branch.
                    var permissions = new List<string>() { "public_profile", "email", "user_friends" };

                    FB.LogInWithReadPermissions(permissions, (result) =>
                    {
                        if (FB.IsLoggedIn)
                        {
                            UnityEngine.Debug.Log("Logged In, Connecting GS via FB..");
                            // Sends the current Facebook token to GameSparks with linking to the
                            // current player enabled and SetSwitchIfPossible set to true.
                            new GameSparks.Api.Requests.FacebookConnectRequest()
                                  .SetAccessToken(AccessToken.CurrentAccessToken.TokenString)
                                  .SetDoNotLinkToCurrentPlayer(false)
                                  .SetSwitchIfPossible(true)
                                  .Send((fbauth_response) => {
                                      if (!fbauth_response.HasErrors)
                                        {
                                                StatusPopupPanel statusPopupPanel = popupPanel as StatusPopupPanel;

                                            if (statusPopupPanel != null)
                                            {
                                                statusPopupPanel.titleText.text = "Authentication succeeded. Please wait.";
                                            }
                                            else
                                            {
                                                UnityEngine.Debug.LogError("AuthenticationManager ConnectToFacebook(): Failed to downcast PopupPanel to StatusPopupPanel");
                                            }

                                            new LogEventRequest()
                                                   .SetEventKey("PLAYER_INIT")
                                                   .Send((response) => {
                                                       if (!response.HasErrors)
                                                       {
                                                           popupPanel.CloseWithDelay(2f);
                                                           Refresh();
                                                           connectButton.interactable = false;
                                                           // Unlike the existing-session path, this path also
                                                           // stores device_auth as 0 and calls ContentLoader's
                                                           // FetchHOFData.
                                                           UnityEngine.PlayerPrefs.SetInt("device_auth", 0);
                                                           BeldaFen.RhythmGame.ContentLoader.Instance.FetchHOFData();
                                                       }
                                                       else
                                                       {
                                                           popupPanel.Close();
                                                           PopupSpawner.Instance.SpawnNotificationPopup("Failed to login");
                                                       }
                                                   });
                                        }
                                      else
                                      {
                                          // A failed GameSparks connect logs the error JSON and
                                          // replaces the status popup by a notification popup.
                                          UnityEngine.Debug.LogWarning(fbauth_response.Errors.JSON);
                                          popupPanel.Close();
                                          PopupSpawner.Instance.SpawnNotificationPopup("Failed to login");
                                      }
                              });
                        }
                        else
                        {
                            // On a failed Facebook login the status popup is replaced by a
                            // notification popup.
                            popupPanel.Close();
                            PopupSpawner.Instance.SpawnNotificationPopup("Failed to login");
                            UnityEngine.Debug.LogWarning("Facebook Login Failed:" + result.Error);
                        }
                    });
                }
            }
            else
            {
                AuthenticateFacebook();
            }
        }
    }
}
