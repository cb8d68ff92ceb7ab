using System.Collections.Generic;

/// <summary>
/// A high-score list as the server sends it: names and scores, best first, at the same index.
/// </summary>
[System.Serializable]
public class HighScore
{
    public List<string> Names;
    public List<int> Scores;
}
