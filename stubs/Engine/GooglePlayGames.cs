// Stand-in for the Google Play Games sign-in SDK: sign-in always succeeds, reported on a later
// frame as the real sign-in is, for a local player whose id is derived from the device id.
using System;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; private set; }
        bool signedIn;

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) => Instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate() => Instance ??= new PlayGamesPlatform();

        public void Authenticate(Action<bool> callback)
        {
            Engine.Later(() =>
            {
                signedIn = true;
                Debug.Log("[sign-in] local player " + GetUserId() + " signed in");
                callback(true);
            });
        }

        /// <summary>The signed-in player's id, or empty before sign-in.</summary>
        public string GetUserId() => signedIn ? "player-" + SystemInfo.deviceUniqueIdentifier : "";
    }
}
