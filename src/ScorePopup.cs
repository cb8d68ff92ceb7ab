using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown at the end of a round with its points; a new best score is kept and uploaded.
/// </summary>
public class ScorePopup : BaseClass {

    private static ScorePopup scorePopupInstance;
    private GlobalInstance _;
    public Text ScoreText;
    [HideInInspector]
    public bool updateTournamentHighscore;

    public static ScorePopup Instance()
    {
        if (!scorePopupInstance)
        {
            scorePopupInstance = FindObjectOfType(typeof(ScorePopup)) as ScorePopup;
            if (!scorePopupInstance)
            {
                Debug.Log("There needs to be one active ScorePopup script on a GameObject in your scene");
            }
        }
        return scorePopupInstance;
    }

    void Awake()
    {
        _ = GlobalInstance.Instance();
    }

    void Start()
    {
        Deactivate();
    }

    /// <summary>
    /// A tournament round is measured against the tournament best, and the flag clears with it. A
    /// better score is stored as not uploaded and sent when a username is stored.
    /// </summary>
    public override void Activate()
    {
        int points = _.pointsInstance.Point;
        ScoreText.text = points.ToString();
        PlayerPrefsType type = updateTournamentHighscore ? PlayerPrefsType.TournamentScore : PlayerPrefsType.Score;
        ScoreObj best = updateTournamentHighscore ? _.playerPrefInstance.TournamentScore : _.playerPrefInstance.Score;
        updateTournamentHighscore = false;
        if (points > best.Score)
        {
            best.Score = points;
            best.isUploaded = false;
            _.playerPrefInstance.SaveData(type);
            if (!string.IsNullOrEmpty(_.playerPrefInstance.Username))
            {
                string tourn = type == PlayerPrefsType.TournamentScore && best.TournamentId != 0 ? best.TournamentId.ToString() : string.Empty;
                _.serverInstance.SendToServer(ServerFunctions.UpdateHighscore2, points.ToString(), tourn);
            }
        }
        base.Activate();
    }
}
