/*
 * Drives the in-game HUD from the track manager and its stats object. Start subscribes handlers to
 * count-in, multiplier, special, tile and collector events, and OnDestroy removes the same set.
 * Each frame, Update eases the shown score, accuracy, health and mana toward the live stats,
 * writes the multiplier, moves the progress pin and reveals the special panel once mana is full.
 * Event handlers pop up judgement, streak and multiplier texts and play sounds; the special button
 * forwards to the track manager, and the panel is hidden again when the special starts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BeldaFen.Music;
using BeldaFen.Music.Core;

public class GameUIController : MonoBehaviour {

	TrackManager trackManager;
	public Text scoreText;
	public Text multiplierText;
	public Text accuracyText;
    public Text countInText;
    public RectTransform trackProgressPinpoint;
    public Image hpBar;
    public Image manaBar;
    public float currentManaRatio;
    public Button specialButton;
    public GameObject specialSubpanel;
    public float pinpointStartX;
    public float pinpointEndX;
    public AnimatedText animatedText;
    public AnimatedText multiplierAnimatedText;
    public AnimatedText accuracyCommentAnimatedText;
    public List<TileActivator> activators;
    public TileCollector tileCollector;
    public GameObject floatingTextPrefab;

	private int countIn;
	private float currentScore;
    public float currentHPRatio = 1.0f;
    /// <summary>
    /// Starts at 100, so the first nonzero accuracy animates down from 100% instead of up from 0.
    /// </summary>
    private float currentAccuracy = 100.0f;
    public float offsetForFloatingText = 40f;
    public float clampValueForFloatingText = 120f;

    // Use this for initialization
    void Start () {
        trackManager = TrackManager.Instance;
        // These assignments overwrite any inspector values, fixing the pin's travel between -221
        // and 197 on local X.
        pinpointStartX = -221;
        pinpointEndX = 197;

        trackManager.CountInEvent += HandleCountIn;
        trackManager.CountInFinishedEvent += HandleCountInFinished;
        trackManager.stats.MultiplerChangeEvent += ShowMultiplierFloatingText;
        trackManager.stats.ActivateSpecialEvent += HideSpecialButton;
        for (int i = 0; i < activators.Count; i++)
        {
            activators[i].TileDestroyedEvent += TileDidDestroy;
            activators[i].TileWrongPressedEvent += TileDidMiss;
        }
        // The collector is optional; without it, streak popups come only from tile hits and
        // misses.
        if (tileCollector != null)
        {
            tileCollector.TileDidCollectEvent += ShowStreakFloatingText;
        } else
        {
            Debug.LogWarning("GameUIController.tileCollector not set to reference");
        }

        specialButton.onClick.AddListener(()=> {
            trackManager.ActivateSpecial();
        });
	}

    private void OnDestroy()
    {
        trackManager.CountInEvent -= HandleCountIn;
        trackManager.CountInFinishedEvent -= HandleCountInFinished;
        trackManager.stats.MultiplerChangeEvent -= ShowMultiplierFloatingText;
        trackManager.stats.ActivateSpecialEvent -= HideSpecialButton;
        for (int i = 0; i < activators.Count; i++)
        {
            activators[i].TileDestroyedEvent -= TileDidDestroy;
            activators[i].TileWrongPressedEvent -= TileDidMiss;
        }
        if (tileCollector != null)
        {
            tileCollector.TileDidCollectEvent -= ShowStreakFloatingText;
        }
    }

    // Update is called once per frame
    void Update () {
        if (trackManager != null)
        {
			// Score counts up at 2000 points per second; n0 adds group separators, so 12345 shows
			// as 12,345 in an English culture.
			currentScore = Mathf.MoveTowards (currentScore, trackManager.stats.score, Time.deltaTime * 2000);
			scoreText.text = Mathf.RoundToInt(currentScore).ToString("n0");

			// Zero accuracy is shown directly without easing. This covers the start, before any
			// note, and a run of only misses.
			if (trackManager.stats.GetAccuracy () == 0) {
				accuracyText.text = "0.0%";
			}
			else {
                // The target is rounded to one decimal, so 87.46 becomes 87.5, and the shown value
                // moves 20 points per second toward it.
                currentAccuracy = Mathf.MoveTowards(currentAccuracy, Mathf.Round(trackManager.stats.GetAccuracy() * 10f)/10f, Time.deltaTime * 20f);
                accuracyText.text = currentAccuracy.ToString("F1") + "%";
			}

            if (!trackManager.stats.isActivatedSpecial) {
                multiplierText.text = trackManager.stats.multipler.ToString() + "X";
            }
            else
            {
                multiplierText.text = trackManager.stats.specialMultipler.ToString() + "X";
            }

            // Lerp clamps progress to 0..1; progress 0.5 puts the pin at -221 + 0.5 × 418 = -12.
            Vector3 positionPinpoint = new Vector3(Mathf.Lerp(pinpointStartX, pinpointEndX, trackManager.trackProgress), trackProgressPinpoint.localPosition.y, trackProgressPinpoint.localPosition.z);
            trackProgressPinpoint.localPosition = positionPinpoint;

            // Bars move at most half their length per second, so a full drain takes two seconds to
            // show and a 5-point hit (5% of 100) takes 0.1 s.
            currentHPRatio = Mathf.MoveTowards(currentHPRatio, trackManager.stats.healthPoint / trackManager.stats.maxHealthPoint, Time.deltaTime * 0.5f);
            hpBar.fillAmount = currentHPRatio;

            currentManaRatio = Mathf.MoveTowards(currentManaRatio, trackManager.stats.manaPoint / trackManager.stats.maxManaPoint, Time.deltaTime * 0.5f);
            manaBar.fillAmount = currentManaRatio;

            // Only shows the panel; HideSpecialButton, on ActivateSpecialEvent, is what hides it.
            if (trackManager.stats.IsFullyCharged() && !specialSubpanel.activeInHierarchy)
            {
                specialSubpanel.SetActive(true);
            }
        }
        else
        {
			Debug.LogError("GameUIController: TrackManager is not set reference");
        }
    }

    public void TileDidDestroy(Vector2 touchPosition, float precision)
    {
        // The judgement label uses the same thresholds that grade the hit, so precision 0.7 shows
        // Good !.
        string precisionResult = trackManager.stats.GetPrecisionText(precision);

        SpawnFloatingText(precisionResult, touchPosition);
        ShowStreakFloatingText();
    }

    public void TileDidMiss()
    {
        ShowStreakFloatingText();
        SFXManager.Instance.Play("missed");
    }

    public void ShowStreakFloatingText()
    {
        // A streak of zero is taken as a miss: it shows Missed ! and clears the precision comment.
        if (trackManager.stats.streak == 0)
        {
            animatedText.PopOut("Missed !");
            accuracyCommentAnimatedText.PopOut(string.Empty);
        } else
        {
            animatedText.PopOut(trackManager.stats.streak.ToString());
        }
    }

    public void ShowMultiplierFloatingText(int newMultiplier)
    {
        multiplierAnimatedText.PopOut(string.Format("{0}X", newMultiplier));
        SFXManager.Instance.Play("multiplier");
    }

    public void SpawnFloatingText(string text, Vector2 position)
    {
        accuracyCommentAnimatedText.PopOut(text + " !");
    }

    private void HideSpecialButton()
    {
        if (specialSubpanel.activeInHierarchy)
        {
            specialSubpanel.gameObject.SetActive(false);
        }
    }

	private void HandleCountIn(int countBeat) {
        // avoid flooding the hierarchy with UI changes (because TrackManager will trigger
        // CountInEvent quite often)
        if (countIn != countBeat) {
            // countIn starts at 0, so a first beat value of 0 would not be shown.
            countIn = countBeat;
            countInText.text = countBeat.ToString();
            SFXManager.Instance.Play("count-in-blip");
        }
    }
	
	/// <summary>
	/// Empties the count text when the count-in ends; countIn keeps its last value.
	/// </summary>
	private void HandleCountInFinished() {
		countInText.text = string.Empty;
	}

}
