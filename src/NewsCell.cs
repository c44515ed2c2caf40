/*
 * View for one news item. NewsManager sets news right after instantiation. Start then fills the
 * texts, loads the icon from the Resources "icons" folder, and makes the cell clickable only when
 * there are details to show in a popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

/// <summary>
/// News cell view class
/// Each cell contribute a news object
/// </summary>
public class NewsCell : MonoBehaviour {

    /// <summary>
    /// The news model object
    /// </summary>
    public News news;
    public Text titleText;
    public Text subtitleText;
    public Image iconImage;
    private Sprite iconSprite;
    public Button cellButton;

	// Use this for initialization
	void Start () {
		
        titleText.text = news.title;
        subtitleText.text = news.subtitle;

        // A missing icon yields null, and the prefab's own sprite stays in place.
        iconSprite = Resources.Load<Sprite>(Path.Combine("icons", news.icon));
        if(iconSprite != null){
            iconImage.overrideSprite = iconSprite;
        }

        // An empty details string leaves the button as the prefab set it; details is read without
        // a null check.
        if(news.details.Length > 0){
            cellButton.interactable = true;
            cellButton.onClick.AddListener(() => {
                NewsPopupPanel panel = PopupSpawner.Instance.SpawnNewsPopup(news.title);
                panel.detailText.text = news.details;
            });
        }
    }

    void OnDestroy()
    {
        Debug.Log("NewsCell: unloading sprites " + news.icon);
        // Releases the icon sprite loaded in Start when the cell is destroyed.
        Resources.UnloadAsset(iconSprite);
    }

    // Update is called once per frame
    void Update () {
		
	}
}
