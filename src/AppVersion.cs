/*
 * Writes the application version into this object's Text component when the scene starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppVersion : MonoBehaviour {

    private Text versionText;

	private void Awake () {
        versionText = GetComponent<Text>();
    }

    private void Start () {
		string txt = string.Format("{0}", Application.version);
        versionText.text = txt;
	}
	
	private void Update () {
		
	}
}
