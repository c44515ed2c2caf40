/*
 * Singleton that plays menu sounds through one required AudioSource; each play replaces the
 * source's clip, so a new sound cuts off one still playing.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MenuSFXManager : MonoBehaviour {
    private static MenuSFXManager instance = null;

	public static MenuSFXManager Instance
	{
		get { return instance; }
	}

	private AudioSource menuSFXSource;
    public AudioClip confirm;
    public AudioClip openPopup;
    public AudioClip closePopup;

	// Use this for initialization
	void Awake () {
		if (instance == null) { instance = this; }

        menuSFXSource = GetComponent<AudioSource>();
	}

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}

    public void PlaySingle(AudioClip clip){
        menuSFXSource.clip = clip;
        menuSFXSource.Play();
    }

    /// <summary>
    /// Maps "confirm", "open-popup" and "close-popup" to their clips; any other id leaves the
    /// current clip in place and plays it again.
    /// </summary>
    public void Play(string sfxID){
        if(sfxID.Equals("confirm")){
            menuSFXSource.clip = confirm;
        }
        else if(sfxID.Equals("open-popup")){
            menuSFXSource.clip = openPopup;
        }
        else if(sfxID.Equals("close-popup")){
            menuSFXSource.clip = closePopup;
        }
        menuSFXSource.Play();
    }
}
