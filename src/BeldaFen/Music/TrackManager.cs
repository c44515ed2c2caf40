/*
 * The level's central singleton. Start asks GameSparks for the selected level's track, loads its
 * audio clip and splits its parts into one playable part and one background part. StartTrack
 * schedules the audio to begin after the count-in. Update then derives the beat position from the
 * DSP clock, spawns playable tiles beatsShownInAdvance beats early and plays background notes
 * through the synthesizer. It also raises the count-in, health-depleted and finish events. Tiles,
 * activators and the collector read and change this shared state through Instance.
 */
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using GameSparks.Core;
using System.Collections;
using System.Collections.Generic;
using BeldaFen.Music.Synth;
using UnityEngine;
using BeldaFen.Music.Core;
using BeldaFen.RhythmGame;
using System;

namespace BeldaFen.Music {
    public class TrackManager : MonoBehaviour {
        // tile speed
        public float tileSpeed;
        //tile default Y spawn position
        public int defaultTileSpawnY;

        // Reference to the track to play
        public Track currentTrack;

        /// <summary>
        /// Set in InitializeTrack to the part whose name matches currentPart.
        /// </summary>
        public Part playablePart;
        /// <summary>
        /// Every non-matching part overwrites this field in turn, so only the last one in the track
        /// is kept.
        /// </summary>
        public Part backgroundPart;

        // Total Notes for now
        public int totalNotes;
        // reference prefab
        public GameObject tilePrefab;
        // Lanes
        public Transform[] lanes;
        // count-in length in bars
        public int countIn;
        // bpm for the track
        public int bpm;
        // seconds per beat
        public float secondPerBeat;

        // tile list object
        public List<GameObject> tiles;

        public AudioSource audioSource;

        // playback time
        public float trackPosition;
        /// <summary>
        /// trackPosition divided by secondPerBeat. For example, at 120 bpm (0.5 s per beat), 3
        /// seconds gives beat 6.
        /// </summary>
        public float trackPositionInBeats;

        /// <summary>
        /// Keeps the last live position so the clock freezes once health is depleted.
        /// </summary>
        private float previousTrackPosition;

        // beats shown ahead of the playback position
        public float beatsShownInAdvance;

        /// <summary>
        /// Captured on the first Update after scheduledDSPTime has passed, so trackPosition counts
        /// from that frame.
        /// </summary>
        public float startDSPtime;
        /// <summary>
        /// Becomes true once startDSPtime has been captured.
        /// </summary>
        public bool isFirstTime;
        
        public Transform spawnPosition;
        public Transform removePosition;

        private bool isCountInFinished;

        public delegate void CountInEventHandler(int countBeat);
        public delegate void CountInFinishedEventHandler();
        public delegate void HealthDepletedEventHandler(bool isVictory);
        public delegate void NoteMissedEventHandler();
        public delegate void TrackFinishedPlayingEventHandler(bool isVictory);
        public delegate void WrongPressedEventHandler();

        public event TrackFinishedPlayingEventHandler TrackFinishedPlayingEvent;
        public event CountInEventHandler CountInEvent;
        public event CountInFinishedEventHandler CountInFinishedEvent;
        public event HealthDepletedEventHandler HealthDepletedEvent;
        public event NoteMissedEventHandler NoteMissedEvent;
        public event WrongPressedEventHandler WrongPressedEvent;

        private bool isSentFinishEvent;
        private bool isSentHealthDepletedEvent;
        /// <summary>
        /// Returns whichever TrackManager ran Awake first.
        /// </summary>
        public static TrackManager Instance {
            get {
                return instance;
            }
        }

        private bool isStarted;
        private double scheduledDSPTime;

        /// <summary>
        /// Once Stop sets this, Update returns immediately every frame.
        /// </summary>
        private bool stopCheck;

        /// <summary>
        /// Returns playback time over total duration, capped at 1, and returns 0 when the duration
        /// is 0. For example, 32 bars of 4 beats at 0.5 s per beat is 64 s, so 32 s gives 0.5.
        /// </summary>
        public float trackProgress {
            get {
                if (trackTotalDuration == 0)
                    return 0;

                var progress = this.playBackTime / trackTotalDuration;

                if (progress > 1) {
                    return 1;
                } else {
                    return progress;
                }
            }
        }

        public float trackTotalDuration {
            get {
                return totalBars * currentTrack.beatPerBar * secondPerBeat;
            }
        }

        public int totalBars {
            get {
                return currentTrack.bars;
            }
        }

        /// <summary>
        /// Uses the audio clock while the clip is playing, and otherwise falls back to the
        /// DSP-derived trackPosition.
        /// </summary>
        public float playBackTime {
            get {
                if (audioSource.isPlaying && audioSource.clip != null)
                    return audioSource.time;
                else
                    return trackPosition;
            }
        }

        public int currentBar {
            get {
                // For example, at 120 bpm with 4 beats per bar, 10 s gives 20 beats, which is bar
                // 5.
                return (int)(playBackTime * bpm / 60 / currentTrack.beatPerBar);
            }
        }

        public float currentOffset {
            get {
                return trackPositionInBeats;
            }
        }

        public bool isLastTile;

        // Others
        // Attributes for starting the notes
        public float countInDSP;
        public float countInTimer;
        /// <summary>
        /// Seconds since StartTrack divided by secondPerBeat. Count-in tiles read this value to
        /// position themselves.
        /// </summary>
        public float countInCurrentBeat;

        // GAME

        public GameLevel currentGameLevel;
        public string currentPart;

        public GameLevelStats stats;

        private Synthesizer _synthesizer;
        public Synthesizer synthesizer {
            get {
                return _synthesizer;
            }
        }

        public GameObject tileExplosionPrefab;
        public GameObject hitSparksPrefab;

        public List<TileActivator> activators;
        public TileCollector tileCollector;


        /// <summary>
        /// Only the first instance becomes Instance, but every instance still sets up its own
        /// lists, audio source and stats.
        /// </summary>
        void Awake() {
            if (instance == null) {
                instance = this;
            }
            tiles = new List<GameObject>();
            audioSource = GetComponent<AudioSource>();
            stats = new GameLevelStats();
        }

        // Use this for initialization
        void Start() {
            // Requires LevelManager to have a selected level and part before this scene starts.
            currentGameLevel = LevelManager.Instance.selectedLevel;
            currentPart = LevelManager.Instance.selectedPartID;

            DownloadTrack(currentGameLevel.identifier);
            
            // Requires a child object named "Synthesizer".
            _synthesizer = transform.Find("Synthesizer").GetComponent<Synthesizer>();


        }

        // Update is called once per frame
        void Update() {
            
            if(stopCheck){
                return;
            }

            // Sets both flags so that IsTrackFinished becomes true and the finish coroutine can
            // never start.
            if(stats.IsHPDepleted() && !isSentHealthDepletedEvent){
                isSentHealthDepletedEvent = true;
                isSentFinishEvent = true;
                HealthDepletedEvent(false);
            }
     

            if (isStarted) {

                // The count-in lasts countIn*4 beats. For example, with countIn 3 at 120 bpm, it
                // is 12 beats or 6 s. At 2.2 s the current beat is 4.4, so CountInEvent receives
                // 12 - 4 = 8, and it fires on every frame of the count-in.
                countInTimer = (float)(AudioSettings.dspTime - countInDSP);
                countInCurrentBeat = countInTimer / secondPerBeat;
                if (countInCurrentBeat < countIn * 4) {
                    if (CountInEvent != null) {
                        CountInEvent(countIn * 4 - (int)countInCurrentBeat);
                    }
                } else {
                    if (!isCountInFinished) {
                        isCountInFinished = true;
                        if (CountInFinishedEvent != null) {
                            CountInFinishedEvent();
                        }
                    }
                }
            }



            if (isStarted && AudioSettings.dspTime > scheduledDSPTime && !isFirstTime) {
                startDSPtime = (float)AudioSettings.dspTime;
                isFirstTime = true;
            }

            // After a health loss, position stays at its last value, so tiles stop moving.
            if (isStarted && AudioSettings.dspTime > scheduledDSPTime) {
                if(!isSentHealthDepletedEvent){
                    trackPosition = (float)(AudioSettings.dspTime - startDSPtime);
                    previousTrackPosition = trackPosition;
                    trackPositionInBeats = trackPosition / secondPerBeat;
                } else {
                    trackPosition = previousTrackPosition;
                    trackPositionInBeats = trackPosition / secondPerBeat;
                }
            }

            if(!isSentHealthDepletedEvent){
                // Spawns at most one playable note per frame. Notes must be ordered by noteEvent
                // for the index to advance in time order. Before the audio starts,
                // trackPositionInBeats is still 0, so notes earlier than beatsShownInAdvance spawn
                // during the count-in.
                if (playablePart.currentNoteIndex < playablePart.notes.Count && playablePart.notes[playablePart.currentNoteIndex].noteEvent < trackPositionInBeats + beatsShownInAdvance) {

                    float lanePosition;
                    // The lanes array needs at least four entries. An unrecognised lane spawns at
                    // x = 0.
                    switch (playablePart.notes[playablePart.currentNoteIndex].lanePosition) {
                        case LanePosition.Left:
                            lanePosition = lanes[0].position.x;
                            break;
                        case LanePosition.MiddleLeft:
                            lanePosition = lanes[1].position.x;
                            break;
                        case LanePosition.MiddleRight:
                            lanePosition = lanes[2].position.x;
                            break;
                        case LanePosition.Right:
                            lanePosition = lanes[3].position.x;
                            break;
                        default:
                            lanePosition = 0;
                            break;
                    }

                    // Notes at or after beatsShownInAdvance follow the track clock. Earlier notes
                    // would already be partway down when play starts, so they are flagged as
                    // count-in tiles and follow the count-in clock instead. For example, with an
                    // advance of 10, a note at beat 4 takes the else branch.
                    if (playablePart.notes[playablePart.currentNoteIndex].noteEvent >= beatsShownInAdvance) {
                        GameObject tile = SpawnTile();
                        tile.SetActive(true);
                        // Only the starting y. Tile.Update overwrites y from the tile's beat
                        // timing on its next frame.
                        var spawnPosition = new Vector3(lanePosition, defaultTileSpawnY, 0);
                        tile.transform.position = spawnPosition;
                        tile.GetComponent<Tile>().noteEvent = playablePart.notes[playablePart.currentNoteIndex].noteEvent;
                        tile.GetComponent<Tile>().pitch = playablePart.notes[playablePart.currentNoteIndex].pitch;
                        tile.GetComponent<Tile>().lanePosition = (int)playablePart.notes[playablePart.currentNoteIndex].lanePosition;
                        tile.name = String.Format("Note {0}: {1}", playablePart.notes[playablePart.currentNoteIndex].lanePosition, playablePart.notes[playablePart.currentNoteIndex].noteEvent);
                        tiles.Add(tile);

                    } else {

                        GameObject tile = SpawnTile();
                        tile.SetActive(true);
                        var spawnPosition = new Vector3(lanePosition, defaultTileSpawnY, 0);
                        tile.transform.position = spawnPosition;
                        tile.GetComponent<Tile>().noteEvent = playablePart.notes[playablePart.currentNoteIndex].noteEvent;
                        tile.GetComponent<Tile>().isCountInTile = true;
                        tile.GetComponent<Tile>().pitch = playablePart.notes[playablePart.currentNoteIndex].pitch;
                        tile.GetComponent<Tile>().lanePosition = (int)playablePart.notes[playablePart.currentNoteIndex].lanePosition;
                        tile.name = String.Format("Note {0}: {1}", playablePart.notes[playablePart.currentNoteIndex].lanePosition, playablePart.notes[playablePart.currentNoteIndex].noteEvent);
                        tiles.Add(tile);
                    }
                    playablePart.currentNoteIndex++;
                }
                // Background notes play once their beat has arrived and the track clock is past 0,
                // one note per frame.
                if (backgroundPart.currentNoteIndex < backgroundPart.notes.Count && backgroundPart.notes[backgroundPart.currentNoteIndex].noteEvent <= trackPositionInBeats && trackPositionInBeats > 0) {

                    int pitch = backgroundPart.notes[backgroundPart.currentNoteIndex].pitch;
                    int lanePosition = (int)backgroundPart.notes[backgroundPart.currentNoteIndex].lanePosition;

                    // Offsets background voices by four track indices from the lane number.
                    synthesizer.Play(lanePosition + 4, pitch);

                    backgroundPart.currentNoteIndex++;
                }
            } else {
                if(tiles.Count > 0){
                    // Removes remaining tiles with Destroy, not by returning them to the pool,
                    // once health is depleted.
                    KillAllTiles();
                }
            }

            if (playablePart.currentNoteIndex == playablePart.notes.Count) {
                isLastTile = true;
            }

            // FinishLevel sets isSentFinishEvent straight away, so this coroutine starts only
            // once.
            if (trackProgress >= 0.999f && !isSentFinishEvent && isLastTile) {
                StartCoroutine(FinishLevel(3.0f));
            }

        }

        public void StartTrack() {
            // Count-in beats converted to seconds. For example, countIn 3 at 120 bpm gives 12 / 2
            // = 6 s after now.
            scheduledDSPTime = AudioSettings.dspTime + (countIn * 4) / (Instance.bpm / 60f);

            audioSource.PlayScheduled(scheduledDSPTime);
            isStarted = true;
            
            // Marks the start of the count-in clock that drives countInCurrentBeat.
            countInDSP = (float)AudioSettings.dspTime;
        }

        //Download song from server
        private void DownloadTrack(string id){
            StatusPopupPanel popup = PopupSpawner.Instance.SpawnStatusPopup("Loading...");
            
            // If the track has not started 10 seconds from now, a server-error popup offers to
            // quit.
            Invoke("ShowQuitPopup", 10f);

            new LogEventRequest().SetEventKey("GET_TRACK_BY_ID").SetEventAttribute("identifier", id).Send((response) => {

                if (!response.HasErrors) {
                    // The track JSON sits under response.track in the event's script data.
                    GSData gsData = response.ScriptData.GetGSData("response").GetGSData("track");
                    currentTrack = Track.CreateTrackFromJsonData(gsData.JSON);
                    // The clip is taken from Resources at audio/ plus the track's audioFile name.
                    AudioClip clip = (AudioClip)Resources.Load("audio/" + currentTrack.audioFile);
                    audioSource.clip = clip;

                    InitializeTrack();

                    popup.Close();

                    StartCoroutine(GameManager.Instance.StartGame());
                } else {
                    // Only a timeout closes the loading popup. Other errors leave it open until
                    // the delayed quit popup appears.
                    if(response.Errors.GetString("error") == "timeout"){
                        popup.Close();
                    }
                }
            });

        }

        private void ShowQuitPopup() {
            if(!isStarted){
                NotificationPopupPanel popup = PopupSpawner.Instance.SpawnNotificationPopup("Server error. Please try again.");
                popup.button.onClick.AddListener(() => {
                    GameManager.Instance.Quit();
                    return;
                });
            }
        }

        void InitializeTrack(){
            for(int i=0; i< currentTrack.parts.Count; i++){
                if(currentTrack.parts[i].partName == currentPart){
                    playablePart = currentTrack.parts[i];
                } else {
                    backgroundPart = currentTrack.parts[i];
                }
            }

            bpm = currentTrack.bpm;
            // At 150 bpm or more, the next check raises the look-ahead to 12. Below 120 bpm, the
            // inspector values for beatsShownInAdvance and countIn are kept.
            if(bpm>=120){
                beatsShownInAdvance = 10f;
                countIn = 3;
            }

            if(bpm >= 150){
                beatsShownInAdvance = 12f;
                countIn = 3;
            }

            // For example, 120 bpm gives 0.5 seconds per beat.
            secondPerBeat = 60f / bpm;
            totalNotes = playablePart.notes.Count;
        }

        private static TrackManager instance = null;

        public void SendNoteMissedEvent() {
            NoteMissedEvent();
        }

        public void SendWrongPressedEvent() {
            WrongPressedEvent();
        }

        public bool IsTrackFinished() {
            if (isSentFinishEvent || isSentHealthDepletedEvent) {
                return true;
            } else {
                return false;
            }
        }

        private GameObject SpawnTile() {
            GameObject tile = ObjectPooler.Instance.GetPooledObject("Tile");
            return tile;
        }

        IEnumerator FinishLevel(float delay) {
            isSentFinishEvent = true;
            yield return new WaitForSeconds(delay);
            if (TrackFinishedPlayingEvent != null) {
                TrackFinishedPlayingEvent(true);
            }

        }

        public void ActivateSpecial() {
            Instance.stats.ActivateSpecial();
            StartCoroutine(Instance.stats.EndSpecial());
        }

        private void KillAllTiles(){
            // Walks backwards so that RemoveAt never shifts an entry that has not been visited
            // yet.
            for(int i=tiles.Count-1; i>=0; i--){
                GameObject tile = tiles[i];
                Destroy(tile);
                tiles.RemoveAt(i);
            }
        }

        public void Stop() {
            stopCheck = true;
        }
    }
}
