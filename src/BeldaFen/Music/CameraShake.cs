/*
 * Shakes the camera briefly whenever TrackManager reports a missed note or a wrong press, by
 * jittering its local position around where it stood when the component was enabled. Each Shake
 * call restarts a short timer that Update counts down, and then the camera snaps back.
 */
using UnityEngine;

namespace BeldaFen.Music
{
    public class CameraShake : MonoBehaviour
    {
        // Transform of the camera to shake. Grabs the gameObject's transform
        // if null.
        public Transform camTransform;

        // How long the object should shake for.
        public float shakeDuration = 0f;

        // Amplitude of the shake. A larger value shakes the camera harder.
        public float shakeAmount = 0.2f;
        public float decreaseFactor = 1.0f;

        public Camera cam;

        Vector3 originalPos;

        void Awake()
        {

            if (camTransform == null)
            {
                camTransform = GetComponent(typeof(Transform)) as Transform;
            }

            cam = GetComponent<Camera>();

            // These subscriptions need TrackManager.Instance to exist when this Awake runs.
            TrackManager.Instance.NoteMissedEvent += new TrackManager.NoteMissedEventHandler(Shake);
            TrackManager.Instance.WrongPressedEvent += new TrackManager.WrongPressedEventHandler(Shake);
        }

        private void Start()
        {
            if (Screen.height == 2436)
            {
                cam.orthographicSize = 14f;
            }
        }

        void OnEnable()
        {
            // Update writes this position back every frame, even when idle, so any other move of
            // the camera is overwritten.
            originalPos = camTransform.localPosition;
        }

        // Update is called once per frame
        void Update()
        {
            if (shakeDuration > 0)
            {
                camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

                // With decreaseFactor 1, the 0.15 s set by Shake lasts about nine frames at 60
                // fps; a larger factor ends it sooner.
                shakeDuration -= Time.deltaTime * decreaseFactor;
            }
            else
            {
                shakeDuration = 0f;
                camTransform.localPosition = originalPos;
            }

        }

        public void Shake()
        {
            // Resets the timer rather than adding to it, so repeated misses extend the shake but
            // never stack it.
            shakeDuration = .15f;
        }

    }
}
