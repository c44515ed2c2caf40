/*
 * Fills the news list each time ContentLoader raises NewsFetchEvent. MenuUIController spawns one
 * NewsCell per News item, and the spawned objects are kept in newsCellGameObjectList. The
 * subscription is made in Start and removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using BeldaFen.RhythmGame;

public class NewsManager : MonoBehaviour {
	private static NewsManager instance = null;

	public static NewsManager Instance
	{
		get { return instance; }
	}

	public ContentLoader contentLoader;
	private void Awake()
	{
		if (instance == null) { instance = this; }
	}

	public List<News> newsList;
	public List<GameObject> newsCellGameObjectList;
	public MenuUIController menuUIController;


    // Use this for initialization
    void Start () {
        contentLoader = ContentLoader.Instance;
        if (contentLoader != null) 
        {
            contentLoader.NewsFetchEvent += ShowNews;
        } 
        else { Debug.LogWarning("MenuManager Start(): IAPManager reference is null"); }
    }

	private void OnDestroy()
	{
        if(contentLoader != null){
            contentLoader.NewsFetchEvent -= ShowNews;
        }
	}

	// Update is called once per frame
	void Update () {
		
	}

	private void ShowNews(object sender, List<News> newsList)
	{
		this.newsList = newsList;
		// Earlier cells are removed first, so each fetch shows one set of cells.
		DestroyAllNewsCells();
		for (int i = 0; i < newsList.Count; i++)
		{
			NewsCell newsCell = menuUIController.createNewsCell();
			// The cell's Start runs after instantiation and before its first frame, so news is
			// already set by the time Start reads it.
			newsCell.news = newsList[i];
			newsCellGameObjectList.Add(newsCell.gameObject);
		}
	}

    private void DestroyAllNewsCells(){
		// Unity defers Destroy to the end of the frame, but the tracking list is emptied at once.
		for (int i = 0; i < newsCellGameObjectList.Count; i++)
		{
			Destroy(newsCellGameObjectList[i]);
		}
        newsCellGameObjectList.Clear();
    }
}
