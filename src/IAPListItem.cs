/*
 * View for one store row. IAPManager fills its texts from store metadata and wires its button to
 * buy the product named by unityProductID.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class IAPListItem : MonoBehaviour {

    public string unityProductID;
    public Text titleText;
    public Text descriptionText;
    public Text priceText;
    public Button button;

    private void Awake()
    {
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
