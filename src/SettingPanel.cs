/*
 * Base panel that closes with a sound and an animation when its dismiss button is clicked.
 * Subclasses override Start and call base.Start() first so that the dismiss handler is wired.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingPanel : MonoBehaviour
{
    public Button dismissButton;

    private MenuSFXManager menuSFXManager;
    private Animator animator;

    protected virtual void Awake()
    {
        // Fetched in Awake, so subclasses that override Awake must call base.Awake() or
        // AnimationClose will fail.
        animator = GetComponent<Animator>();

    }

    // Use this for initialization
    protected virtual void Start()
    {
        menuSFXManager = MenuSFXManager.Instance;

        dismissButton.onClick.AddListener(() =>
        {
            StartCoroutine(AnimationClose());
        });
    }

    // Update is called once per frame
    private void Update()
    {

    }

    protected IEnumerator AnimationClose()
    {
        if (menuSFXManager != null)
        {
            menuSFXManager.Play("close-popup");
        }
        animator.SetTrigger("Close");
        // Waits 0.3 seconds so the Close animation can play before the panel is deactivated.
        yield return new WaitForSeconds(0.3f);
        gameObject.SetActive(false);
    }
}
