/*
 * Sends three server requests as soon as the scene starts, for levels, hall-of-fame stats and
 * news. Each response's script data is turned into typed lists by parsing every entry's JSON with
 * JsonUtility. Results go out through C# events rather than return values, so screens such as
 * LevelManager must subscribe before a response arrives to receive it. A static instance lets
 * other scripts reach the loader, and the public flags mark a response as being handled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace BeldaFen.RhythmGame
{
    public class ContentLoader : MonoBehaviour
    {
        private static ContentLoader instance = null;

        /// <summary>
        /// While one of these flags is true, a matching response skips parsing and goes to the else
        /// branch; LevelManager also lowers isFetchedLevelData after building its list.
        /// </summary>
        public bool isFetchedLevelData = false;
        public bool isFetchedHallOfFame = false;
        public bool isFetchedNews = false;
        public MenuUIController menuUIController;

        public static ContentLoader Instance
        {
            get
            {
                return instance;
            }
        }

        void Awake()
        {
            // Only the first loader to wake becomes the instance; a later one keeps running, but
            // Instance still points at the first.
            if (instance == null)
            {
                instance = this;
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            // The three requests are sent back to back without waiting, so their callbacks can run
            // in any order.
            FetchLevelData();
            FetchHOFData();
            FetchNews();
            if (menuUIController != null)
            {
            }
            else
            {
                Debug.LogError("ContentLoader.menuUIController not set to reference");
            }
        }

        // Update is called once per frame
        void Update()
        {
            
        }

        /// <summary>
        /// Carries everything LevelManager.ShowLevels needs to build the list: the parsed levels,
        /// the player's level, the identifiers the player owns and the premium prices.
        /// </summary>
        public delegate void LevelsLoadingCompletionEventHandler(object sender, List<GameLevel> levels, int playerLevel, List<string> unlockedLevels, List<PremiumLevelPriceListItem> premiumLevelPriceListItems);
        public event LevelsLoadingCompletionEventHandler LevelsLoadingEvent;

        public void FetchLevelData()
        {
            StatusPopupPanel popup = PopupSpawner.Instance.SpawnStatusPopup("Loading");
            // The reply arrives later in this callback, and the "Loading" popup spawned above
            // stays open until one of the branches closes it.
            new LogEventRequest().SetEventKey("GET_ALL_LEVELS").Send((response) => {

                if (!response.HasErrors && !isFetchedLevelData)
                {
                    // Raised while the reply is parsed and the event runs, then lowered at the end
                    // of this branch.
                    isFetchedLevelData = true;
                    List<GSData> dataList = response.ScriptData.GetGSDataList("response");
                    int playerLevel = (int)response.ScriptData.GetInt("playerLevel");
                    List<string> unlockedLevels = response.ScriptData.GetStringList("unlockedLevels");
                    List<GSData> premiumLevelList = response.ScriptData.GetGSDataList("premiumLevelPriceList");
                    List<PremiumLevelPriceListItem> premiumLevelPriceListItems = new List<PremiumLevelPriceListItem>();
                    // Each price entry's JSON is parsed separately, keeping the server's order; an
                    // empty list means no level has a price, which LevelManager shows as "Coming
                    // Soon".
                    for (int i = 0; i < premiumLevelList.Count; i++)
                    {
                        PremiumLevelPriceListItem item = JsonUtility.FromJson<PremiumLevelPriceListItem>(premiumLevelList[i].JSON);
                        premiumLevelPriceListItems.Add(item);
                    }

                    List<GameLevel> levels = new List<GameLevel>();
                    for (int i = 0; i < dataList.Count; i++)
                    {
                        // LevelFromJson is the same JsonUtility parse in generic form; keys absent
                        // from the JSON leave the GameLevel field at its default.
                        GameLevel level = LevelFromJson<GameLevel>(dataList[i].JSON);
                        levels.Add(level);
                    }

                    popup.Close();

                    // With no subscriber the parsed data is dropped, since nothing stores it here.
                    if (LevelsLoadingEvent != null)
                    {
                        // send it to LevelManager
                        LevelsLoadingEvent(this, levels, playerLevel, unlockedLevels, premiumLevelPriceListItems);
                    }

                    this.isFetchedLevelData = false;
                }
                else
                {
                    popup.Close();
                    // Only a "timeout" error is reported to GameSparksManager; other failures just
                    // close the popup.
                    if (response.Errors.GetString("error") == "timeout")
                    {
                        GameSparksManager.Instance.SentTimeout();
                    }
                }
            });
        }

        /// <summary>
        /// selfhofStats is the player's own row, and timeStamp is the server's "updated_time"
        /// value.
        /// </summary>
        public delegate void HOFFetchEventHandler(object sender, List<HOFStat> hofStats, HOFStat selfhofStats, long timeStamp);
        public event HOFFetchEventHandler HOFFetchEvent;

        public void FetchHOFData()
        {
            StatusPopupPanel popup = PopupSpawner.Instance.SpawnStatusPopup("Loading...");
            new LogEventRequest().SetEventKey("GET_HALL_OF_FAME").Send((response) => {

                if (!response.HasErrors && !isFetchedHallOfFame)
                {
                    isFetchedHallOfFame = true;
                    List<GSData> hofStatDataList = response.ScriptData.GetGSDataList("HOFStats");
                    GSData selfHofStatData;
                    selfHofStatData = response.ScriptData.GetGSData("selfHOFStats");
                    long timeStamp = (long)response.ScriptData.GetLong("updated_time");

                    List<HOFStat> hofStats = new List<HOFStat>();
                    for (int i = 0; i < hofStatDataList.Count; i++)
                    {
                        HOFStat stat = JsonUtility.FromJson<HOFStat>(hofStatDataList[i].JSON);
                        hofStats.Add(stat);
                    }
                    popup.Close();

                    HOFStat selfStat;
                    // When the server sends no personal stats, a new HOFStat holding only the
                    // "selfName" string is passed instead, so subscribers get a non-null self
                    // entry in both cases.
                    if (selfHofStatData != null)
                    {
                        selfStat = JsonUtility.FromJson<HOFStat>(selfHofStatData.JSON);
                    }
                    else
                    {
                        selfStat = new HOFStat();
                        selfStat.playerDisplayName = response.ScriptData.GetString("selfName");
                    }

                    if (HOFFetchEvent != null)
                    {
                        HOFFetchEvent(this, hofStats, selfStat, timeStamp);
                    }
                    // Lowered again so that a later FetchHOFData reply is processed.
                    this.isFetchedHallOfFame = false;
                } else
                {
                    // Failures and replies that arrive while the flag is set are only logged, and
                    // the popup is still closed so it does not stay on screen.
                    Debug.Log("ContentLoader.FetchHOFData() error response");
                    popup.Close();
                }
            });
        }

        public delegate void NewsFetchEventHandler(object sender, List<News> newsList);
        public event NewsFetchEventHandler NewsFetchEvent;

        public void FetchNews()
        {
            // Unlike the other two fetches, news loads with no status popup.
            new LogEventRequest().SetEventKey("GET_NEWS").Send((response) => {
                if (!response.HasErrors && !isFetchedNews)
                {
                    List<GSData> newsDataList = response.ScriptData.GetGSDataList("news");

                    List<News> newsList = new List<News>();
                    for (int i = 0; i < newsDataList.Count; i++)
                    {
                        News news = JsonUtility.FromJson<News>(newsDataList[i].JSON);
                        newsList.Add(news);
                    }

                    if (NewsFetchEvent != null)
                    {
                        NewsFetchEvent(this, newsList);
                    }

                    // Set after the event has run; while it stays true, a further news reply is
                    // only logged.
                    isFetchedNews = true;
                } else
                {
                    Debug.Log("ContentLoader.FetchNews() error response");
                }
            });
        }

        /// <summary>
        /// Generic wrapper over JsonUtility.FromJson; T must be a type JsonUtility can fill, such
        /// as the serializable GameLevel.
        /// </summary>
        public T LevelFromJson<T>(string jsonStr)
        {
            T level = JsonUtility.FromJson<T>(jsonStr);
            return level;
        }
    }
}
