/*
 * Calls Deactivate at start unless the saved tutorial flag is set, and offers calls to hide the
 * message and to move the hand image to an anchored position.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialHighlightScript : BaseClass {

    public GameObject Message;
    public GameObject HandImage;
    GlobalInstance _;

    void Awake ()
    {
        _ = GlobalInstance.Instance();
    }
	
	void Start ()
    {
        if (!_.playerPrefInstance.isTutorial.sbool)
        {
            Deactivate();
        }
    }
    public void DeactivateMessage()
    {
        Message.gameObject.SetActive(false);
    }
    public void moveHand(Vector3 moveTo)
    {
        HandImage.GetComponent<RectTransform>().anchoredPosition = moveTo;
    }
}
