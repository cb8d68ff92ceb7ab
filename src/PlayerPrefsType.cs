/*
 * Names thirteen player preference entries, numbered in order from zero upward.
 */
using UnityEngine;

public enum PlayerPrefsType
{
    Username,
    Score,
    TournamentScore,
    TournamentCode,
    Email,
    MusicOnOff,
    SoundOnOff,
    SpojeniPuteviStats,
    Tutorial2,
    Version5,
    Platform,
    PlatformUserId,
    HighscoreList
}
