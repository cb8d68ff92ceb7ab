/// <summary>
/// A best score as stored in PlayerPrefs; TournamentId is 0 outside a tournament.
/// </summary>
[System.Serializable]
public class ScoreObj
{
    public int Score;
    public bool isUploaded;
    public int TournamentId;
}
