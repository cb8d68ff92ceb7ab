/*
 * Plays background music and one-shot sound effects, gated by the Music and Sound flags held in
 * player prefs, and flips those flags from the main menu buttons. The instance is found lazily in
 * the scene and cached. musicSoundOnOff updates the flag, starts or pauses music, swaps the button
 * sprite and saves the setting, so playback, icon and the saved choice stay in step.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour {

    private static SoundManager soundManagerInstance;
    private GlobalInstance _;
    public AudioClip Music;
    public AudioSource SoundEffect;
    [Header("SoundEffects")]
    public AudioClip ConfirmButtonSound;
    public AudioClip DeclineButtonSound;
    /// <summary>
    /// Searches the scene only while nothing is cached; logs and returns null when no SoundManager
    /// exists.
    /// </summary>
    public static SoundManager Instance()
    {
        if (!soundManagerInstance)
        {
            soundManagerInstance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
            if (!soundManagerInstance)
            {
                Debug.Log("There needs to be one active SoundManager script on a GameObject in your scene");
            }
        }
        return soundManagerInstance;
    }

    void Awake () {
        _ = GlobalInstance.Instance();
    }
	
    void Start()
    {
        PlayMusic();
    }

    public void PlayMusicWithDelay()
    {
        // Calls PlayMusic by name after four seconds, so renaming that method would silently stop
        // this call from working.
        Invoke("PlayMusic", 4f);
    }
    public void PlayMusic()
    {
        if (_.playerPrefInstance.Music.sbool) {
            AudioSource audio = GetComponent<AudioSource>();
            audio.clip = Music;
            audio.Play();
        }
    }
    public void StopMusic()
    {
        {
            AudioSource audio = GetComponent<AudioSource>();
            audio.clip = Music;
            audio.Pause();
        }
    }
    public void PlaySoundEffect(string nameOfSound)
    {
        if (_.playerPrefInstance.Sound.sbool) {
            // Loads the clip from Resources on every call, so nameOfSound must match an asset path
            // under the Sound folder.
            AudioClip clip = Resources.Load<AudioClip>("Sound/" + nameOfSound);
            SoundEffect.PlayOneShot(clip);
        }
    }
    public void musicSoundOnOff(MusicType type)
    {
        if (type == MusicType.Music)
        {
            if (_.playerPrefInstance.Music.sbool)
            {
                _.playerPrefInstance.Music.sbool = false;
                soundManagerInstance.StopMusic();
                _.mainMenuPanelInstance.MainMenuMusicButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("Buttons/no_music_butt");

            }
            else
            {
                _.playerPrefInstance.Music.sbool = true;
                soundManagerInstance.PlayMusic();
                _.mainMenuPanelInstance.MainMenuMusicButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("Buttons/music_butt");
            }
            // Saved only after the flag has changed, so the stored value is the new state.
            _.playerPrefInstance.SaveData(PlayerPrefsType.MusicOnOff);
        }

        else if (type == MusicType.SoundEffect)
        {
            // Sound effects need no immediate playback change, because PlaySoundEffect reads the
            // flag on each call.
            if (_.playerPrefInstance.Sound.sbool)
            {
                _.mainMenuPanelInstance.MainMenuSoundButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("Buttons/no_sound_butt");
                _.playerPrefInstance.Sound.sbool = false;
            }
            else
            {
                _.mainMenuPanelInstance.MainMenuSoundButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("Buttons/sound_butt");
                _.playerPrefInstance.Sound.sbool = true;
            }
            _.playerPrefInstance.SaveData(PlayerPrefsType.SoundOnOff);
        }
    }
}
