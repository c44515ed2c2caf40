/*
 * Builds the level selection list when ContentLoader raises LevelsLoadingEvent, and keeps the
 * player's chosen level and part. ShowLevels destroys the previous rows, then creates a normal,
 * premium, event or debug row for each level and wires its button. Playable rows open the loadout
 * popup, while unowned premium rows open the purchase popup. A confirmed purchase calls the
 * server, and clicking the success notice refetches levels, which runs ShowLevels again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BeldaFen.RhythmGame;

public class LevelManager : MonoBehaviour
{
    private static LevelManager instance = null;

    public ContentLoader contentLoader;

    // levelName holds the title of the level (level.name) being selected to be displayed in the gameplay scene 
    public string levelName;

    public GameLevel selectedLevel;

    public string selectedPartID;

    // Keep the list of levels received from the server
    public List<GameLevel> levels;

    // Cache the list items to properly destroy them
    public List<GameObject> levelItemGameObjects;

    public MenuUIController menuUIController;

    public static LevelManager Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        // Only the first LevelManager to wake is kept in Instance.
        if (instance == null)
        {
            instance = this;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Reading the loader in Start rather than Awake relies on every scene object's Awake,
        // including ContentLoader's, having run first.
        contentLoader = ContentLoader.Instance;

        if (contentLoader != null)
        {
            contentLoader.LevelsLoadingEvent += ShowLevels;
        } else
        {
            Debug.LogWarning("MenuManager Start(): IAPManager reference is null");
        }
    }

    void OnDestroy()
    {
        // Unsubscribing keeps the loader from calling ShowLevels on this manager after it is
        // destroyed.
        if (contentLoader != null)
        {
            contentLoader.LevelsLoadingEvent -= ShowLevels;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetLevelName(string name)
    {
        levelName = name;
    }

    public void SetSelectedLevel(GameLevel level)
    {
        selectedLevel = level;
    }

    public void SetSelectedPart(string partID)
    {
        selectedPartID = partID;
    }

    /// <summary>
    /// Rebuilds the list from scratch on each load and keeps levels as the latest server list.
    /// Types other than the four handled ones, and debug levels outside a debug build, get no row.
    /// </summary>
    public void ShowLevels(object sender, List<GameLevel> levels, int playerLevel, List<string> unlockedLevels, List<PremiumLevelPriceListItem> premiumLevelPriceListItems)
    {
        // Old rows are removed first, so a refetch after a purchase does not show each level
        // twice.
        DestroyLevelListItems();

        this.levels = levels;

        for (int i = 0; i < levels.Count; i++)
        {
            // A normal level is playable once playerLevel reaches requiredLevel; with
            // requiredLevel 5, player levels 5 and up unlock it, and 4 leaves it locked.
            if (levels[i].type == "normal")
            {
                LevelListItem levelItem = menuUIController.createLevelListItem();
                levelItemGameObjects.Add(levelItem.gameObject);

                levelItem.level = levels[i];

                // if player's level satisfies play level: show the select button to start the level
                if (playerLevel >= levelItem.level.requiredLevel)
                {
                    // levelItem is declared inside the loop body, so each lambda keeps its own row
                    // rather than the last one created.
                    levelItem.button.onClick.AddListener(() => {
                        SetSelectedLevel(levelItem.level);
                        ShowLoadoutPopup(levelItem.level);
                    });
                    levelItem.lockIcon.overrideSprite = levelItem.unlockSprite;
                } else // show the required lv instead
                {
                    // A locked row disables both the select button and the cell button, and its
                    // button reads "Locked".
                    levelItem.button.GetComponentInChildren<Text>().text = "Locked";
                    levelItem.button.interactable = false;
                    levelItem.cellButton.interactable = false;
                }
            } else if (levels[i].type == "premium")
            {
                PremiumLevelListItem levelItem = menuUIController.createPremiumLevelListItem();
                levelItemGameObjects.Add(levelItem.gameObject);

                levelItem.level = levels[i];
                
                // if player's level satisfies play level: show the select button to start the level
                if (playerLevel >= levelItem.level.requiredLevel)
                {
                    // player to own the level already
                    if (unlockedLevels.Contains(levelItem.level.identifier))
                    {
                        // hide the purchase panel 
                        levelItem.button.transform.Find("Panel").transform.Find("Play Text").gameObject.SetActive(true);
                        // Owned premium levels open the loadout popup in the same way as a normal
                        // row.
                        levelItem.button.transform.Find("Panel").transform.Find("Image").gameObject.SetActive(false);
                        // display "Select" button to play it
                        levelItem.button.onClick.AddListener(() => {
                            SetSelectedLevel(levelItem.level);
                            ShowLoadoutPopup(levelItem.level);
                        });
                        levelItem.lockIcon.overrideSprite = levelItem.unlockSprite;
                    }
                    else
                    {
                        // Without an owned copy, the row looks for this level's entry in the price
                        // list, and the first entry whose identifier matches sets the button's
                        // amount text.
                        bool hasPrice = false;
                        for (int j = 0; j < premiumLevelPriceListItems.Count; j++)
                        {
                            if (premiumLevelPriceListItems[j].Contains(levelItem.level.identifier))
                            {
                                hasPrice = true;
                                levelItem.button.GetComponentInChildren<Text>().text = premiumLevelPriceListItems[j].amount.ToString();
                                // "diamond" and "coin" each set the currency sprite and a purchase
                                // listener; an entry with another currency still shows its amount
                                // but gets no listener, and the search goes on.
                                if (premiumLevelPriceListItems[j].currency == "diamond")
                                {
                                    levelItem.currencyImage.sprite = levelItem.diamondSprite;

                                    // The break right after this leaves j on the matching index,
                                    // which the lambda reads when the button is clicked; without
                                    // the break the loop would move j on.
                                    levelItem.button.onClick.AddListener(() => {
                                        ShowPurchasePopup(levelItem.level, "diamond", premiumLevelPriceListItems[j]);
                                    });
                                    break;
                                }
                                if (premiumLevelPriceListItems[j].currency == "coin")
                                {
                                    levelItem.currencyImage.sprite = levelItem.coinSprite;

                                    levelItem.button.onClick.AddListener(() => {
                                        ShowPurchasePopup(levelItem.level, "coin", premiumLevelPriceListItems[j]);
                                    });
                                    break;
                                }
                                
                            }
                        }
                        // No matching price entry leaves the button reading "Coming Soon", with no
                        // listener.
                        if (!hasPrice)
                        {
                            levelItem.button.GetComponentInChildren<Text>().text = "Coming Soon";
                        }
                    }
                }
                else // show the required lv instead
                {
                    // Locked premium rows show "Locked" in the play text, hide the price image and
                    // disable both buttons.
                    levelItem.button.transform.Find("Panel").transform.Find("Play Text").GetComponent<Text>().text = "Locked";
                    levelItem.button.transform.Find("Panel").transform.Find("Play Text").gameObject.SetActive(true);
                    levelItem.button.transform.Find("Panel").transform.Find("Image").gameObject.SetActive(false);
                    levelItem.button.interactable = false;
                    levelItem.cellButton.interactable = false;
                    levelItem.button.gameObject.SetActive(true);
                }
            } else if (levels[i].type == "event")
            {
                // Event levels skip the required-level check and are always selectable.
                EventLevelListItem levelItem = menuUIController.createEventLevelListItem();
                levelItemGameObjects.Add(levelItem.gameObject);

                levelItem.level = levels[i];
                levelItem.button.onClick.AddListener(() => {
                    SetSelectedLevel(levelItem.level);
                    ShowLoadoutPopup(levelItem.level);
                });
            }

            // debug
            else if (levels[i].type == "debug" && Debug.isDebugBuild)
            {
                // Debug levels reuse the normal row and its rules, and only appear in development
                // builds.
                LevelListItem levelItem = menuUIController.createLevelListItem();
                levelItemGameObjects.Add(levelItem.gameObject);

                levelItem.level = levels[i];

                // if player's level satisfies play level: show the select button to start the level
                if (playerLevel >= levelItem.level.requiredLevel)
                {
                    levelItem.button.onClick.AddListener(() => {
                        SetSelectedLevel(levelItem.level);
                        ShowLoadoutPopup(levelItem.level);
                    });
                    levelItem.lockIcon.overrideSprite = levelItem.unlockSprite;
                }
                else // show the required lv instead
                {
                    levelItem.button.GetComponentInChildren<Text>().text = "Locked";
                    levelItem.cellButton.interactable = false;
                    levelItem.button.interactable = false;
                }
            }
        }

        // Lowers the loader's flag after the list is built, so a later level reply is processed
        // again.
        contentLoader.isFetchedLevelData = false;
    }

    // Show LoadoutPopupPanel
    public void ShowLoadoutPopup(GameLevel level)
    {
        // The popup gets the level's parts to offer, and its button stores the chosen part id
        // before StartGame is called, so the selection is in place when the game starts.
        LevelLoadoutPopupPanel levelLoadoutPopup = PopupSpawner.Instance.SpawnLevelloadoutPopupPanel("Top Musicians");

        levelLoadoutPopup.partIDs = level.parts;

        levelLoadoutPopup.button.onClick.AddListener(() => {
            SetSelectedPart(levelLoadoutPopup.GetSelectedPartID());
            SessionManager.Instance.StartGame(2);
            levelLoadoutPopup.Close();
        });
    }

    public void ShowPurchasePopup(GameLevel level, string type, PremiumLevelPriceListItem itemPrice)
    {
        string title = string.Format("Are you sure to purchase \"{0}\"?", level.name);
        PurchasePopupPanel purchasePopup = PopupSpawner.Instance.SpawnPurchasePopupPanel(title);
        
        // Any type other than "diamond" or "coin" leaves the currency image's sprite unchanged.
        if (type == "diamond")
        {
            purchasePopup.currencyImage.overrideSprite = purchasePopup.diamondSprite;
        } else if (type == "coin")
        {
            purchasePopup.currencyImage.overrideSprite = purchasePopup.coinSprite;
        }
        // The price shows with group separators, e.g. 1500 as "1,500" in an English culture.
        purchasePopup.amountText.text = itemPrice.amount.ToString("n0");
        

        purchasePopup.confirmButton.onClick.AddListener(() => {

            // The popup closes before the request is sent, and the result arrives in the callback.
            purchasePopup.Close();
            GameSparksManager.Instance.PurchaseLevel(level.identifier, type, (response) =>
            {
                if (!response.HasErrors)
                {
                    NotificationPopupPanel notiPopup = PopupSpawner.Instance.SpawnNotificationPopup("Purchase completed");
                    notiPopup.button.onClick.AddListener(() => {
                        // Levels and player data are refetched only when the success notice's
                        // button is clicked, so the new ownership appears after that click.
                        ContentLoader.Instance.FetchLevelData();
                        GameSparksManager.Instance.getPlayerData();
                    });
                } else
                {
                    // On failure the server's "reason" string is shown, followed by ". Purchase
                    // cancelled".
                    string reason = response.Errors.GetString("reason");
                    PopupSpawner.Instance.SpawnNotificationPopup(string.Format("{0}. Purchase cancelled", reason));
                }

            });
        });
        // The popup's other button only closes it, with no purchase.
        purchasePopup.button.onClick.AddListener(() =>
        {
            purchasePopup.Close();
        });
    }

    private void DestroyLevelListItems()
    {
        // Destroy removes each row at the end of the frame, and clearing the list keeps it from
        // holding destroyed objects.
        for (int i = 0; i < levelItemGameObjects.Count; i++)
        {
            Destroy(levelItemGameObjects[i]);
        }

        levelItemGameObjects.Clear();
    }
}
