/*
 * Sets a label's text and plays the Animator's Popup state. Awake replaces any inspector
 * references with components on this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedText : MonoBehaviour {

    public Text textLabel;
    public Animator animator;

	protected virtual void Awake () {
        textLabel = GetComponent<Text>();
        animator = GetComponent<Animator>();
    }

    private void Start () {
		
	}
	
	private void Update () {
		
	}

    public void PopOut(string str) {
        textLabel.text = str;
        animator.Play("Popup");
    }
}
