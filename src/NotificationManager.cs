/*
 * Keeps one notification manager alive across scene loads, holding a tokenSent flag that Start
 * sets to false; its scheduling and pause handlers do nothing.
 */
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    private static NotificationManager instance = null;
    private bool tokenSent;

    public static NotificationManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Later copies destroy themselves so that only the first instance remains.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        tokenSent = false;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void ScheduleNotification()
    {
    }

    void OnApplicationPause(bool pauseStatus)
    {
    }
}
