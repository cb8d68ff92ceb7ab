using UnityEngine;

/// <summary>
/// Holds the high-score lists the server sends: the normal one, kept in PlayerPrefs, and the
/// tournament one.
/// </summary>
public class HighscorePopup : BaseClass {

    private static HighscorePopup highscorePopupInstance;
    public HighScore LoadedData;
    public HighScore TournamentData;

    public static HighscorePopup Instance()
    {
        if (!highscorePopupInstance)
        {
            highscorePopupInstance = FindObjectOfType(typeof(HighscorePopup)) as HighscorePopup;
            if (!highscorePopupInstance)
            {
                Debug.Log("There needs to be one active HighscorePopup script on a GameObject in your scene");
            }
        }
        return highscorePopupInstance;
    }

    void Start()
    {
        Deactivate();
    }
}
