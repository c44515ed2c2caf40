/*
 * Top-level menu view built on GenericMenuUIController. Start finds the ad, GameSparks, IAP and
 * sound singletons and subscribes to the banner's load event and to IAP refreshes. It then asks
 * GameSparksManager for player data, which UpdateUI requests again after each purchase. Other
 * managers call the create methods to instantiate prefabs under the matching scroll tables.
 * ChangeScreen plays a confirm sound and raises MusicScreenEvent for screen 2. When a banner
 * loads, the bottom menu and every screen are shifted up, but only once.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class MenuUIController : GenericMenuUIController {

	// TopUI

	[Header("Top UI")]
	public Text playerNameText;
	public Text currencyText;
	public Text premiumCurrencyText;
	public Text levelText;
	public Image XPBar;

	public RectTransform topDashboard;
	public RectTransform bottomMenu;

	public PlayerStatsPanel playerStatsPanel;

	[Header("Reference to Singletons")]
	public GameSparksManager gameSparksManager;
	public IAPManager iapManager;
	public AdManager adManager;

	// IAP game objects
	[Header("Reference to IAP gameobjects")] // Keep premium coin game objects to be reused by each catagory
	public GameObject premiumCoinIAPItemPrefab;
    public GameObject premiumCoinIAPScrollTable;

	// Game level game objects
	[Header("Reference to game level gameobjects")]
	public GameObject levelItemPrefab;
	public GameObject levelScrollTable;

	public GameObject premiumLevelItemPrefab;
	public GameObject premiumLevelScrollTable;

	public GameObject eventLevelItemPrefab;
	public GameObject eventLevelScrollTable;

	// Hall of Fame game objects
	[Header("Reference to HOF gameobjects")]
	public GameObject hofCellPrefab;
	public GameObject hofTotalScoreScrollTable;
	public GameObject hofScorePerHitScrollTable;
	public GameObject hofAccuracyScrollTable;
	public GameObject hofSelfTotalScoreCell;
	public GameObject hofSelfScorePerHitCell;
	public GameObject hofSelfAccuracyCell;
	public Text hofUpdatedTimeText;

	// News game objects
	[Header("Reference to news gameobjects")]
	public GameObject newsCellPrefab;
	public GameObject newsScrollTable;

	// Social network
	[Header("Social Network connected")]
	public BeldaFen.Social.SocialNetwork socialNetwork;

	/// <summary>
	/// Makes the banner adjustment run once; without it every OnAdLoaded would shift the layout
	/// again.
	/// </summary>
	private bool isAdjustedForBanner = false;

	public event ChangeScreenEventHandler MusicScreenEvent; // Analytics event for screen change
	public delegate void ChangeScreenEventHandler();

	[Header("SFX Provider")]
	public MenuSFXManager menuSFXManager;

    protected override void Start () {
		Debug.LogFormat("Screen size {0} : {1}", Screen.width, Screen.height);
		adManager = AdManager.Instance;
		// The handler is attached only when ads and the banner are enabled; OnDestroy checks the
		// same condition so it removes the same handler.
		if(adManager != null && adManager.enableAds && adManager.enableBanner)
		{
			adManager.bannerView.OnAdLoaded += AdaptForBannerViewAndroid;
		}
        gameSparksManager = GameSparksManager.Instance;
        iapManager = IAPManager.Instance;
		menuSFXManager = MenuSFXManager.Instance;
        if (iapManager != null)
        {
            iapManager.RefreshEvent += UpdateUI;
        }
        else { Debug.LogWarning("MenuManager Start(): IAPManager reference is null"); }

        if (gameSparksManager != null)
        {
			// Passes this controller to the manager before the player data request starts.
			gameSparksManager.menuUIController = GetComponent<MenuUIController>();
            gameSparksManager.getPlayerData();
        } else { Debug.LogWarning("MenuManager Start(): Running in unit test. GameSparksManager not connected."); }
    }

    private void OnDestroy()
    {
        if(iapManager != null)
        {
            iapManager.RefreshEvent -= UpdateUI;
        }
		if(adManager != null && adManager.enableAds && adManager.enableBanner)
		{
			adManager.bannerView.OnAdLoaded -= AdaptForBannerViewAndroid;
		}
    }

    public void UpdateUI()
    {
        Debug.Log("Update UI");
        // Refreshes the menu by requesting player data again rather than changing any text here.
        gameSparksManager.getPlayerData();
    }

	// Create IAP button
	public IAPListItem createIAPButton(){
        // Instantiating with the table's transform as parent places the row inside the scroll
        // table; the caller fills in its content.
        GameObject newIAPListItem = Instantiate(premiumCoinIAPItemPrefab, premiumCoinIAPScrollTable.transform);
        IAPListItem iapListItem = newIAPListItem.GetComponent<IAPListItem>();
		return iapListItem;
	}

	// Create News cell
	public NewsCell createNewsCell(){
		GameObject newNewsCell = Instantiate(newsCellPrefab, newsScrollTable.transform);
        NewsCell newsCell = newNewsCell.GetComponent<NewsCell>();
		return newsCell;
	}

	public LevelListItem createLevelListItem(){
		GameObject newLevelListItem = Instantiate(levelItemPrefab, levelScrollTable.transform);
		LevelListItem levelListItem = newLevelListItem.GetComponent<LevelListItem>();
		return levelListItem;
	}

	public PremiumLevelListItem createPremiumLevelListItem(){
		GameObject newLevelListItem = Instantiate(premiumLevelItemPrefab, premiumLevelScrollTable.transform);
		PremiumLevelListItem levelListItem = newLevelListItem.GetComponent<PremiumLevelListItem>();
		return levelListItem;
	}

	public EventLevelListItem createEventLevelListItem(){
		GameObject newLevelListItem = Instantiate(eventLevelItemPrefab, eventLevelScrollTable.transform);
		EventLevelListItem levelListItem = newLevelListItem.GetComponent<EventLevelListItem>();
		return levelListItem;
	}

	/// <summary>
	/// Categories 0, 1 and 2 map to the total score, score per hit and accuracy tables; any other
	/// value falls back to the total score table.
	/// </summary>
	public HOFCell createHOFCellInCategory(int category){
		if(category == 0){
			GameObject newHOFCell = Instantiate(hofCellPrefab, hofTotalScoreScrollTable.transform);
			HOFCell hofCell = newHOFCell.GetComponent<HOFCell>();
			return hofCell;
		}else if(category == 1){
			GameObject newHOFCell = Instantiate(hofCellPrefab, hofScorePerHitScrollTable.transform);
			HOFCell hofCell = newHOFCell.GetComponent<HOFCell>();
			return hofCell;
		}else if(category == 2){
			GameObject newHOFCell = Instantiate(hofCellPrefab, hofAccuracyScrollTable.transform);
			HOFCell hofCell = newHOFCell.GetComponent<HOFCell>();
			return hofCell;
		}
		GameObject defaultHOFCell = Instantiate(hofCellPrefab, hofTotalScoreScrollTable.transform);
		HOFCell defaultCell = defaultHOFCell.GetComponent<HOFCell>();
		return defaultCell;
	}

    public override void ChangeScreen(int index)
    {
        // The base behaviour runs before the sound and the tracking event.
        base.ChangeScreen(index);

		menuSFXManager.Play("confirm");

		// Track screen change
		if(index == 2){
            // A warning is logged instead when nothing is subscribed.
            if (MusicScreenEvent != null)
            {
                MusicScreenEvent();
                Debug.Log("Track Screen Event");
            }
            else {
                Debug.LogWarning("MenuUIController.TrackScreenEvent: No methods subscribed to TrackScreenEvent");
            }
		}
    }

	/// <summary>
	/// Picks an offset from screen width, checking height only for widths up to 1242; widths above
	/// 2048 leave the offset at 0, so only the flag gets set. For example, a 1125 by 2436 screen
	/// reaches the 1242 branch, has a height above 2208, and gets 120.
	/// </summary>
	private void AdaptForBannerViewIPhone(object sender, EventArgs args){
		if(!isAdjustedForBanner){
			isAdjustedForBanner = true;
			float offset = 0;
			if (Screen.width <= 640)
			{
				// iPhone SE
				offset = 120.0f;
			}
			else if (Screen.width <= 750)
			{
				// iPhone 8
				offset = 120.0f;
			}
			else if (Screen.width <= 1242)
			{
				if (Screen.height <= 2208)
				{
					// iPhone 8+ (scaled to fit)
					offset = 120.0f;
				}
				else
				{
					// iPhone X and iPhone XS
					offset = 120.0f;
				}
			}
			else if (Screen.width <= 1536)
			{
				// iPad White/Black
				offset = 110.0f;
			}
			else if (Screen.width <= 1668)
			{
				// iPad Pro 10.5
				offset = 110.0f;
			}
			else if (Screen.width <= 2048)
			{
				// iPad Pro 12.9
				offset = 110.0f;
			}

			// Raising localPosition.y lifts the bottom menu, and raising each screen's offsetMin.y
			// lifts its bottom edge by the same amount; for example, an offsetMin of (0, 0)
			// becomes (0, 120).
			Vector3 buttonPosition = new Vector3(bottomMenu.localPosition.x, bottomMenu.localPosition.y + offset, bottomMenu.localPosition.z);
			bottomMenu.localPosition = buttonPosition;

			for(int i=0; i<screens.Count; i++){
				RectTransform rectTransform = screens[i].GetComponent<RectTransform>();
				rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, rectTransform.offsetMin.y + offset);
			}
		}
    }

    /// <summary>
    /// Uses one fixed offset whatever the screen size, with the same once-only guard as the
    /// width-based variant.
    /// </summary>
    private void AdaptForBannerViewAndroid(object sender, EventArgs args){
        if (!isAdjustedForBanner)
        {
            Debug.Log("Adapt for android banner view");
            isAdjustedForBanner = true;
            float offset = 110.0f; // images are normalized for iphone X 110
            Vector3 buttonPosition = new Vector3(bottomMenu.localPosition.x, bottomMenu.localPosition.y + offset, bottomMenu.localPosition.z);
            bottomMenu.localPosition = buttonPosition;

            for (int i = 0; i < screens.Count; i++)
            {
                RectTransform rectTransform = screens[i].GetComponent<RectTransform>();
                rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, rectTransform.offsetMin.y + offset);
            }
        }
    }

    /// <summary>
    /// Lowers the top dashboard by 90 and raises the bottom menu by 110, then shrinks each screen
    /// from both ends: offsets of (0, 0) and (0, 0) become (0, 110) and (0, -90). No flag guards
    /// it, so each call shifts the layout again.
    /// </summary>
    private void iPhoneXWorkaround(){
        /*
         * Override the UI by an offsetting workaround for iphoneX
         */
        Vector3 dashboardPosition = new Vector3(topDashboard.localPosition.x, topDashboard.localPosition.y - 90.0f, topDashboard.localPosition.z);
        topDashboard.localPosition = dashboardPosition;

        Vector3 buttonPosition = new Vector3(bottomMenu.localPosition.x, bottomMenu.localPosition.y + 110.0f, bottomMenu.localPosition.z);
        bottomMenu.localPosition = buttonPosition;

        for(int i=0; i<screens.Count; i++){
            RectTransform rectTransform = screens[i].GetComponent<RectTransform>();
			rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, rectTransform.offsetMin.y + 110.0f);
			rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, rectTransform.offsetMax.y - 90.0f);
        }
    }
}
