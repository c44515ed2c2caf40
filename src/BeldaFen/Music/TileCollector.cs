/*
 * A trigger that catches tiles which passed every activator without being played. Each such tile
 * counts as a miss: it is removed from TrackManager's list, the streak resets, damage is dealt,
 * and the tile returns to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeldaFen.Music {
    public class TileCollector : MonoBehaviour {

        public delegate void TileDidCollectEventHandler();
        public event TileDidCollectEventHandler TileDidCollectEvent;

        // Use this for initialization
        void Start() {

        }

        // Update is called once per frame
        void Update() {

        }

        private void OnTriggerEnter2D(Collider2D other) {
            if (other.gameObject.tag == "Tile") {
                // Tiles already hit in TileActivator still fall through here during their death
                // animation, so they are skipped.
                if(!other.gameObject.GetComponent<Tile>().isPlayed){
                    TrackManager.Instance.tiles.Remove(other.gameObject);
                    TrackManager.Instance.stats.ResetStreak();
                    TrackManager.Instance.stats.Damage();
                    if (TileDidCollectEvent != null) {
                        TileDidCollectEvent();
                    }
                    other.gameObject.GetComponent<Tile>().Kill();
                    TrackManager.Instance.SendNoteMissedEvent();
                }
            }
        }
    }
}
