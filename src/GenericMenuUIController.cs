using System.Collections.Generic;
using UnityEngine;

public abstract class GenericMenuUIController : MonoBehaviour
{
    public List<MenuScreen> screens;

    protected virtual void Awake()
    {

    }

    // Start is called before the first frame update
    protected virtual void Start()
    {

    }

    // Update is called once per frame
    protected virtual void Update()
    {

    }

    public virtual void ChangeScreen(int index)
    {
        // hide all the screens
        for (int i = 0; i < screens.Count; i++)
        {
            if (i != index)
            {
                screens[i].gameObject.SetActive(false);
            }
        }
        // display the desired screen
        screens[index].gameObject.SetActive(true);
    }

    public virtual void BacktoMainScreen()
    {
        ChangeScreen(0);
    }
}
