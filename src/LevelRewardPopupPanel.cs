/*
 * Shows a finished level's results: fields filled before Start go into the labels at Start, the
 * experience bar shows progress within the level reached, and a level-up plays its sound.
 */
using UnityEngine.UI;

public class LevelRewardPopupPanel : NotificationPopupPanel
{
    public Text musicTitleText;
    public Text musicComposerText;
    public QuickScoreBoard scoreBoard;

    public Text scoreText;
    public Text excellentText;
    public Text goodText;
    public Text fairText;
    public Text missedText;
    public Text accuracyText;
    public Text coinsText;
    public Text expText;
    public Text levelText;
    public Image expBar;

    /// <summary>
    /// Set by GameManager right after spawning, so Start shows them.
    /// </summary>
    public int totalScore;
    public int excellentHits;
    public int goodHits;
    public int fairHits;
    public int missedHits;
    public float accuracy;
    public int rewardedCoins;
    public int rewardedExp;
    public int beforeLevel;
    public int beforeTotalExp;
    public int beforeNextLevelExpMark;
    public int beforePreviousLevelExpMark;
    public int levelUp;
    public int afterLevel;
    public int afterTotalExp;
    public int afterNextLevelExpMark;
    public int afterPreviousLevelExpMark;

    public override void Start()
    {
        base.Start();

        // "n0" groups thousands by the current culture, e.g. 12345 as "12,345" with English
        // settings.
        scoreText.text = totalScore.ToString("n0");
        excellentText.text = excellentHits.ToString();
        goodText.text = goodHits.ToString();
        fairText.text = fairHits.ToString();
        missedText.text = missedHits.ToString();
        accuracyText.text = accuracy.ToString("F1") + "%";
        coinsText.text = rewardedCoins.ToString();
        expText.text = rewardedExp.ToString();
        levelText.text = afterLevel.ToString();
        // Worked: marks 100 and 300 with 250 total exp give 150 / 200 = 0.75.
        expBar.fillAmount = (float)(afterTotalExp - afterPreviousLevelExpMark) / (float)(afterNextLevelExpMark - afterPreviousLevelExpMark);

        // Only a levelUp of exactly 1 plays the sound.
        if (levelUp == 1)
        {
            SFXManager.Instance.Play("levelup");
        }
    }
}
