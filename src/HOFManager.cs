/*
 * Builds the three hall-of-fame leaderboards each time the content loader raises its fetch event.
 * Start subscribes ShowHOFStats and OnDestroy removes it, so the handler runs only while this
 * component is alive. On each fetch, the cells from the previous fetch are destroyed. One shared
 * stat list is then sorted three ways by rank, and MenuUIController spawns one cell per stat under
 * the matching scroll table. The three fixed self cells are filled with the player's own stats.
 * Spawned cells are tracked in hofCellGameObjects so the next fetch can remove them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BeldaFen.RhythmGame;

public class HOFManager : MonoBehaviour {
    /// <summary>
    /// The first instance to wake becomes the singleton; later instances leave it unchanged and are
    /// not destroyed.
    /// </summary>
    private static HOFManager instance = null;

    public static HOFManager Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        if (instance == null) { instance = this; }
    }

    public ContentLoader contentLoader;
    public List<HOFStat> hofStats;
    public HOFStat selfhofStats;
    public List<HOFStat> totalScoreStats;
    public List<HOFStat> scorePerHitStats;
    public List<HOFStat> accuracyStats;
    /// <summary>
    /// Holds every spawned leaderboard cell until DestroyHOFCells removes them; Add and Clear rely
    /// on this list already existing.
    /// </summary>
    public List<GameObject> hofCellGameObjects;
    public MenuUIController menuUIController;

    // Use this for initialization
    void Start () {
        // Read in Start rather than Awake, so ContentLoader's own Awake has already had the chance
        // to set its instance.
        contentLoader = ContentLoader.Instance;
        if (contentLoader != null)
        {
            contentLoader.HOFFetchEvent += ShowHOFStats;
        }
        else { Debug.LogWarning("MenuManager Start(): IAPManager reference is null"); }
    }

    private void OnDestroy()
    {
        if (contentLoader != null)
        {
            contentLoader.HOFFetchEvent -= ShowHOFStats;
        }
    }

    // Update is called once per frame
    void Update () {
		
	}

    public void ShowHOFStats(object sender, List<HOFStat> hofStats, HOFStat selfhofStats, long timestamp)
    {
        // Clearing first keeps repeated fetches from stacking duplicate rows in the tables.
        DestroyHOFCells();
        this.hofStats = hofStats;
        this.selfhofStats = selfhofStats;
        // OrderBy is a stable sort, so stats with equal rank keep their fetched order; a stat
        // still holding the constructor's rank of -1 sorts ahead of every real rank.
        totalScoreStats = hofStats.OrderBy(stat => stat.totalScoreRank).ToList();
        scorePerHitStats = hofStats.OrderBy(stat => stat.scorePerHitRank).ToList();
        accuracyStats = hofStats.OrderBy(stat => stat.accuracyRank).ToList();

        for(int x=0; x<totalScoreStats.Count; x++)
        {
            // Categories 0, 1 and 2 select the total score, score per hit and accuracy tables;
            // each cell gets its stat and category before present() is called.
            HOFCell hofCell = menuUIController.createHOFCellInCategory(0);
            hofCellGameObjects.Add(hofCell.gameObject);
            hofCell.hofStat = totalScoreStats[x];
            hofCell.category = 0;
            hofCell.present();
        }

        for (int x = 0; x < scorePerHitStats.Count; x++)
        {
            HOFCell hofCell = menuUIController.createHOFCellInCategory(1);
            hofCellGameObjects.Add(hofCell.gameObject);
            hofCell.hofStat = scorePerHitStats[x];
            hofCell.category = 1;
            hofCell.present();
        }

        for (int x = 0; x < accuracyStats.Count; x++)
        {
            HOFCell hofCell = menuUIController.createHOFCellInCategory(2);
            hofCellGameObjects.Add(hofCell.gameObject);
            hofCell.hofStat = accuracyStats[x];
            hofCell.category = 2;
            hofCell.present();
        }

        // The same self stat fills all three self cells; only the category passed to each cell
        // differs.
        menuUIController.hofSelfTotalScoreCell.GetComponent<HOFCell>().hofStat = selfhofStats;
        menuUIController.hofSelfTotalScoreCell.GetComponent<HOFCell>().category = 0;
        menuUIController.hofSelfTotalScoreCell.GetComponent<HOFCell>().present();

        menuUIController.hofSelfScorePerHitCell.GetComponent<HOFCell>().hofStat = selfhofStats;
        menuUIController.hofSelfScorePerHitCell.GetComponent<HOFCell>().category = 1;
        menuUIController.hofSelfScorePerHitCell.GetComponent<HOFCell>().present();

        menuUIController.hofSelfAccuracyCell.GetComponent<HOFCell>().hofStat = selfhofStats;
        menuUIController.hofSelfAccuracyCell.GetComponent<HOFCell>().category = 2;
        menuUIController.hofSelfAccuracyCell.GetComponent<HOFCell>().present();

        // A zero timestamp is treated as the player having no leaderboard data, so a prompt
        // replaces the update time.
        if(timestamp != 0)
        {
            // The timestamp counts milliseconds from the Unix epoch in UTC and is converted to
            // device local time for display; for example, 90000 moves the epoch forward by one
            // minute thirty seconds.
            System.DateTime dtDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            dtDateTime = dtDateTime.AddMilliseconds(timestamp);
            menuUIController.hofUpdatedTimeText.text = string.Format("Last updated: {0:yyyy/MM/dd H:mm:ss}", dtDateTime.ToLocalTime());
        }
        else
        {
            menuUIController.hofUpdatedTimeText.text = string.Format("Play more games to participate in global leaderboard");
        }
    }

    private void DestroyHOFCells()
    {
        // Unity's Destroy takes effect at the end of the frame, but the list is cleared at once,
        // so cells added later in the same call are tracked on their own.
        for(int x=0; x<hofCellGameObjects.Count; x++)
        {
            Destroy(hofCellGameObjects[x]);
        }
        hofCellGameObjects.Clear();
    }
}
