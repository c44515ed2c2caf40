using System.Collections.Generic;
using UnityEngine;

// Script for playing background music in play level scene (not gameplay)
public class BGMManager : MonoBehaviour
{
    private AudioSource audioSource;
    private AdManager adManager;

    public List<AudioClip> backgroundMusicClips; // list of background music clips

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    // Start is called before the first frame update
    void Start()
    {
        adManager = AdManager.Instance;
        if (adManager != null && adManager.enableAds && adManager.enableRewardBasedVideo)
        {
            // setup event handlers when user watches ad
            adManager.rewardBasedVideo.OnAdStarted += this.AdStarted;
            adManager.rewardBasedVideo.OnAdClosed += this.AdClosed;
        }

        // pick a random clip from the list and play it
        int index = Random.Range(0, backgroundMusicClips.Count);
        audioSource.clip = backgroundMusicClips[index];
        audioSource.Play();
    }

    void OnDestroy()
    {
        if (adManager != null && adManager.enableAds && adManager.enableRewardBasedVideo)
        {
            // remove event handlers to avoid having dangling handlers after it is destroyed
            adManager.rewardBasedVideo.OnAdStarted -= this.AdStarted;
            adManager.rewardBasedVideo.OnAdClosed -= this.AdClosed;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void AdStarted(object sender, System.EventArgs args)
    {
        audioSource.Stop();
    }

    void AdClosed(object sender, System.EventArgs args)
    {
        audioSource.Play();
    }
}
