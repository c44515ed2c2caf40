using UnityEngine;


namespace BeldaFen.Music.Synth {
    // Attach this script to an AudioSource
    // Should play the samples with the set pitch 

    public class SynthTrack : MonoBehaviour {

        AudioSource audioSource;

        void Awake() {
            audioSource = GetComponent<AudioSource>();
        }

        // Use this for initialization
        void Start() {

        }

        // Update is called once per frame
        void Update() {

        }

        public void PlayNote(int pitch, AudioClip clip, int referencePitch) {
            audioSource.pitch = Mathf.Pow(2f, (pitch - referencePitch) / 12.0f);
            audioSource.clip = clip;
            audioSource.Play();
        }

    }
}
