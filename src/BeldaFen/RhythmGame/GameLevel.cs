/*
 * Holds one level's metadata as JsonUtility parses it: public fields are filled from JSON keys of
 * the same name, so renaming a field stops it loading.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeldaFen.RhythmGame
{
    [System.Serializable]
    public class GameLevel
    {
        public string identifier;
        public string name;
        public string composer;
        public string type;
        public int uploaded_time;
        public int requiredLevel;
        public int rewardCoin;
        public int rewardExp;
        public List<string> parts;
        public string default_part;

        public int difficultyCode;

        public static GameLevel CreateGameLevelFromJson(string jsonFile)
        {
            // Looks up a TextAsset in a Resources folder's json subfolder, by name without
            // extension.
            TextAsset file = Resources.Load("json/" + jsonFile) as TextAsset;
            GameLevel level = JsonUtility.FromJson<GameLevel>(file.text);
            return level;
        }
    }
}
