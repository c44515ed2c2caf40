/*
 * Holds one chart note as serialized fields and derives its timing from the owning track: beats
 * from bar and offset, then seconds from the current tempo.
 */
namespace BeldaFen.Music.Core
{
    [System.Serializable]
    public class Note
    {
        public int bar;
        public float offset;
        public int position;
        public bool isRandom;
        public string noteType;
        public int pitch;

        public Track parentTrack { get; set; }

        private Note() { }

        public Note(int bar, float offset, LanePosition position, bool isRandom, string noteType, int pitch)
        {
            this.bar = bar;
            this.offset = offset;
            this.position = (int)position;
            this.isRandom = isRandom;
            this.noteType = noteType;
            this.pitch = pitch;
        }

        public LanePosition lanePosition
        {
            get
            {
                return (LanePosition)position;
            }
        }

        /// <summary>
        /// Position in beats from the start, so parentTrack must already be set. Example: bar 2,
        /// offset 1.5 in 4/4 gives 2 × 4 + 1.5 = 9.5.
        /// </summary>
        public float noteEvent
        {
            get
            {
                return bar * parentTrack.beatPerBar + offset;
            }
        }

        /// <summary>
        /// Converts beats to seconds at the track manager's tempo: at 120 bpm, 9.5 beats ÷ 2 beats
        /// per second = 4.75.
        /// </summary>
        public float spawnPosition
        {
            get
            {
                return noteEvent / (TrackManager.Instance.bpm / 60f);
            }
        }

        public int displayBar
        {
            get { return bar + 1; }
        }

        public void debug()
        {
            UnityEngine.Debug.Log(parentTrack.bars);
        }
    }
}
