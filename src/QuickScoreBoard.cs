using UnityEngine;
using GameSparks.Api.Responses;
using UnityEngine.UI;

public class QuickScoreBoard : MonoBehaviour
{
    public QuickScoreBoardItem[] items;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}

public class QuickScoreBoardItem : MonoBehaviour
{
    public Text rankText;
    public Text displayNameText;
    public Text scoreText;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
