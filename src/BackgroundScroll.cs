/*
 * Scrolls a mesh's texture vertically at a constant rate while a track plays, and freezes it in
 * place once the track ends, whether it finished or health ran out.
 */
using UnityEngine;

public class BackgroundScroll : MonoBehaviour
{
    private MeshRenderer rend;
    public float speed;
    private BeldaFen.Music.TrackManager trackManager;

    private bool isEnd;

    void Awake()
    {
        rend = GetComponent<MeshRenderer>();
    }

    void Start()
    {
        trackManager = BeldaFen.Music.TrackManager.Instance;
        // Both end events go to the same handler, which ignores whether the level was won.
        trackManager.TrackFinishedPlayingEvent += new BeldaFen.Music.TrackManager.TrackFinishedPlayingEventHandler(HandleFinish);
        trackManager.HealthDepletedEvent += new BeldaFen.Music.TrackManager.HealthDepletedEventHandler(HandleFinish);
    }

    void OnDestroy()
    {
        trackManager.TrackFinishedPlayingEvent -= new BeldaFen.Music.TrackManager.TrackFinishedPlayingEventHandler(HandleFinish);
        trackManager.HealthDepletedEvent -= new BeldaFen.Music.TrackManager.HealthDepletedEventHandler(HandleFinish);
    }

    void Update()
    {
        if (!isEnd)
        {
            // The offset is absolute time times speed, so no per-frame state builds up; for
            // example, a speed of 0.05 at 40 s gives an offset of 2.0.
            rend.material.mainTextureOffset = new Vector2(0f, Time.time * speed);
        }
    }

    private void HandleFinish(bool isVictory)
    {
        isEnd = true;
    }
}
