/*
 * Shows how many ad-reward diamonds the server says are available and lets the player start a
 * rewarded video. The badge starts hidden and is shown only if the server reports a positive
 * count. When ads and rewarded video are enabled, both buttons request a video, and closing an ad
 * triggers another server check so the badge updates. Otherwise both buttons are disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardedAdController : MonoBehaviour
{
    public Button watchButton;
    public Button panelButton;
    public Image badge;
    public Text diamondsAvailable;

    private AdManager adManager;

    void Awake()
    {
        // Hidden until the first server reply confirms diamonds are available.
        badge.gameObject.SetActive(false);
        diamondsAvailable.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        // Runs before adManager is read, because the check goes through the GameSparks manager,
        // not the ad manager.
        CheckAdDiamonds();
        adManager = AdManager.Instance;

        if (adManager != null && adManager.enableAds && adManager.enableRewardBasedVideo)
        {
            // Refreshes the diamond count each time a video is closed, since watching one changes
            // the server's count.
            adManager.rewardBasedVideo.OnAdClosed += Closed;
            watchButton.onClick.AddListener(() =>
            {
                adManager.RequestRewardBasedVideo();
            });
            panelButton.onClick.AddListener(() =>
            {
                adManager.RequestRewardBasedVideo();
            });
        }
        else
        {
            watchButton.interactable = false;
            panelButton.interactable = false;
        }
    }

    void OnDestroy()
    {
        // Uses the same condition as Start, so the handler is removed only where it was added.
        if (adManager != null && adManager.enableAds && adManager.enableRewardBasedVideo)
        {
            adManager.rewardBasedVideo.OnAdClosed -= Closed;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void CheckAdDiamonds()
    {
        // The reply arrives in a callback; on an error the badge keeps its previous state.
        // Example: a reply of 3 shows the badge with "3", and 0 hides both.
        GameSparksManager.Instance.CheckAdDiamonds((response) =>
        {
            if (!response.HasErrors)
            {
                int adDiamonds = response.ScriptData.GetInt("adDiamonds").Value;

                if (adDiamonds > 0)
                {
                    badge.gameObject.SetActive(true);
                    diamondsAvailable.gameObject.SetActive(true);

                    diamondsAvailable.text = adDiamonds.ToString();
                }
                else
                {
                    badge.gameObject.SetActive(false);
                    diamondsAvailable.gameObject.SetActive(false);
                }
                Debug.LogFormat("available ad diamonds: {0}", adDiamonds);
            }
        });
    }

    private void Closed(object sender, System.EventArgs args)
    {
        CheckAdDiamonds();
    }
}
