/*
 * A singleton that plays one clip at a time on a single AudioSource. PlaySingle plays any given
 * clip, and Play maps a fixed set of string ids to the assigned clips. Assigning a new clip
 * replaces and restarts the source, so a later sound cuts off an earlier one.
 */
using GameSparks.Core;
using UnityEngine;

public class SFXManager : MonoBehaviour {

    private AudioSource sfxSource;
    public AudioClip countInBlip;
    public AudioClip death;
    public AudioClip victory;
    public AudioClip powerUp;
    public AudioClip levelUp;
    public AudioClip multiplier;
    public AudioClip missed;

    private static SFXManager instance = null;
    public static SFXManager Instance {
        get {
            return instance;
        }
    }
    
    // Use this for initialization
    void Awake() {
        // The first SFXManager to run Awake stays the instance, but later ones still get their own
        // audio source.
        if(instance == null) {
            instance = this;
        }
        sfxSource = GetComponent<AudioSource>();
    }

    void Start() {

    }

    void Update() {

    }

    public void PlaySingle(AudioClip clip) {
        sfxSource.clip = clip;
        sfxSource.Play();
    }

    public void Play(string sfxID) {

        if (sfxID.Equals("count-in-blip")) {
            sfxSource.clip = countInBlip;

        } else if (sfxID.Equals("death")) {
            sfxSource.clip = death;
            
        } else if (sfxID.Equals("victory")) {
            sfxSource.clip = victory;

        } else if (sfxID.Equals("powerup")) {
            sfxSource.clip = powerUp;

        } else if (sfxID.Equals("levelup")) {
            sfxSource.clip = levelUp;

        } else if (sfxID.Equals("multiplier")) {
            sfxSource.clip = multiplier;
        } else if (sfxID.Equals("missed")) {
            sfxSource.clip = missed;
        }
        // Runs even when no id matched, so an unknown id replays whichever clip was assigned last.
        sfxSource.Play();
    }

}
