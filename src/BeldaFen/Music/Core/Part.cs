/*
 * A named list of notes with a playback index that JSON serialization skips.
 */
using System.Collections.Generic;

namespace BeldaFen.Music.Core
{
    [System.Serializable]
    public class Part
    {
        public string partName;
        public List<Note> notes;
        [System.NonSerialized]
        public int currentNoteIndex;
    }
}
