/*
 * Plain value structs carrying a player's progress and the outcome of a finished level.
 */
using UnityEngine;

public struct PlayerData
{
    public string playerName;
    public long currency;
    public long premiumCurrency;
    public int level;
    public int totalExp;

    /// <summary>
    /// Experience marks around the current level, kept alongside the running totalExp.
    /// </summary>
    public int previousLevelExpMark;
    public int nextLevelExpMark;
}

public struct LevelCompletionData
{
    public int rewardedCoins;
    public int rewardedExp;

    public string musicTitle;
    public string composer;

    public int totalScore;

    /// <summary>
    /// Hit counts per judgement grade, with accuracy stored separately as a float.
    /// </summary>
    public int excellent;
    public int good;
    public int fair;
    public int missed;

    public float accuracy;
    /// <summary>
    /// Before and after snapshots of level and experience let a caller compare progress across the
    /// level; levelUp is an int, not a bool.
    /// </summary>
    public int beforeLevel;
    public int beforeTotalExp;
    public int beforeNextLevelExpMark;
    public int beforePreviousLevelExpMark;

    public int levelUp;

    public int afterLevel;
    public int afterTotalExp;
    public int afterNextLevelExpMark;
    public int afterPreviousLevelExpMark;
}
