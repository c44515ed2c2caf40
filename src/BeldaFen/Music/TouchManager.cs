/*
 * Each frame, every touch that just began is tested against 2D colliders at its world position.
 * Any TileActivator hit receives that touch.
 */
using UnityEngine;

namespace BeldaFen.Music {
    public class TouchManager : MonoBehaviour {
        public TouchManager() {
        }

        // Use this for initialization
        void Start() {

        }

        // Update is called once per frame
        void Update() {
            for (int i = 0; i < Input.touchCount; i++) {
                if (Input.GetTouch(i).phase == TouchPhase.Began) {

                    // A ray with zero direction acts as a point query, returning a collider that
                    // contains the touch's world position.
                    RaycastHit2D raycastHit2D = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position), Vector2.zero);

                    if(raycastHit2D){
                        if(raycastHit2D.transform.gameObject.GetComponent<TileActivator>() != null){
                            // Passes the original screen-pixel position, not the world point.
                            raycastHit2D.transform.GetComponent<TileActivator>().DestroyNote(Input.GetTouch(i).position);
                            
                        }
                    }

     
                }
            }
         
        }
    }
}
