/*
 * Component placed on menu screens; all of its lifecycle hooks are empty, so it adds no behaviour.
 */
using UnityEngine;

public class MenuScreen : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		
	}

    // Use this for initialization
    void Start () {
		
	}

    private void OnEnable()
    {

    }

    // Update is called once per frame
    void Update () {
		
	}
}
