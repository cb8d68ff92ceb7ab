/*
 * Sends one request per SendToServer call and applies its answer. SendToServer starts a coroutine
 * running Post, which posts a form with the stored UUID and username plus up to three arguments,
 * yields each frame until the request ends, then either shows the no-internet message or parses
 * the body and updates PlayerPref, the username popup, the high-score popup or the message popup
 * by function. Several calls can be out at once; each applies its answer when it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Talks to the game's server: each call is posted as a form, and the JSON answer is applied on
/// the main thread.
/// </summary>
public class Server : MonoBehaviour {

    private static Server serverInstance;
    // One client for all calls; a server that does not answer counts as no internet after 5 s.
    private static readonly HttpClient client = new HttpClient { Timeout = System.TimeSpan.FromSeconds(5) };
    private GlobalInstance _;
    /// <summary>
    /// Program replaces this when GAME_SERVER_URL is set.
    /// </summary>
    public string ServerUrl = "http://127.0.0.1:5080/";

    /// <summary>
    /// The fields any answer may carry; the high-score lists are read as HighScore instead.
    /// </summary>
    [System.Serializable]
    public class Answer
    {
        public bool ok;
        public string error;
        public string username;
        public string platform;
        public string platformUserId;
        public int tournamentId;
    }

    public static Server Instance()
    {
        if (!serverInstance)
        {
            serverInstance = FindObjectOfType(typeof(Server)) as Server;
            if (!serverInstance)
            {
                Debug.Log("There needs to be one active Server script on a GameObject in your scene");
            }
        }
        return serverInstance;
    }

    void Awake()
    {
        _ = GlobalInstance.Instance();
    }

    /// <summary>
    /// Returns at once; the answer is applied in a later frame.
    /// </summary>
    public void SendToServer(ServerFunctions function, string a = null, string b = null, string c = null)
    {
        // The account check sends the platform and the signed-in player's id.
        if (function == ServerFunctions.CheckAccount)
        {
            a = "GooglePlay";
            b = GooglePlayGames.PlayGamesPlatform.Instance.GetUserId();
        }
        StartCoroutine(Post(function, a, b, c));
    }

    private IEnumerator Post(ServerFunctions function, string a, string b, string c)
    {
        // Null arguments and a null username are sent as empty strings; what a, b and c mean
        // depends on the function.
        FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            { "function", function.ToString() },
            { "uuid", _.playerPrefInstance.UUID },
            { "username", _.playerPrefInstance.Username ?? "" },
            { "a", a ?? "" },
            { "b", b ?? "" },
            { "c", c ?? "" }
        });
        Task<HttpResponseMessage> request = client.PostAsync(ServerUrl, form);
        // Waits frame by frame, so the game runs on while the call is out.
        while (!request.IsCompleted)
        {
            yield return null;
        }

        // A thrown exception, a cancel from the 5 s timeout and a non-success status all end the
        // call with the no-internet message and change no stored data.
        if (!request.IsCompletedSuccessfully || !request.Result.IsSuccessStatusCode)
        {
            // Result is read only when the task ran to completion, so the status code comes from a
            // real response.
            string why = request.IsFaulted ? request.Exception.GetBaseException().Message
                : request.IsCanceled ? "timed out" : "status " + (int)request.Result.StatusCode;
            Debug.Log("Server call " + function + " failed: " + why);
            _.messagePopupInstance.MsgType = InfoMsgType.NoInternetMsg;
            _.messagePopupInstance.Activate();
            yield break;
        }

        // The body is already read in by PostAsync, so this does not block.
        string body = request.Result.Content.ReadAsStringAsync().Result;
        // Each answer is parsed as Answer; fields it lacks keep their defaults of false, null or
        // 0.
        Answer answer = JsonUtility.FromJson<Answer>(body);
        PlayerPref pp = _.playerPrefInstance;

        switch (function)
        {
            case ServerFunctions.CheckAccount:
                // The name is stored only when the server sent one; the platform fields are stored
                // either way.
                if (!string.IsNullOrEmpty(answer.username))
                {
                    pp.Username = answer.username;
                    pp.SaveData(PlayerPrefsType.Username);
                }
                pp.Platform = answer.platform;
                pp.SaveData(PlayerPrefsType.Platform);
                pp.PlatformUserId = answer.platformUserId;
                pp.SaveData(PlayerPrefsType.PlatformUserId);
                // An account without a name asks for one.
                if (string.IsNullOrEmpty(answer.username))
                {
                    // The username popup opens after a 1 s delay.
                    UsernamePopupScript.Instance().ActivateWithDelay(1f);
                }
                break;

            case ServerFunctions.CheckUsername2:
                if (answer.ok)
                {
                    // a is the name that was checked; it is stored only once the server accepts
                    // it.
                    pp.Username = a;
                    pp.SaveData(PlayerPrefsType.Username);
                    UsernamePopupScript.Instance().Deactivate();
                }
                else
                {
                    // A refused name shows the server's error text inside the popup.
                    UsernamePopupScript.Instance().ErrorMessage.text = answer.error;
                    UsernamePopupScript.Instance().ErrorMessage.gameObject.SetActive(true);
                }
                break;

            case ServerFunctions.UpdateHighscore2:
                if (answer.ok)
                {
                    // An empty tournament id means the normal score.
                    PlayerPrefsType type = string.IsNullOrEmpty(b) ? PlayerPrefsType.Score : PlayerPrefsType.TournamentScore;
                    (type == PlayerPrefsType.Score ? pp.Score : pp.TournamentScore).isUploaded = true;
                    // Only the score that was sent is marked uploaded; on failure it stays marked
                    // as not uploaded.
                    pp.SaveData(type);
                }
                break;

            case ServerFunctions.UpdateSpojeniPuteviStats2:
                if (answer.ok)
                {
                    pp.SpojeniPuteviStats.isUploaded = true;
                    pp.SaveData(PlayerPrefsType.SpojeniPuteviStats);
                }
                break;

            case ServerFunctions.GetHighScore:
                // The same body is read again as HighScore, and the normal list is followed by a
                // HighscoreList save.
                _.highscorePopupInstance.LoadedData = JsonUtility.FromJson<HighScore>(body);
                pp.SaveData(PlayerPrefsType.HighscoreList);
                break;

            case ServerFunctions.GetTournamentHighScore:
                // The tournament list is only held in the popup, with no save.
                _.highscorePopupInstance.TournamentData = JsonUtility.FromJson<HighScore>(body);
                break;

            case ServerFunctions.CheckVerificationCode:
                if (answer.ok)
                {
                    // An accepted code stores the tournament id, which ScorePopup sends with a
                    // better tournament score.
                    pp.TournamentScore.TournamentId = answer.tournamentId;
                    pp.SaveData(PlayerPrefsType.TournamentScore);
                }
                else
                {
                    _.messagePopupInstance.MsgType = InfoMsgType.InvalidCodeMsg;
                    _.messagePopupInstance.Activate();
                }
                break;
        }
    }
}
