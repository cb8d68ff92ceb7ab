/*
 * Holds one leaderboard identifier as a compile-time string constant.
 */
using UnityEngine;

public static class GPGSIds {
    public const string leaderboard_test = "LEADERBOARD_ID_PLACEHOLDER";
}
