/*
 * Popup that hides itself at Start and, when shown, first sets its text from MsgType.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the message that MsgType names.
/// </summary>
public class MessagePopup : BaseClass {

    private static MessagePopup messagePopupInstance;
    public InfoMsgType MsgType;
    public Text MessageText;

    public static MessagePopup Instance()
    {
        if (!messagePopupInstance)
        {
            // Found once and cached; null, with a log line, when the scene has none.
            messagePopupInstance = FindObjectOfType(typeof(MessagePopup)) as MessagePopup;
            if (!messagePopupInstance)
            {
                Debug.Log("There needs to be one active MessagePopup script on a GameObject in your scene");
            }
        }
        return messagePopupInstance;
    }

    void Start()
    {
        Deactivate();
    }

    /// <summary>
    /// Callers set MsgType before Activate, as Server does for its errors.
    /// </summary>
    public override void Activate()
    {
        // A MsgType with no case here leaves the previous text in place.
        switch (MsgType)
        {
            case InfoMsgType.NoInternetMsg:
                MessageText.text = "No internet connection!";
                break;
            case InfoMsgType.InvalidCodeMsg:
                MessageText.text = "Invalid tournament code!";
                break;
            case InfoMsgType.ThxSurvey:
                MessageText.text = "Thank you for watching! +20 seconds";
                break;
        }
        // Shown only after the text is set.
        base.Activate();
    }
}
