/*
 * Unity component that gives a game object an item name and IItem type.
 */
using UnityEngine;

public class ItemBase : MonoBehaviour, IItem {
    public string itemName;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
