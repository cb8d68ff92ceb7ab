/*
 * Popup for entering a username: confirm sends names longer than two characters to the server for
 * checking, shorter ones show an error, and cancel hides the popup. It opens only while a pipe
 * manager exists and no game is running, either at once or after a delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class UsernamePopupScript : MonoBehaviour {

    private static UsernamePopupScript usernamePopupInstance;
    private GlobalInstance _;
    public Text Username;
    public Button confirm;
    public Button cancelButton;
    public Text ErrorMessage;

    public static UsernamePopupScript Instance()
    {
        if (!usernamePopupInstance)
        {
            usernamePopupInstance = FindObjectOfType(typeof(UsernamePopupScript)) as UsernamePopupScript;
            if (!usernamePopupInstance)
            {
                Debug.Log("There needs to be one active UsernamePopupScript script on a GameObject in your scene");
            }
        }
        return usernamePopupInstance;
    }

    void Awake()
    {
        _ = GlobalInstance.Instance();
    }

    // Use this for initialization
    void Start () {
        confirm.onClick.AddListener(confirmButtonMethod);
        cancelButton.onClick.AddListener(Deactivate);
        Deactivate();
	}

    private void confirmButtonMethod()
    {
        // Length counts the characters in the Text, so three characters such as "abc" is the
        // shortest name sent.
        if (Username.text.Length > 2)
        {
            _.serverInstance.SendToServer(ServerFunctions.CheckUsername2, Username.text, null, null);
        }
        else
        {
            usernamePopupInstance.ErrorMessage.text = "Username is too short!";
            usernamePopupInstance.ErrorMessage.gameObject.SetActive(true);
        }
    }

    public void Activate()
    {
        if (_.pipeManagerInstance != null && !_.pipeManagerInstance.isGameStarted)
        {
            gameObject.SetActive(true);
        }
    }

    public void ActivateWithDelay(float time)
    {
        // Invoke calls Activate by name after the delay, so the game-state check runs at that
        // later moment.
        Invoke("Activate", time);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
