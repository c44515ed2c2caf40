/*
 * Scales its own RectTransform once at start by screen width in pixels, applying iPhoneScale up to
 * 1242 wide and iPadScale from 1243 to 1536, with z always 1.
 */
using UnityEngine;

public class UIScaler : MonoBehaviour
{
    public float iPhoneScale, iPadScale;

    // Use this for initialization
    void Start()
    {
        // Tests run from narrowest up, and every branch up to 1242, both height cases included,
        // applies the same iPhoneScale. Widths over 1536 match no branch and keep their scale.
        // Example: a 1536-wide screen fails the first three tests and gets iPadScale.
        if (Screen.width <= 640)
        { // iPhone Classic
            this.gameObject.GetComponent<RectTransform>().localScale = new Vector3(iPhoneScale, iPhoneScale, 1);
        }
        else if (Screen.width <= 750)
        { // iPhone 6
            this.gameObject.GetComponent<RectTransform>().localScale = new Vector3(iPhoneScale, iPhoneScale, 1);
        }
        else if (Screen.width <= 1242)
        { // iPhone 6 Plus
            if (Screen.height <= 2208)
            {
                this.gameObject.GetComponent<RectTransform>().localScale = new Vector3(iPhoneScale, iPhoneScale, 1);
            } else
            {
                this.gameObject.GetComponent<RectTransform>().localScale = new Vector3(iPhoneScale, iPhoneScale, 1);
            }

            
        }
        else if (Screen.width <= 1536)
        { // iPad Retina
            this.gameObject.GetComponent<RectTransform>().localScale = new Vector3(iPadScale, iPadScale, 1);
        }

    }

    // Update is called once per frame
    void Update()
    {

    }
}
