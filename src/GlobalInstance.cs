using UnityEngine;

/// <summary>
/// The scene's one holder of every singleton the scripts use. All fields are filled at the first
/// call, during the scene's Awake, while the popups that hide themselves in Start can still be
/// found.
/// </summary>
public class GlobalInstance : MonoBehaviour {

    private static GlobalInstance globalInstance;
    public GameObject minionPrefab;
    public GameObject gamePanelInstance;
    [HideInInspector]
    public Settings settingsInstance;
    [HideInInspector]
    public PlayerPref playerPrefInstance;
    [HideInInspector]
    public PipeManager pipeManagerInstance;
    [HideInInspector]
    public Points pointsInstance;
    [HideInInspector]
    public Timer timerInstance;
    [HideInInspector]
    public SoundManager soundManagerInstance;
    [HideInInspector]
    public Server serverInstance;
    [HideInInspector]
    public ScorePopup scorePopupInstance;
    [HideInInspector]
    public MessagePopup messagePopupInstance;
    [HideInInspector]
    public HighscorePopup highscorePopupInstance;
    [HideInInspector]
    public MainMenuPanel mainMenuPanelInstance;
    [HideInInspector]
    public ShakeScript shakeScriptInstance;
    [HideInInspector]
    public VideoAddScript VideoAddScriptInstance;

    public static GlobalInstance Instance()
    {
        if (!globalInstance)
        {
            globalInstance = FindObjectOfType(typeof(GlobalInstance)) as GlobalInstance;
            if (!globalInstance)
            {
                Debug.Log("There needs to be one active GlobalInstance script on a GameObject in your scene");
                return globalInstance;
            }
            globalInstance.settingsInstance = Settings.Instance();
            globalInstance.playerPrefInstance = PlayerPref.Instance();
            globalInstance.pipeManagerInstance = PipeManager.Instance();
            globalInstance.pointsInstance = Points.Instance();
            globalInstance.timerInstance = Timer.Instance();
            globalInstance.soundManagerInstance = SoundManager.Instance();
            globalInstance.serverInstance = Server.Instance();
            globalInstance.scorePopupInstance = ScorePopup.Instance();
            globalInstance.messagePopupInstance = MessagePopup.Instance();
            globalInstance.highscorePopupInstance = HighscorePopup.Instance();
            globalInstance.mainMenuPanelInstance = MainMenuPanel.Instance();
            globalInstance.shakeScriptInstance = ShakeScript.Instance();
            globalInstance.VideoAddScriptInstance = VideoAddScript.Instance();
            // Cached now, while the popup is still shown: Server opens it later by this instance.
            UsernamePopupScript.Instance();
        }
        return globalInstance;
    }
}
