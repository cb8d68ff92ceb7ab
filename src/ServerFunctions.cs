/*
 * Names nine server functions; with no None entry, the zero default is CheckUsername2.
 */
using UnityEngine;

public enum ServerFunctions
{
    CheckUsername2,
    UpdateHighscore2,
    CheckTournamentVerification,
    CheckVerificationCode,
    GetTournament,
    UpdateSpojeniPuteviStats2,
    GetHighScore,
    GetTournamentHighScore,
    CheckAccount
}
