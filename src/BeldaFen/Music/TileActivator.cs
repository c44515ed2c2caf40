/*
 * One lane's hit zone. Tiles tagged "Tile" that enter its trigger are queued in arrival order, and
 * exits remove queue entries. DestroyNote, which TouchManager calls with a screen position, takes
 * the oldest queued tile. It plays that tile's pitch on the synth track numbered by position,
 * scores by vertical distance to referenceTapline, and raises TileDestroyedEvent. If the queue is
 * empty, the press counts as wrong: it deals damage, resets the streak and raises the wrong-press
 * events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace BeldaFen.Music {
    public class TileActivator : MonoBehaviour {
        // Lane activator detection
        public KeyCode key;
        public bool isActive;
        public Queue<GameObject> noteQueue;

        /// <summary>
        /// Also used as the synthesizer track index for notes played in this lane.
        /// </summary>
        public int position;

        public GameObject laneEffect;

        /// <summary>
        /// The precision passed in is the vertical distance between the tile and the reference tap
        /// line.
        /// </summary>
        public delegate void TileDestroyedEventHandler(Vector2 touchPosition, float precision);
        public delegate void TileWrongPressedEventHanlder();


        public event TileDestroyedEventHandler TileDestroyedEvent;
        public event TileWrongPressedEventHanlder TileWrongPressedEvent;

        public Transform referenceTapline;


        private TrackManager trackManager;


        


        private void Awake() {
            // Requires a child object named "Lane Effect".
            laneEffect = transform.Find("Lane Effect").gameObject;
            
        }
        void Start() {
            noteQueue = new Queue<GameObject>();
            trackManager = TrackManager.Instance;
        }

        void Update() {

        }

        /// <summary>
        /// Every collider sets isActive, but only objects tagged "Tile" are queued.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D col) {
            isActive = true;
            if (col.gameObject.tag == "Tile") {
                noteQueue.Enqueue(col.gameObject);
            }
        }

        /// <summary>
        /// This removes the oldest entry rather than the leaving object itself. The queue therefore
        /// stays accurate as long as tiles in one lane leave in the same order they entered.
        /// </summary>
        private void OnTriggerExit2D(Collider2D col) {
            if (noteQueue.Contains(col.gameObject)) {

                if (noteQueue.Count > 0) {
                    noteQueue.Dequeue();
                    isActive = false;
                }
            }
        }

        public void DestroyNote(Vector2 touchPosition) {
            // Presses do nothing once TrackManager reports the track finished or health depleted.
            if(!trackManager.IsTrackFinished()){
                if (noteQueue.Count > 0) {
                    GameObject note = noteQueue.Dequeue();
                    if (note != null) {
                        int pitch = note.GetComponent<Tile>().pitch;
                        TrackManager.Instance.synthesizer.Play(position, pitch);
                        TrackManager.Instance.tiles.Remove(note);
                        // Marking the tile as played makes TileCollector ignore it while the death
                        // animation runs.
                        note.GetComponent<Tile>().isPlayed = true;
                        StartCoroutine(note.GetComponent<Tile>().KillWithDeathAnimation());
                        
                        // For example, with the tap line at y = -8 and the tile at y = -7.6,
                        // precision is 0.4. Smaller values mean the tile was closer to the line.
                        float precision = Mathf.Abs(referenceTapline.position.y - note.transform.position.y);

                        TrackManager.Instance.stats.AddScore(precision);

                        

                        if (TrackManager.Instance.tileExplosionPrefab != null) {

                            GameObject tileExplosion = Instantiate(TrackManager.Instance.tileExplosionPrefab);
                            tileExplosion.transform.position = note.transform.position;
                        } else {
                            Debug.LogWarning("TileActivator: Tile Explosion Prefab not set reference");
                        }

                        Color color = new Color(1f,1f,1f,1f);
                        // Flashes the lane white for a hit. A wrong press flashes it red.
                        StartCoroutine(Pressed(color));

                        TileDestroyedEvent(touchPosition, precision);
                        TrackManager.Instance.stats.ChargeMana();


                    }
                } else {
                    TrackManager.Instance.SendWrongPressedEvent();
                    TrackManager.Instance.stats.Damage();
                    TrackManager.Instance.stats.ResetStreak();
                    Color color = new Color(1f, 0f, 0f, 1f);
                    StartCoroutine(Pressed(color)); 


                    TileWrongPressedEvent();


                }
            }

            

        }

        /// <summary>
        /// Recolours and shows the lane effect for 0.1 seconds, then hides it.
        /// </summary>
        IEnumerator Pressed(Color color) {
            laneEffect.GetComponent<SpriteRenderer>().color = color;
            laneEffect.SetActive(true);
            yield return new WaitForSeconds(0.1f);
            laneEffect.SetActive(false);
        }

    }
}
