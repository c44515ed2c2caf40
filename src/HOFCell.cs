/*
 * Fills one hall-of-fame row from hofStat. The caller sets hofStat and category, then calls
 * present, which picks the rank and stat to show for that category.
 */
using UnityEngine;
using UnityEngine.UI;

public class HOFCell : MonoBehaviour
{
    public HOFStat hofStat;
    public int category;

    public Text rankText;
    public Text playerNameText;
    public Text statText;

    void Awake()
    {
        
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void present()
    {
        playerNameText.text = hofStat.playerDisplayName;
        if (category == 0) // total score
        {
            // A rank of -1 means unranked and is shown as a dash; the same rule holds in the other
            // categories.
            if (hofStat.totalScoreRank == -1)
            {
                rankText.text = "-";
            }
            else
            {
                rankText.text = hofStat.totalScoreRank.ToString();
            }

            // The "n0" format adds group separators with no decimals, e.g. 1234567 becomes
            // "1,234,567" in an English culture.
            statText.text = hofStat.totalScore.ToString("n0");
        } else if (category == 1) // score per hit
        {
            if (hofStat.scorePerHitRank == -1)
            {
                rankText.text = "-";
            }
            else
            {
                rankText.text = hofStat.scorePerHitRank.ToString();
            }

            if (hofStat.scorePerHit == -1)
            {
                statText.text = "-";
            }
            else
            {
                // The "#.0" pattern keeps one decimal and drops a leading zero, so 12.34 shows
                // "12.3" and 0.5 shows ".5".
                statText.text = string.Format("{0:#.0}", hofStat.scorePerHit);
            }
        } else if (category == 2)
        {
            if (hofStat.accuracyRank == -1)
            {
                rankText.text = "-";
            }
            else
            {
                rankText.text = hofStat.accuracyRank.ToString();
            }

            // Zero gets its own text because "#.0" would render it as ".0%".
            if (hofStat.accuracy == 0)
            {
                statText.text = "0.0%";
            }
            else if (hofStat.accuracy == -1)
            {
                statText.text = "-";
            }
            else
            {
                // Accuracy is scaled from a fraction, so 0.8765 times 100 shows "87.7%".
                statText.text = string.Format("{0:#.0}%", hofStat.accuracy * 100);
            }
            
        }
        else
        {
            // An unknown category shows a dash for rank and leaves statText unchanged.
            rankText.text = "-";
        }
    }
}
