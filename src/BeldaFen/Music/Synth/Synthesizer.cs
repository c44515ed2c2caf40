/*
 * Loads eight sample clips from Resources when the scene starts and collects every SynthTrack on
 * this object and its children. Play turns a note number into one of those clips plus a reference
 * pitch. The chosen child track then resamples that clip to sound at the requested note. The clips
 * are released again when the object is destroyed.
 */
using UnityEngine;

namespace BeldaFen.Music.Synth {
    public class Synthesizer : MonoBehaviour {
        SynthTrack[] synthTracks;
        AudioClip A0;
        AudioClip A1;
        AudioClip A2;
        AudioClip A3;
        AudioClip A4;
        AudioClip A5;
        AudioClip A6;
        AudioClip A7;

        // Use this for initialization
        void Start() {
            // The order of this array decides which child each track index in Play reaches.
            synthTracks = GetComponentsInChildren<SynthTrack>();
            A0 = Resources.Load<AudioClip>("audio/A0");
            A1 = Resources.Load<AudioClip>("audio/A1");
            A2 = Resources.Load<AudioClip>("audio/A2");
            A3 = Resources.Load<AudioClip>("audio/A3");
            A4 = Resources.Load<AudioClip>("audio/A4");
            A5 = Resources.Load<AudioClip>("audio/A5");
            A6 = Resources.Load<AudioClip>("audio/A6");
            A7 = Resources.Load<AudioClip>("audio/A7");

        }

        /// <summary>
        /// Relies on Start having filled the clip fields before the object is destroyed.
        /// </summary>
        void OnDestroy() {
            Debug.Log("Synthesizer: unloading all audio samples");
            Resources.UnloadAsset(A0);
            Resources.UnloadAsset(A1);
            Resources.UnloadAsset(A2);
            Resources.UnloadAsset(A3);
            Resources.UnloadAsset(A4);
            Resources.UnloadAsset(A5);
            Resources.UnloadAsset(A6);
            Resources.UnloadAsset(A7);

        }

        // Update is called once per frame
        void Update() {

        }

        /// <summary>
        /// The track must be a valid index into synthTracks. Notes are handled in twelve-wide bands
        /// from 12 to 107, and anything outside that range plays nothing.
        /// </summary>
        public void Play(int track, int pitch) {
            if (pitch >= 12 && pitch < 24) {
                // Each band's reference pitch is its lower bound plus 9. For example, pitch 60
                // falls in the 60–71 band, which uses A4 with reference 69, so the playback rate
                // is 2^((60-69)/12), about 0.59.
                synthTracks[track].PlayNote(pitch, A0, 21);
            } else if (pitch >= 24 && pitch < 36) {
                synthTracks[track].PlayNote(pitch, A1, 33);
            } else if (pitch >= 36 && pitch < 48) {
                synthTracks[track].PlayNote(pitch, A2, 45);
            } else if (pitch >= 48 && pitch < 60) {
                synthTracks[track].PlayNote(pitch, A3, 57);
            } else if (pitch >= 60 && pitch < 72) {
                synthTracks[track].PlayNote(pitch, A4, 69);
            } else if (pitch >= 72 && pitch < 84) {
                synthTracks[track].PlayNote(pitch, A5, 81);
            } else if (pitch >= 84 && pitch < 96) {
                synthTracks[track].PlayNote(pitch, A6, 93);
            } else if (pitch >= 96 && pitch < 108) {
                synthTracks[track].PlayNote(pitch, A7, 105);
            }
        }

    }
}
