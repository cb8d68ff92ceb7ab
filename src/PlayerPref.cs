/*
 * Keeps the player's local settings and progress in Unity PlayerPrefs, each under a key equal to
 * the name of its PlayerPrefsType value, with plain strings stored as they are and objects stored
 * as JsonUtility JSON. Awake loads the stored values into the public fields in a fixed order: the
 * tutorial flag and the version marker come first, so a missing marker can wipe every stored key
 * before anything else is read. Sound and music come next; profile, score, stats and high scores
 * load only when the settings say this is not the Skillz version. LoadData and SaveData mirror
 * each other case by case, and FirstServerCalls later uses the loaded values to pick which
 * requests go to the server.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class PlayerPref : MonoBehaviour
{
    /// <summary>
    /// Cached instance, filled lazily by Instance().
    /// </summary>
    static PlayerPref playerPrefsInstance;

    GlobalInstance _;

    [HideInInspector]
    public string Username;
    [HideInInspector]
    public ScoreObj TournamentScore;
    [HideInInspector]
    public string TournamentCode;
    [HideInInspector]
    public string Email;
    [HideInInspector]
    public ScoreObj Score;
    [HideInInspector]
    public SerializeBool Music;
    [HideInInspector]
    public SerializeBool Sound;
    public string UUID;
    [HideInInspector]
    public SerializeBool isTutorial;
    public bool isTutorialSet;
    public bool tutorialOnlyOnce;
    [HideInInspector]
    public SpojeniPuteviStatsObj SpojeniPuteviStats = new SpojeniPuteviStatsObj();
    [HideInInspector]
    public string Platform;
    [HideInInspector]
    public string PlatformUserId;

   

    /// <summary>
    /// Returns the cached instance, searching the scene with FindObjectOfType the first time, or
    /// again once the cached object has been destroyed, because Unity's bool check on an object
    /// treats a destroyed one as false. If no object is found, it logs a message and returns null.
    /// </summary>
    public static PlayerPref Instance()
    {
        if (!playerPrefsInstance)
        {
            playerPrefsInstance = FindObjectOfType(typeof(PlayerPref)) as PlayerPref;
            if (!playerPrefsInstance)
            {
                Debug.Log("There needs to be one active PlayerPref script on a GameObject in your scene");
            }
        }

        return playerPrefsInstance;
    }

    void Awake()
    {
        _ = GlobalInstance.Instance();
        // Uses a fixed id whenever the device reports an empty identifier, so UUID is never empty.
        UUID = string.IsNullOrEmpty(SystemInfo.deviceUniqueIdentifier) ? "123" : SystemInfo.deviceUniqueIdentifier;
        // Tutorial2 must load before Version5. If Version5 then finds no marker and wipes
        // everything, its reload of Tutorial2 finds an empty key but isTutorialSet is already
        // true, so it re-saves the flag read just before the wipe instead of resetting it to true.
        LoadData(PlayerPrefsType.Tutorial2);
        LoadData(PlayerPrefsType.Version5);
        LoadData(PlayerPrefsType.SoundOnOff);
        LoadData(PlayerPrefsType.MusicOnOff);
        // In the Skillz version none of these keys are read, so Username, Score, Platform,
        // PlatformUserId and the tournament fields keep their inspector or default values.
        if (!_.settingsInstance.isSkillzVersion)
        {
            LoadData(PlayerPrefsType.Username);
            LoadData(PlayerPrefsType.Score);
            LoadData(PlayerPrefsType.Platform);
            LoadData(PlayerPrefsType.PlatformUserId);
            LoadData(PlayerPrefsType.HighscoreList);
            LoadData(PlayerPrefsType.SpojeniPuteviStats);
            // The tournament fields are read only while the fair play button exists and is active;
            // otherwise TournamentScore stays unset. FirstServerCalls tests the same condition
            // before it touches TournamentScore.
            if (_.mainMenuPanelInstance.FairButtonPlay != null && _.mainMenuPanelInstance.FairButtonPlay.IsActive())
            {
                LoadData(PlayerPrefsType.TournamentScore);
                LoadData(PlayerPrefsType.Email);
                LoadData(PlayerPrefsType.TournamentCode);
            }
            

        }


    }

    // Start is called before the first frame update
    void Start()
    {
       
    }

    /// <summary>
    /// Queues the first requests to the server using the loaded values: the general high score
    /// fetch always goes first. The tournament requests follow only under the same button condition
    /// as in Awake. A score upload is sent only when it is not marked uploaded, a username exists
    /// and the score is above zero.
    /// </summary>
    public void FirstServerCalls()
    {
        _.serverInstance.SendToServer(ServerFunctions.GetHighScore);

        if (_.mainMenuPanelInstance.FairButtonPlay != null && _.mainMenuPanelInstance.FairButtonPlay.IsActive())
        {
            _.serverInstance.SendToServer(ServerFunctions.GetTournamentHighScore);

            if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(TournamentCode))
            {
                _.serverInstance.SendToServer(ServerFunctions.CheckVerificationCode, TournamentCode);
            }

            if(!TournamentScore.isUploaded && !string.IsNullOrEmpty(Username) && TournamentScore.Score > 0)
            {
                string tourn;
                // A TournamentId of 0 is sent as an empty string, and any other id as its decimal
                // text; for example, 7 is sent as "7".
                if (TournamentScore.TournamentId == 0)
                {
                    tourn = string.Empty;
                }else
                {
                    tourn = TournamentScore.TournamentId.ToString();
                }
                _.serverInstance.SendToServer(ServerFunctions.UpdateHighscore2, TournamentScore.Score.ToString(), tourn);
            }
            
        }

        if (!Score.isUploaded && !string.IsNullOrEmpty(Username) && Score.Score > 0)
        {
            _.serverInstance.SendToServer(ServerFunctions.UpdateHighscore2,Score.Score.ToString(), string.Empty);
        }
    }

    /// <summary>
    /// Reads the key named after ppt. For plain string fields, an empty or missing value leaves the
    /// field as it was; the object cases instead fill in defaults, and the sound and music cases
    /// also update the main menu button sprite to match.
    /// </summary>
    public void LoadData(PlayerPrefsType ppt)
    {

        switch (ppt)
        {
            case PlayerPrefsType.Username:
                string data = PlayerPrefs.GetString(PlayerPrefsType.Username.ToString());

                if (!string.IsNullOrEmpty(data))
                {
                    Username = data;
                }
                Debug.Log(" ######################### LoadData User je " + Username + " ######################### ");

                break;

            case PlayerPrefsType.Score:

                // Score is always replaced with a fresh object first. A stored score is marked not
                // uploaded and saved back, so every launch that has a stored score offers it to
                // FirstServerCalls again. With nothing stored, the score is 0 and marked uploaded,
                // so nothing is sent.
                Score = new ScoreObj();

                string data2 = PlayerPrefs.GetString(PlayerPrefsType.Score.ToString());

                if (!string.IsNullOrEmpty(data2))
                {
                    Score = JsonUtility.FromJson<ScoreObj>(data2);
                    Score.isUploaded = false;
                    SaveData(PlayerPrefsType.Score);
                }
                else
                {
                    Score.Score = 0;
                    Score.isUploaded = true;
                }

                break;

            case PlayerPrefsType.TournamentScore:

                TournamentScore = new ScoreObj();

                string data3 = PlayerPrefs.GetString(PlayerPrefsType.TournamentScore.ToString());

                if (!string.IsNullOrEmpty(data3))
                {
                    // Unlike Score, a stored tournament score keeps its saved isUploaded flag.
                    TournamentScore = JsonUtility.FromJson<ScoreObj>(data3);
                }
                else
                {
                    TournamentScore.Score = 0;
                    TournamentScore.isUploaded = true;
                }

                break;

            case PlayerPrefsType.TournamentCode:
                string data5 = PlayerPrefs.GetString(PlayerPrefsType.TournamentCode.ToString());

                if (!string.IsNullOrEmpty(data5))
                {
                    TournamentCode = data5;
                }

                break;

            case PlayerPrefsType.Email:
                string data6 = PlayerPrefs.GetString(PlayerPrefsType.Email.ToString());

                if (!string.IsNullOrEmpty(data6))
                {
                    Email = data6;
                }

                break;

            case PlayerPrefsType.SoundOnOff:
                string data7 = PlayerPrefs.GetString(PlayerPrefsType.SoundOnOff.ToString());

                if (!string.IsNullOrEmpty(data7))
                {
                   // The stored sound flag chooses the button sprite: true shows the sound-on
                   // image and false shows the muted one.
                   Sound = JsonUtility.FromJson<SerializeBool>(data7);
                    if (Sound.sbool)
                    {
                        _.mainMenuPanelInstance.MainMenuSoundButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("Buttons/sound_butt");
                    }
                    else
{
                        _.mainMenuPanelInstance.MainMenuSoundButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("Buttons/no_sound_butt");
                    }


                }
                else
                {
                    // With no stored setting, sound defaults to on. The default is not saved here.
                    Sound=new SerializeBool();
                    Sound.sbool = true;
                    _.mainMenuPanelInstance.MainMenuSoundButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("Buttons/sound_butt");
                }

                break;

            case PlayerPrefsType.MusicOnOff:
                string data8 = PlayerPrefs.GetString(PlayerPrefsType.MusicOnOff.ToString());

                if (!string.IsNullOrEmpty(data8))
                {
                    // Music mirrors the sound case, using the music sprites.
                    Music = JsonUtility.FromJson<SerializeBool>(data8);
                    if (Music.sbool)
                    {
                        _.mainMenuPanelInstance.MainMenuMusicButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("Buttons/music_butt");
                    }else
                    {
                        _.mainMenuPanelInstance.MainMenuMusicButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("Buttons/no_music_butt");
                    }
                }
                else
                {
                    Music = new SerializeBool();
                    Music.sbool = true;
                    _.mainMenuPanelInstance.MainMenuMusicButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("Buttons/music_butt");
                }

                break;

            case PlayerPrefsType.SpojeniPuteviStats:
                string data9 = PlayerPrefs.GetString(PlayerPrefsType.SpojeniPuteviStats.ToString());

                if (!string.IsNullOrEmpty(data9))
                {
                    // Stored stats replace the whole object, including the lists and the game
                    // count.
                    SpojeniPuteviStats = JsonUtility.FromJson<SpojeniPuteviStatsObj>(data9);
                }
                else
                {
                    // With no stored stats, the default has zeroed counters (keys 2 to 42) and
                    // zeroed levels (keys 1 to 6), is marked uploaded, and is not saved until
                    // SaveData is called for it.
                    SpojeniPuteviStats = new SpojeniPuteviStatsObj();
                    SpojeniPuteviStats.isUploaded = true;
                    SpojeniPuteviStats.SpojeniPutevi = SpojeniPuteviList();
                    SpojeniPuteviStats.Lvl = LevelList();
                    SpojeniPuteviStats.numberofplayedgames = 0;
                }

                break;

            case PlayerPrefsType.Version5:
                string version = PlayerPrefs.GetString(PlayerPrefsType.Version5.ToString());

                // A missing marker clears every PlayerPrefs key and then writes the marker, so the
                // wipe happens once per install. It then calls LoadData for Tutorial2 to re-save
                // the tutorial flag. The Tutorial2 case never calls Version5, so this recursion
                // stops after one level.
                if (string.IsNullOrEmpty(version))
                {
                    PlayerPrefs.DeleteAll();
                    SaveData(PlayerPrefsType.Version5);
                    LoadData(PlayerPrefsType.Tutorial2);

                }

                break;
            case PlayerPrefsType.Tutorial2:
                string data12 = PlayerPrefs.GetString(PlayerPrefsType.Tutorial2.ToString());

                if (!string.IsNullOrEmpty(data12))
                {
                    isTutorial = JsonUtility.FromJson<SerializeBool>(data12);
                    isTutorialSet = true;
                }
                else
                {

                    // This branch is reached after a wipe, or when the key was never written; only
                    // in the second case does the flag default to true.
                    if (isTutorialSet)
                    {
                        SaveData(PlayerPrefsType.Tutorial2);
                    }
                    else
                    {
                        isTutorial = new SerializeBool();
                        isTutorial.sbool = true;
                        isTutorialSet = true;
                        SaveData(PlayerPrefsType.Tutorial2);
                    }
                   
                }
                break;
            case PlayerPrefsType.Platform:
                string data10 = PlayerPrefs.GetString(PlayerPrefsType.Platform.ToString());

                if (!string.IsNullOrEmpty(data10))
                {
                    Platform = data10;
                }

                break;

            case PlayerPrefsType.PlatformUserId:
                string data11 = PlayerPrefs.GetString(PlayerPrefsType.PlatformUserId.ToString());

                if (!string.IsNullOrEmpty(data11))
                {
                    PlatformUserId = data11;
                }

                break;
            case PlayerPrefsType.HighscoreList:
                string data13 = PlayerPrefs.GetString(PlayerPrefsType.HighscoreList.ToString());
                if (!string.IsNullOrEmpty(data13))
                {
                    // The popup's high score list is replaced only when a stored copy exists.
                    _.highscorePopupInstance.LoadedData = JsonUtility.FromJson<HighScore>(data13);
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Builds 41 entries with keys 2 to 42, each with value 0.
    /// </summary>
    public List<Dict> SpojeniPuteviList()
    {
        List<Dict> points = new List<Dict>();
        for (int i = 2; i < 43; i++)
        {
            points.Add(new Dict
            {
                Key = i,
                Value = 0
            });
        }
        return points;
    }
    /// <summary>
    /// Builds 6 entries with keys 1 to 6, each with value 0.
    /// </summary>
    public List<Dict> LevelList()
    {
        List<Dict> points = new List<Dict>();
        for (int i = 1; i < 7; i++)
        {
            points.Add(new Dict
            {
                Key = i,
                Value = 0
            });
        }
        return points;
    }

    /// <summary>
    /// Writes the current field value under the enum name. Nothing here calls PlayerPrefs.Save, so
    /// the write reaches disk only when Unity flushes its preferences.
    /// </summary>
    internal void SaveData(PlayerPrefsType ppt)
    {
        switch (ppt)
        {
            case PlayerPrefsType.Username:
                PlayerPrefs.SetString(ppt.ToString(), Username);
                break;
            case PlayerPrefsType.Score:
                PlayerPrefs.SetString(ppt.ToString(), JsonUtility.ToJson(Score));
                break;
            case PlayerPrefsType.TournamentScore:
                PlayerPrefs.SetString(ppt.ToString(), JsonUtility.ToJson(TournamentScore));
                break;
            case PlayerPrefsType.TournamentCode:
                PlayerPrefs.SetString(ppt.ToString(), TournamentCode);
                break;
            case PlayerPrefsType.Email:
                PlayerPrefs.SetString(ppt.ToString(), Email);
                break;
            case PlayerPrefsType.MusicOnOff:
                PlayerPrefs.SetString(ppt.ToString(), JsonUtility.ToJson(Music));
                break;
            case PlayerPrefsType.SoundOnOff:
                PlayerPrefs.SetString(ppt.ToString(), JsonUtility.ToJson(Sound));
                break;
            case PlayerPrefsType.SpojeniPuteviStats:
                PlayerPrefs.SetString(ppt.ToString(), JsonUtility.ToJson(SpojeniPuteviStats));
                break;
            case PlayerPrefsType.Version5:
                // LoadData only checks that this marker is non-empty; its text is never compared.
                PlayerPrefs.SetString(ppt.ToString(), "SAMPLE-STUDIO");
                break;
            case PlayerPrefsType.Tutorial2:
                PlayerPrefs.SetString(ppt.ToString(), JsonUtility.ToJson(isTutorial));
                break;

            case PlayerPrefsType.Platform:
                PlayerPrefs.SetString(ppt.ToString(), Platform);
                break;

            case PlayerPrefsType.PlatformUserId:
                PlayerPrefs.SetString(ppt.ToString(), PlatformUserId);
                break;
            case PlayerPrefsType.HighscoreList:
                // Serializes whatever high score data the popup currently holds.
                PlayerPrefs.SetString(ppt.ToString(), JsonUtility.ToJson(_.highscorePopupInstance.LoadedData));
                break;

            default:
                break;
        }

    }

   
}
