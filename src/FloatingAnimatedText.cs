/*
 * Plays a "Popup" animation each time the object is enabled and hides it again four seconds later,
 * so it can be reused by enabling it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FloatingAnimatedText : AnimatedText
{

    /// <summary>
    /// This empty override means AnimatedText's own Awake is not run for this class.
    /// </summary>
    protected override void Awake()
    {
        //noOp
    }

    private void OnEnable()
    {
        animator.Play("Popup");
        StartCoroutine(DisableObject(4f));
    }

    // Use this for initialization
    void Start()
    {
        //noOp
    }

    // Update is called once per frame
    void Update()
    {
        //noOp
    }

    public IEnumerator DisableObject(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.gameObject.SetActive(false);

    }

}
