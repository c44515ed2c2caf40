/*
 * Base row of the level list. LevelManager sets level right after creating the row, ahead of
 * Start, which copies the level's name, composer, required level and default part into the texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelListItem : MonoBehaviour
{
    public Text titleText;
    public Text composerText;
    public Text remarksText;
    public Text requiredLevelText;

    public Image lockIcon;

    public BeldaFen.RhythmGame.GameLevel level;
    public Sprite unlockSprite;
    public Button button;
    public Button cellButton;

    public bool isUnlocked = false;

    protected virtual void Awake()
    {
        
    }

    // Start is called before the first frame update
    protected virtual void Start()
    {
        titleText.text = level.name;
        composerText.text = level.composer;
        requiredLevelText.text = level.requiredLevel.ToString();

        remarksText.text = GetPartName(level.default_part);
    }

    public string GetDifficultyDisplayText(int difficultyCode)
    {
        // Codes 0 to 3 name a difficulty; -1 and every other value give "No Difficulty".
        switch (difficultyCode)
        {
            case 0: return "Beginner";
            case 1: return "Intermediate";
            case 2: return "Professional";
            case 3: return "Nightware";
            case -1: return "No Difficulty";
            default: return "No Difficulty";
        }
    }

    public string GetPartName(string partID)
    {
        // Only the two hand identifiers get a name, and any other part id shows "-".
        if (partID.Equals("right-hand"))
        {
            return "Right Hand";
        } else if (partID.Equals("left-hand"))
        {
            return "Left Hand";
        }
        else
        {
            return "-";
        }
    }
}
