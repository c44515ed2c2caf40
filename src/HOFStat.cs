/*
 * A serializable record of one player's cumulative hit counts, derived ratios and three
 * leaderboard ranks; HOFManager sorts lists of these by each rank.
 */
using UnityEngine;
using GameSparks.Core;
using System;

/// <summary>
/// Stat model class
/// </summary>
[System.Serializable]
public class HOFStat {

    public string playerDisplayName;
    public int totalScore;
    public int totalExcellent;
    public int totalGood;
    public int totalFair;
    public int totalHits;
    public int totalMisses;
    public int totalNotes;
    public float scorePerHit;
    public float accuracy;
    public float excellentFraction;
    public float goodFraction;
    public float fairFraction;
    public int totalScoreRank;
    public int scorePerHitRank;
    public int accuracyRank;

    /// <summary>
    /// Counts start at zero, while ratios and ranks start at -1, so an unfilled value differs from
    /// a real one.
    /// </summary>
    public HOFStat() {
        totalScore = 0;
        totalExcellent = 0;
        totalGood = 0;
        totalFair = 0;
        totalHits = 0;
        totalMisses = 0;
        totalNotes = 0;
        scorePerHit = -1;
        accuracy = -1;
        excellentFraction = -1;
        goodFraction = -1;
        fairFraction = -1;
        totalScoreRank = -1;
        scorePerHitRank = -1;
        accuracyRank = -1;
    }

}
