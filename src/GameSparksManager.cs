/*
 * Wraps the GameSparks backend: getPlayerData fetches account details, copies them into playerData
 * and writes them straight into the menu labels and experience bars, while the other methods each
 * send one request and pass the raw response to the caller's callback. One instance persists
 * across scene loads and is reached through Instance. Replies arrive asynchronously, so callbacks
 * and UI updates run later. A timeout during the account fetch goes to SentTimeout, which shows a
 * blocking popup, disconnects and offers a restart from the launcher scene.
 */
using System;
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using BeldaFen.Social;

public class GameSparksManager : MonoBehaviour
{
    private static GameSparksManager instance = null;

    public MenuUIController menuUIController;
    public PlayerData playerData;

    public static GameSparksManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// The first instance becomes the singleton and survives scene loads; any later copy, such as
    /// one in a reloaded scene, destroys itself so only one stays.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
        
        Application.targetFrameRate = 60;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Both playerData and menuUIController must be set before the reply arrives, and the script
    /// data must hold level, totalExp, previousLevelExpMark, nextLevelExpMark and created_time,
    /// since .Value on a missing entry throws.
    /// </summary>
    public void getPlayerData()
    {
        new AccountDetailsRequest().Send((response) =>
        {
            if (!response.HasErrors)
            {
                //Get the data possessed by the player and display it in the UI
                playerData.currency = response.Currency1.Value;
                playerData.premiumCurrency = response.Currency2.Value;
                playerData.playerName = response.DisplayName;
                playerData.level = response.ScriptData.GetInt("level").Value;
                playerData.totalExp = response.ScriptData.GetInt("totalExp").Value;
                playerData.previousLevelExpMark = response.ScriptData.GetInt("previousLevelExpMark").Value;
                playerData.nextLevelExpMark = response.ScriptData.GetInt("nextLevelExpMark").Value;

                // The n0 format adds group separators and drops decimals, so 12345 shows as 12,345
                // under an English culture.
                menuUIController.currencyText.text = playerData.currency.ToString("n0");
                menuUIController.premiumCurrencyText.text = playerData.premiumCurrency.ToString("n0");
                menuUIController.playerNameText.text = playerData.playerName;
                menuUIController.levelText.text = playerData.level.ToString();

                // With previous mark 100, next mark 300 and total 150, levelExpRange is 200,
                // levelExpGained 50 and expNeeded 150, so both bars fill to 0.25.
                int levelExpRange = playerData.nextLevelExpMark - playerData.previousLevelExpMark;
                int levelExpGained = playerData.totalExp - playerData.previousLevelExpMark;
                int expNeeded = playerData.nextLevelExpMark - playerData.totalExp;

                float ratio = (float)levelExpGained / (float)levelExpRange;
                menuUIController.XPBar.fillAmount = ratio;

                menuUIController.playerStatsPanel.playerNameText.text = playerData.playerName;
                menuUIController.playerStatsPanel.levelText.text = string.Format("{0}", playerData.level.ToString());
                menuUIController.playerStatsPanel.expText.text = string.Format("{0} / {1}", playerData.totalExp, playerData.nextLevelExpMark);
                menuUIController.playerStatsPanel.expNeededText.text = string.Format("{0} exp points required to level up", expNeeded);
                menuUIController.playerStatsPanel.expBar.fillAmount = ratio;

                // created_time counts milliseconds since the Unix epoch in UTC; 86400000 gives
                // 1970/01/02 0:00:00 UTC, which is then shown in the device's local time.
                double epoch = response.ScriptData.GetLong("created_time").Value;
                DateTime d = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                d = d.AddMilliseconds(epoch);
                menuUIController.playerStatsPanel.dateJoinedText.text = string.Format("Played since {0:yyyy/MM/dd H:mm:ss}", d.ToLocalTime());

                // A fresh SocialNetwork replaces any earlier one on every fetch.
                menuUIController.socialNetwork = new SocialNetwork();
                var externalIDs = response.BaseData.GetGSData("externalIds");
                string facebook = externalIDs.GetString("FB");
                menuUIController.socialNetwork.facebook = facebook;
            }
            else if (response.Errors.GetString("error") == "timeout")
            {
                // Only a timeout is handled; any other error leaves playerData and the UI
                // unchanged.
                SentTimeout();
            }
        });
    }

    public void SentTimeout()
    {
        FullpageNotificationPopupPanel popup = PopupSpawner.Instance.SpawnFullpageNotificationPopup("Server timeout. Please try again.");
        popup.button.onClick.AddListener(() =>
        {
            PopupSpawner.Instance.KillAllPopups();
            SessionManager.Instance.Restart(0);
        });
        // The connection drops at once, while the popup waits for the player's press to reload the
        // launcher scene with no delay.
        GameSparks.Core.GS.Disconnect();
    }

    public void Refresh()
    {
        // getPlayerData returns before its reply arrives, so the content fetches start while the
        // account request is still pending.
        getPlayerData();
        BeldaFen.RhythmGame.ContentLoader.Instance.FetchLevelData();
        BeldaFen.RhythmGame.ContentLoader.Instance.FetchHOFData();
    }

    /// <summary>
    /// This and the wrappers below forward the response unchanged, errors included, so the callback
    /// must check HasErrors itself and must not be null.
    /// </summary>
    public void RewardDiamonds(string request, Action<LogEventResponse> callback)
    {
        new LogEventRequest().SetEventKey("REWARD_DIAMONDS").SetEventAttribute("REQUEST_REASON", request).Send((response) =>
        {
            callback(response);
        });
    }

    public void CheckAdDiamonds(Action<LogEventResponse> callback)
    {
        new LogEventRequest().SetEventKey("CHECK_AD_DIAMONDS").Send((response) =>
        {
            callback(response);
        });
    }

    public void CompleteLevel(string identifier, string part, int score, int excellent, int good, int fair, int missed, int victory, Action<LogEventResponse> callback)
    {
        new LogEventRequest().SetEventKey("COMPLETE_LEVEL")
        .SetEventAttribute("LEVEL_ID", identifier)
        .SetEventAttribute("PART_ID", part)
        .SetEventAttribute("SCORE", score)
        .SetEventAttribute("EXCELLENT", excellent)
        .SetEventAttribute("GOOD", good)
        .SetEventAttribute("FAIR", fair)
        .SetEventAttribute("MISSED", missed)
        .SetEventAttribute("VICTORY", victory)
        .Send((response) =>
        {
            callback(response);
        });
    }

    public void GetTopScores(string identifier, string part, Action<LogEventResponse> callback)
    {
        new LogEventRequest().SetEventKey("GET_TOP_SCORES")
        .SetEventAttribute("LEVEL_ID", identifier)
        .SetEventAttribute("PART_ID", part)
        .Send((response) =>
        {
            callback(response);
        });
    }

    public void PurchaseLevel(string identifier, string currency, Action<LogEventResponse> callback)
    {
        new LogEventRequest().SetEventKey("PURCHASE_LEVEL")
        .SetEventAttribute("LEVEL_ID", identifier)
        .SetEventAttribute("CURRENCY", currency)
        .Send((response) =>
        {
            callback(response);
        });
    }

    /// <summary>
    /// Only the server-side name changes here; playerData and the name labels keep the old name
    /// until getPlayerData runs again.
    /// </summary>
    public void Rename(string newName, Action<ChangeUserDetailsResponse> callback)
    {
        new ChangeUserDetailsRequest().SetDisplayName(newName).Send((response) =>
        {
            callback(response);
        });
    }
}
