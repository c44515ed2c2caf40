/*
 * A pooled note tile that moves down a lane. Until it reaches the remove line, its y position is
 * set every frame from how many beats remain before its noteEvent. After that it falls under
 * physics at fallSpeed. It gets a random colour each time it is enabled, and its outline fades in
 * as it descends. Kill and the coroutines reset its flags and deactivate it so the pool can hand
 * it out again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BeldaFen.Music {
    public class Tile : MonoBehaviour {
        public int lanePosition;
        public float noteEvent;
        public int pitch;

        public float fallSpeed;

        public Transform spawnPosition;
        public Transform removePosition;
        public float beatsShownInAdvance;
        private bool isPassedActivator;
        public bool isCountInTile;
        public bool isPlayed;
        Rigidbody2D rb;
        Animator animator;

        SpriteRenderer sr;
        public SpriteRenderer outlinesr;
        string[] colorStrings;


        void Awake() {
            rb = GetComponent<Rigidbody2D>();
            animator = GetComponent<Animator>();
            sr = GetComponent<SpriteRenderer>();

            // The palette OnEnable picks from on every activation.
            colorStrings = new string[] { "#FD7577", "#6FAEFF", "#BDFF60", "#FCFD4E", "#C1DFFF", "#AC88FC" };

        }
        /// <summary>
        /// Start runs once per object, not on every reuse from the pool. It copies the shared lane
        /// endpoints and the look-ahead from TrackManager, which must already exist.
        /// </summary>
        void Start() {
            spawnPosition = TrackManager.Instance.spawnPosition;
            removePosition = TrackManager.Instance.removePosition;
            beatsShownInAdvance = TrackManager.Instance.beatsShownInAdvance;
        }

        /// <summary>
        /// Runs each time the pooler's object is activated, so every reuse gets a newly chosen
        /// colour.
        /// </summary>
        void OnEnable() {
            Color color;
            color = new Color();
            // With integer arguments, Random.Range excludes the maximum, so any palette index 0–5
            // can be picked.
            ColorUtility.TryParseHtmlString(colorStrings[Random.Range(0, colorStrings.Length)], out color);

            sr.color = color;
            outlinesr.color = color;
        }

        void Update() {

            // Maps y = -6 to 0 and y = -10 to 1, clamped. For example, a tile at y = -8 gets 0.5,
            // and anything above -6 stays fully transparent.
            float opacity = Mathf.Clamp((transform.position.y + 6f) / -4f, 0f, 1f);

            float outlineOpacity = Mathf.Lerp(0f, 1f, opacity);
            outlinesr.color = new Color(outlinesr.color.r, outlinesr.color.g, outlinesr.color.b, outlineOpacity);

            // Once at or below the remove line, the tile switches to free fall and hides its
            // outline until Kill or DisableObject clears the flag.
            if (transform.position.y <= removePosition.position.y) {
                isPassedActivator = true;
                outlinesr.color = new Color(outlinesr.color.r, outlinesr.color.g, outlinesr.color.b, 0f);
            }
            if (!isPassedActivator) {

                if (isCountInTile) {
                    // Count-in tiles measure time on the count-in clock, so the beats remaining
                    // are noteEvent + countIn*4 - countInCurrentBeat. For example, with an advance
                    // of 10, noteEvent 2, countIn 3 and current beat 6, 8 beats remain, t =
                    // (10-8)/10 = 0.2, and the tile is 20% of the way down. Lerp clamps t, so a
                    // tile that is early holds at the spawn y.
                    Vector2 targetPos = new Vector3(transform.position.x,
                            Mathf.Lerp(spawnPosition.position.y, removePosition.position.y, (beatsShownInAdvance - (noteEvent + TrackManager.Instance.countIn * 4 - TrackManager.Instance.countInCurrentBeat)) / beatsShownInAdvance));
                    transform.position = targetPos;
                } else {
                    // Same interpolation, but measured against the track clock. At t = 1 the tile
                    // reaches removePosition on the frame its noteEvent beat arrives.
                    Vector2 targetPos = new Vector3(transform.position.x,
                            Mathf.Lerp(spawnPosition.position.y, removePosition.position.y, (beatsShownInAdvance - (noteEvent - TrackManager.Instance.trackPositionInBeats)) / beatsShownInAdvance));
                    transform.position = targetPos;
                }
            } else {
                // Velocity is set again every frame because the tile has left its beat-driven
                // placement.
                Vector2 velocity = new Vector2(0, -fallSpeed);
                rb.velocity = velocity;
            }
        }

        /// <summary>
        /// Overlapping tiles stop colliding with each other, so neighbouring notes do not push each
        /// other.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other){

            if(other.gameObject.tag == "Tile"){
                Physics2D.IgnoreCollision(gameObject.GetComponent<Collider2D>(), other.GetComponent<Collider2D>()); 

            }
       }

        public void Kill() {
            isPassedActivator = false;
            isCountInTile = false;
            isPlayed = false;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Gives the "Die" animation 0.3 seconds before the tile is reset and deactivated. Because
        /// the caller starts this coroutine, it runs on the caller's MonoBehaviour.
        /// </summary>
        public IEnumerator KillWithDeathAnimation() {
            animator.SetTrigger("Die");
            yield return new WaitForSeconds(0.3f);
            Kill();
        }

        /// <summary>
        /// Performs the same reset as Kill, but after a given delay.
        /// </summary>
        public IEnumerator DisableObject(float delay) {
            yield return new WaitForSeconds(delay);
            isPassedActivator = false;
            isCountInTile = false;
            isPlayed = false;
            gameObject.SetActive(false);
        }
    }
}
