using System.Collections.Generic;

/// <summary>
/// Stats sent to the server: scored chains by length, finished games by level, and games played.
/// </summary>
[System.Serializable]
public class SpojeniPuteviStatsObj
{
    public List<Dict> SpojeniPutevi;
    public List<Dict> Lvl;
    public int numberofplayedgames;
    public bool isUploaded;
}
