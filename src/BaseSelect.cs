/*
 * Base for selectors whose subclasses call CompleteAction with "right" or "left" to move
 * itemSelector forward or back; any other message is ignored.
 */
using UnityEngine;

public class BaseSelect : MonoBehaviour
{
    public ItemSelector itemSelector;
	// Use this for initialization
	void Awake ()
    {
		
	}
	
	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    protected void CompleteAction (string message)
    {
        if (message == "right") {
            itemSelector.nextItem ();
        } else if (message == "left") {
            itemSelector.previousItem ();
        }
    }
}
