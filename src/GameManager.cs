/*
 * Ends a level by sending the track's final stats to the backend through GameSparksManager. It
 * then fills a reward popup from the returned script data and from a second leaderboard request.
 * The completion callback picks a victory or death sound, copies the response into
 * levelCompletionData, spawns the popup and wires its button. When an ad is wanted and loaded, the
 * button plays the interstitial, and the return to the menu waits for the ad's closed event;
 * otherwise the button closes the popup and calls Quit directly.
 */
using BeldaFen.Music;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.Events;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Single shared instance: Awake keeps the first one and destroys the game object of any later
    /// copy.
    /// </summary>
    private static GameManager instance = null;

    private LevelCompletionData levelCompletionData;

    private TrackManager trackManager;
    private AdManager adManager;
    private SessionManager sessionManager;


    private StatusPopupPanel loadingAdPopup;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        trackManager = TrackManager.Instance;
        trackManager.TrackFinishedPlayingEvent += new TrackManager.TrackFinishedPlayingEventHandler(FinishLevel);
        trackManager.HealthDepletedEvent += new TrackManager.HealthDepletedEventHandler(FinishLevel);

        adManager = AdManager.Instance;

        // The closed-ad handler is hooked only when ads and interstitials are enabled, and
        // OnDestroy checks the same flags so the unsubscribe matches.
        if (adManager != null && adManager.enableAds && adManager.enableInterstitial)
        {
            adManager.interstitial.OnAdClosed += CloseAd;
        }

        sessionManager = SessionManager.Instance;
    }

    void OnDestroy()
    {
        // These new delegate instances still remove the handlers added in Start, because delegates
        // compare by method and target.
        trackManager.TrackFinishedPlayingEvent -= new TrackManager.TrackFinishedPlayingEventHandler(FinishLevel);
        trackManager.HealthDepletedEvent -= new TrackManager.HealthDepletedEventHandler(FinishLevel);

        if (adManager != null && adManager.enableAds && adManager.enableInterstitial)
        {
            adManager.interstitial.OnAdClosed -= CloseAd;
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// Does nothing when no SessionManager exists; otherwise it stops the track and asks for the
    /// menu with a 2 second argument.
    /// </summary>
    public void Quit()
    {
        if (sessionManager != null)
        {
            trackManager.Stop();
            sessionManager.BackToMenu(2f);
        }
    }

    /// <summary>
    /// Coroutine that must be run through StartCoroutine; it waits one second before starting the
    /// track.
    /// </summary>
    public IEnumerator StartGame()
    {
        yield return new WaitForSeconds(1f);
        TrackManager.Instance.StartTrack();
    }

    public static GameManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Runs for both a finished track and depleted health; the bool picks the sound and the popup
    /// title, and it is sent to the backend as 1 or 0.
    /// </summary>
    public void FinishLevel(bool isVictory)
    {
        string identifier = trackManager.currentGameLevel.identifier;
        string currentPart = trackManager.currentPart;
        int score = trackManager.stats.score;
        int excellent = trackManager.stats.excellent;
        int good = trackManager.stats.good;
        int fair = trackManager.stats.fair;
        int missed = trackManager.stats.missed;
        int isVictoryInt;

        if (isVictory)
        {
            isVictoryInt = 1;
        }
        else
        {
            isVictoryInt = 0;
        }

        GameSparksManager.Instance.CompleteLevel(identifier, currentPart, score, excellent, good, fair, missed, isVictoryInt,
              (response) =>
              {

                  // Everything below runs when the backend answers, so the popup appears only
                  // after a response without errors.
                  if (!response.HasErrors)
                  {
                      if (isVictory)
                      {
                          SFXManager.Instance.Play("victory");
                      }
                      else
                      {
                          SFXManager.Instance.Play("death");
                      }

                      bool showAd = (bool)response.ScriptData.GetBoolean("showAd");
                      // SetupPopup reads the fields this call fills, so the two calls must stay in
                      // this order.
                      levelData(response);

                      LevelRewardPopupPanel rewardPopup = SetupPopup(isVictory);

                      // The leaderboard comes from a separate request, so the popup is already
                      // shown when its score board is filled in; on an error the board stays as
                      // spawned.
                      GameSparksManager.Instance.GetTopScores(identifier, currentPart, (topScoresResponse) =>
                        {
                            if (!topScoresResponse.HasErrors)
                            {
                                GSData data = topScoresResponse.ScriptData.GetGSData(currentPart);

                                List<GSData> tops;
                                GSData self;
                                tops = data.GetGSDataList("tops");
                                // Rows from index 0 take the top entries in order, with rank i +
                                // 1, so the first entry reads rank 1.
                                for (int i = 0; i < tops.Count; i++)
                                {
                                    rewardPopup.scoreBoard.items[i].rankText.text = (i + 1).ToString();
                                    rewardPopup.scoreBoard.items[i].displayNameText.text = tops[i].GetString("playerDisplayName");
                                    // The n0 format groups thousands; for example, 1234567 shows
                                    // as 1,234,567 in an English culture.
                                    rewardPopup.scoreBoard.items[i].scoreText.text = tops[i].GetGSData("highestGame").GetInt("score").Value.ToString("n0");
                                }

                                // Slot 5 of the board holds the player's own row, below the top
                                // entries.
                                self = data.GetGSData("self");
                                // A rank of -1 shows dashes for rank and score, while the display
                                // name is still written below.
                                if (self.GetInt("rank") == -1 && self.GetInt("rank") != null)
                                {
                                    rewardPopup.scoreBoard.items[5].rankText.text = "-";
                                    rewardPopup.scoreBoard.items[5].scoreText.text = "-";
                                }
                                else
                                {
                                    rewardPopup.scoreBoard.items[5].rankText.text = self.GetInt("rank").Value.ToString();
                                    rewardPopup.scoreBoard.items[5].scoreText.text = self.GetGSData("highestGame").GetInt("score").Value.ToString("n0");
                                }

                                rewardPopup.scoreBoard.items[5].displayNameText.text = self.GetString("playerDisplayName");
                            }
                        });

                      if (showAd)
                      {
                          // The ad path is taken only when ads and interstitials are enabled and
                          // an interstitial is already loaded.
                          if (adManager != null && adManager.enableAds && adManager.enableInterstitial && adManager.interstitial.IsLoaded())
                          {
                              // No Quit here: CloseAd, subscribed in Start, returns to the menu
                              // once the ad is closed.
                              rewardPopup.button.onClick.AddListener(() =>
                              {
                                  adManager.PlayInterstitial();

                              });

                              rewardPopup.button.onClick.AddListener(() =>
                              {
                                  rewardPopup.Close();

                              });

                          }
                          else
                          {
                              // Without a loaded ad the button falls back to closing the popup and
                              // quitting, the same as when no ad is wanted.
                              rewardPopup.button.onClick.AddListener(() =>
                              {
                                  rewardPopup.Close();

                              });

                              rewardPopup.button.onClick.AddListener(() =>
                              {
                                  Quit();

                              });

                          }

                      }
                      else
                      {
                          rewardPopup.button.onClick.AddListener(() =>
                          {
                              rewardPopup.Close();

                          });

                          rewardPopup.button.onClick.AddListener(() =>
                          {
                              Quit();

                          });

                      }


                  }
                  else
                  {
                      // A timeout goes to SentTimeout; any other error shows a notification whose
                      // button returns to the menu.
                      if (response.Errors.GetString("error") == "timeout")
                      {
                          GameSparksManager.Instance.SentTimeout();
                      }
                      else
                      {
                          NotificationPopupPanel popup = PopupSpawner.Instance.SpawnNotificationPopup("Server error. Please try again.");
                          popup.button.onClick.AddListener(() =>
                          {
                              Quit();
                          });
                      }
                  }

              });

    }

    /// <summary>
    /// Called when the interstitial closes, finishing the route started by the popup button.
    /// </summary>
    private void CloseAd(object sender, System.EventArgs args)
    {
        Quit();
    }

    /// <summary>
    /// Copies each field of the completion response into levelCompletionData; each int is read with
    /// .Value, so the response must carry all of them.
    /// </summary>
    private void levelData(LogEventResponse response)
    {
        levelCompletionData.musicTitle = response.ScriptData.GetString("title");
        levelCompletionData.composer = response.ScriptData.GetString("composer");
        levelCompletionData.totalScore = response.ScriptData.GetInt("score").Value;
        levelCompletionData.excellent = response.ScriptData.GetInt("excellent").Value;
        levelCompletionData.good = response.ScriptData.GetInt("good").Value;
        levelCompletionData.fair = response.ScriptData.GetInt("fair").Value;
        levelCompletionData.missed = response.ScriptData.GetInt("missed").Value;
        levelCompletionData.accuracy = (float)response.ScriptData.GetFloat("accuracy");
        levelCompletionData.rewardedCoins = response.ScriptData.GetInt("rewardedCoins").Value;
        levelCompletionData.rewardedExp = response.ScriptData.GetInt("rewardedExp").Value;
        levelCompletionData.beforeLevel = response.ScriptData.GetInt("beforeLevel").Value;
        levelCompletionData.beforeTotalExp = response.ScriptData.GetInt("beforeTotalExp").Value;
        levelCompletionData.beforeNextLevelExpMark = response.ScriptData.GetInt("beforeNextLevelExpMark").Value;
        levelCompletionData.beforePreviousLevelExpMark = response.ScriptData.GetInt("beforePreviousLevelExpMark").Value;
        levelCompletionData.levelUp = response.ScriptData.GetInt("levelUp").Value;
        levelCompletionData.afterLevel = response.ScriptData.GetInt("afterLevel").Value;
        levelCompletionData.afterTotalExp = response.ScriptData.GetInt("afterTotalExp").Value;
        levelCompletionData.afterNextLevelExpMark = response.ScriptData.GetInt("afterNextLevelExpMark").Value;
        levelCompletionData.afterPreviousLevelExpMark = response.ScriptData.GetInt("afterPreviousLevelExpMark").Value;
    }

    /// <summary>
    /// Spawns the popup with a title chosen by the outcome and copies the stored completion data
    /// into it; the caller wires the button afterwards.
    /// </summary>
    private LevelRewardPopupPanel SetupPopup(bool isVictory)
    {
        string titleText;
        if (isVictory)
        {
            titleText = "Victory !";
        }
        else
        {
            titleText = "Game Over !";
        }

        LevelRewardPopupPanel levelRewardPopup = PopupSpawner.Instance.SpawnLevelRewardPopupPanel(titleText);
        levelRewardPopup.musicTitleText.text = levelCompletionData.musicTitle;
        levelRewardPopup.musicComposerText.text = levelCompletionData.composer;
        levelRewardPopup.totalScore = levelCompletionData.totalScore;
        levelRewardPopup.excellentHits = levelCompletionData.excellent;
        levelRewardPopup.goodHits = levelCompletionData.good;
        levelRewardPopup.fairHits = levelCompletionData.fair;
        levelRewardPopup.missedHits = levelCompletionData.missed;
        levelRewardPopup.accuracy = levelCompletionData.accuracy;
        levelRewardPopup.rewardedCoins = levelCompletionData.rewardedCoins;
        levelRewardPopup.rewardedExp = levelCompletionData.rewardedExp;
        levelRewardPopup.beforeLevel = levelCompletionData.beforeLevel;
        levelRewardPopup.beforeTotalExp = levelCompletionData.beforeTotalExp;
        levelRewardPopup.beforeNextLevelExpMark = levelCompletionData.beforeNextLevelExpMark;
        levelRewardPopup.beforePreviousLevelExpMark = levelCompletionData.beforePreviousLevelExpMark;
        levelRewardPopup.levelUp = levelCompletionData.levelUp;
        levelRewardPopup.afterLevel = levelCompletionData.afterLevel;
        levelRewardPopup.afterTotalExp = levelCompletionData.afterTotalExp;
        levelRewardPopup.afterNextLevelExpMark = levelCompletionData.afterNextLevelExpMark;
        levelRewardPopup.afterPreviousLevelExpMark = levelCompletionData.afterPreviousLevelExpMark;

        return levelRewardPopup;
    }

}
