/*
 * Describes a song chart deserialized from JSON and links every loaded note back to it, so note
 * timing can read the time signature.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeldaFen.Music.Core
{
    [System.Serializable]
    public class Track
    {
        public int bars;
        public int bpm;
        public string audioFile;
        public List<Part> parts;
        public int tsNumerator;
        public int tsDenominator;

        /// <summary>
        /// Beats per bar in quarter notes, using integer division: 4/4 gives 4, 6/8 gives 24 / 8 =
        /// 3, and 7/8 gives 3 after truncation. A zero denominator yields 0.
        /// </summary>
        public int beatPerBar
        {
            get
            {
                if (tsDenominator != 0)
                {
                    return tsNumerator * 4 / tsDenominator;
                }

                return 0;
            }
        }

        public static Track CreateTrackFromJsonFile(string jsonFile)
		{
			TextAsset jsonText = Resources.Load ("json/" + jsonFile) as TextAsset;

			Track newTrack = JsonUtility.FromJson<Track>(jsonText.text);

			// parentTrack is a property, which JsonUtility does not fill, so each note is linked
			// here before any timing is read.
			for (int a = 0; a < newTrack.parts.Count; a++)
			{
				for (int i = 0; i < newTrack.parts[a].notes.Count; i++)
				{
					newTrack.parts[a].notes[i].parentTrack = newTrack;
				}
			}

			string jsonEncoded = JsonUtility.ToJson(newTrack, true);
			Debug.Log(jsonEncoded);

			return newTrack;
		}

        public static Track CreateTrackFromJsonData(string json)
        {
            Track newTrack = JsonUtility.FromJson<Track>(json);

            for (int a = 0; a < newTrack.parts.Count; a++)
            {
                for (int i = 0; i < newTrack.parts[a].notes.Count; i++)
                {
                    newTrack.parts[a].notes[i].parentTrack = newTrack;
                }
            }

            return newTrack;
        }
    }
}
