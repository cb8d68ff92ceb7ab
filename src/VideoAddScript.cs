/*
 * Popup shown when the round clock runs out, letting the player trade a rewarded video for 20 more
 * seconds or decline. With ads on and the isSkillzVersion flag off, confirm shows a Chartboost
 * rewarded video and its completion event grants the time; otherwise confirm grants it at once.
 * Declining, and each path that grants time, clears the timer's timerStopped flag that the
 * countdown waits on, then hides the popup.
 */
using ChartboostSDK;
using UnityEngine;
using UnityEngine.UI;

public class VideoAddScript : MonoBehaviour
{

    private static VideoAddScript videoaddScriptInstance;
    private GlobalInstance _;


    public Button ConfirmButton;
    public Button CancelButton;

    public Text Description;

    public Image VideoImage;

    private string appDeveloperKey;

    private bool debugMode = true;

    private bool customMode = false;

    private int indPadding = 10;

    public static VideoAddScript Instance()
    {
        if (!videoaddScriptInstance)
        {
            videoaddScriptInstance = FindObjectOfType(typeof(VideoAddScript)) as VideoAddScript;
            if (!videoaddScriptInstance)
            {
                Debug.Log("There needs to be one active VideoAddScript script on a GameObject in your scene");
            }
        }
        return videoaddScriptInstance;
    }

    void Start()
    {
        _ = GlobalInstance.Instance();
        CancelButton.onClick.AddListener(closeOnButton);
        ConfirmButton.onClick.AddListener(ConfirmAndPlayVideo);
        // The reward handler is subscribed only when ads can show; the unsubscribe in OnDestroy
        // runs either way, which has no effect for a handler never added.
        if (!MivatroSettings.NoAds && !_.settingsInstance.isSkillzVersion)
        {
            Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;

        }

        Deactivate();
    }

    void OnDestroy()
    {
        Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
    }

    void didCompleteRewardedVideo(CBLocation location, int reward)
    {
        _.messagePopupInstance.MsgType = InfoMsgType.ThxSurvey;
        _.messagePopupInstance.Activate();
        // The video earns the same 20 seconds as the no-ads grant, and the round goes on.
        _.timerInstance.timerStopped = false;
        // Clearing timerStopped and adding time in the same frame lets the countdown see the
        // longer duration as soon as it stops waiting.
        _.timerInstance.IncraseTimer(20);
        Deactivate();

    }


    private void closeOnButton()
    {
        // Declining adds no time, so the countdown finds time still out and ends the round.
        _.timerInstance.timerStopped = false;
        Deactivate();
    }

    private void ConfirmAndPlayVideo()
    {
        if (!MivatroSettings.NoAds && !_.settingsInstance.isSkillzVersion)
        {
            Chartboost.showRewardedVideo(CBLocation.Default);
        }        
        else
        {
            _.timerInstance.timerStopped = false;
            _.timerInstance.IncraseTimer(20);
            Deactivate();
        }
    }

    void OnGUI()
    {
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
