/*
 * Sets up Google Play Games sign-in when the object awakes, and once authentication reports back,
 * asks the server to check the account if no username is stored, or if one is stored but the
 * platform or platform user id is missing. Whatever the sign-in outcome, the callback then runs
 * the player-prefs first server calls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class SocialScript : MonoBehaviour {

    private GlobalInstance _;

    void Awake() {
        _ = GlobalInstance.Instance();

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

        PlayGamesPlatform.InitializeInstance(config);
        // recommended for debugging:
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();
        // Authenticate must follow InitializeInstance and Activate; its result arrives later
        // through OnAuthenticateSuccess.
        PlayGamesPlatform.Instance.Authenticate(OnAuthenticateSuccess);
    }

    void Start () {
        
    }

    public void OnAuthenticateSuccess(bool success)
    {
        if (success)
        {
            if (!string.IsNullOrEmpty(_.playerPrefInstance.Username))
            {
                if (string.IsNullOrEmpty(_.playerPrefInstance.Platform) || string.IsNullOrEmpty(_.playerPrefInstance.PlatformUserId))
                {
                    _.serverInstance.SendToServer(ServerFunctions.CheckAccount, null, null, null);
                }
            }
            else
            {
                _.serverInstance.SendToServer(ServerFunctions.CheckAccount, null, null, null);
            }
        }
        else
        {
            Debug.Log("Login failed or user canceled");
        }
        _.playerPrefInstance.FirstServerCalls();
    }
}
