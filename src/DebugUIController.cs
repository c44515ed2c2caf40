/*
 * Shows playback time, bar, offset, hit counts and special status from TrackManager as on-screen
 * text, and shows the score of the last hit through the stats' score event. Awake forces debug
 * mode off, so Start hides every text and Update returns at once unless the flag is turned on
 * later.
 */
using UnityEngine;
using UnityEngine.UI;
using BeldaFen.Music;
using BeldaFen.Music.Core;

public class DebugUIController : MonoBehaviour
{

    public bool isDebugMode;

    public Text secondText;
    public Text barText;
    public Text offsetText;
    public Text lastHitScoreText;
    public Text precisionStatsText;
    public Text specialText;

    private TrackManager trackManager;


    // Use this for initialization
    void Awake()
    {
        // Overrides any value set in the Inspector.
        isDebugMode = false;
    }

    void Start ()
    {
        trackManager = TrackManager.Instance;
        // The handler is subscribed on the stats object, so OnDestroy must reach the same
        // trackManager.stats to unsubscribe.
        trackManager.stats.AddScoreEvent += new GameLevelStats.AddScoreEventHandler(UpdateLastHitScore);


        if (!isDebugMode)
        {
            secondText.gameObject.SetActive(false);
            barText.gameObject.SetActive(false);
            offsetText.gameObject.SetActive(false);
            lastHitScoreText.gameObject.SetActive(false);
            precisionStatsText.gameObject.SetActive(false);
            specialText.gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        trackManager.stats.AddScoreEvent -= new GameLevelStats.AddScoreEventHandler(UpdateLastHitScore);
    }

    // Update is called once per frame
    void Update ()
    {
        if (!isDebugMode)
        {
            return;
        }

        if (trackManager != null)
        {
            // Rounds to two decimals; for example, 12.3456 shows as 12.35.
            secondText.text = string.Format("Playback time: {0}s", System.Math.Round(trackManager.playBackTime, 2));
            // Adds 1 so the first bar, index 0, reads as bar 1.
            barText.text = string.Format("Current bar: {0}", trackManager.currentBar + 1);
            offsetText.text = string.Format("Current offset: {0}", System.Math.Round(trackManager.currentOffset, 2));
            precisionStatsText.text = string.Format("Excellent: {0} Good: {1} Fair: {2} Missed: {3} Total: {4}", trackManager.stats.excellent, trackManager.stats.good, trackManager.stats.fair, trackManager.stats.missed, trackManager.totalNotes);
            specialText.text = string.Format("Special status: {0}", trackManager.stats.isActivatedSpecial);
        }
        else
        {
            Debug.LogError("DebugUIController: TrackManager reference not set");
        }

    }

    private void UpdateLastHitScore(int addedScore)
    {
        // Runs on every scored hit even outside debug mode, writing into the hidden text.
        lastHitScoreText.text = string.Format("Last hit: {0}", addedScore);
    }
}
