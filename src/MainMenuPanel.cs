/*
 * Main-menu component that fetches the shared GlobalInstance on Awake and, on Start, wires the
 * music and sound buttons to toggle their sound type.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuPanel : MonoBehaviour {

    private static MainMenuPanel mainMenuPanelInstance;
    private GlobalInstance _;
    public Button FairButtonPlay;
    public Button MainMenuMusicButton;
    public Button MainMenuSoundButton;

    /// <summary>
    /// Looks the panel up once and caches it; with none in the scene it logs and returns null.
    /// </summary>
    public static MainMenuPanel Instance()
    {
        if (!mainMenuPanelInstance)
        {
            mainMenuPanelInstance = FindObjectOfType(typeof(MainMenuPanel)) as MainMenuPanel;
            if (!mainMenuPanelInstance)
            {
                Debug.Log("There needs to be one active MainMenuPanel script on a GameObject in your scene");
            }
        }
        return mainMenuPanelInstance;
    }

    void Awake()
    {
        // Fetched in Awake, so the listeners added in Start can reach the SoundManager.
        _ = GlobalInstance.Instance();
    }

    void Start()
    {
        // An enum argument can't be wired in the scene, so the sound buttons are wired here.
        MainMenuMusicButton.onClick.AddListener(() => _.soundManagerInstance.musicSoundOnOff(MusicType.Music));
        MainMenuSoundButton.onClick.AddListener(() => _.soundManagerInstance.musicSoundOnOff(MusicType.SoundEffect));
    }
}
