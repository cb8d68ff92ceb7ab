/*
 * Holds the game's tuning numbers as fields that can be set on the component in the scene, and
 * hands out one shared instance. Instance finds that instance in the scene on its first call and
 * keeps it for later calls.
 */
using UnityEngine;

/// <summary>
/// The game's tuning values: board size, round length, pipe type shares, scoring and levels.
/// </summary>
public class Settings : MonoBehaviour {

    /// <summary>
    /// Unity's bool test on a destroyed object gives false, so after the instance is destroyed,
    /// Instance searches the scene again.
    /// </summary>
    private static Settings settingsInstance;
    public int Rows = 6;
    public int Columns = 5;
    public int StartTimeSeconds = 60;
    [Header("Share of each pipe type on the board, in percent")]
    public int percentagePipeI = 30;
    public int percentagePipeV = 30;
    public int percentagePipeT = 25;
    public int percentagePipeX = 15;
    [Header("Points for each tile of a chain, and the chain lengths of the messages")]
    public int normalMultiplier = 10;
    public int wonderful = 5;
    public int mindblowing = 8;
    public int legendary = 11;
    [Header("Score to pass for each level, and the seconds it adds")]
    public int ScoreTo2Lvl = 100;
    public int ScoreTo3Lvl = 250;
    public int ScoreTo4Lvl = 450;
    public int ScoreTo5Lvl = 700;
    public int ScoreTo6Lvl = 1000;
    public int TimeTo2Lvl = 10;
    public int TimeTo3Lvl = 10;
    public int TimeTo4Lvl = 15;
    public int TimeTo5Lvl = 15;
    public int TimeTo6Lvl = 20;
    public bool isSkillzVersion = false;

    public static Settings Instance()
    {
        if (!settingsInstance)
        {
            settingsInstance = FindObjectOfType(typeof(Settings)) as Settings;
            if (!settingsInstance)
            {
                // Nothing is created here, so Instance returns null and the next call searches
                // again.
                Debug.Log("There needs to be one active Settings script on a GameObject in your scene");
            }
        }
        return settingsInstance;
    }
}
