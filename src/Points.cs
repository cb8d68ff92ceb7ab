/*
 * Keeps the running score of a round, shows it on this object's Text, and spawns a floating "+n"
 * label for each award. SetPoint scales an award by the settings multiplier. When the total passes
 * a stage threshold, it unlocks that stage's row: it records a LockedOutputs entry, re-sets the
 * pipes in that row's first and last columns, adds time, and plays the next-stage animation and
 * sound. StartPointsMsg shows a named popup image with its sound, unless a popup or next-stage
 * animation is already playing. State is shared through GlobalInstance with the settings, pipe
 * manager, timer and sound manager.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Points : MonoBehaviour
{

    static Points pointsInstance;

    GlobalInstance _;

    public GameObject PointsPrefab;
    public GameObject PointsMsgObject;
    public GameObject NextStageObject;
    public Text extraTime;

    public int Point;

    void Awake()
    {
        _ = GlobalInstance.Instance();
    }


    /// <summary>
    /// Same lazy scene lookup as PlayerPref.Instance: it logs a message and returns null if no
    /// Points object exists.
    /// </summary>
    public static Points Instance()
    {
        if (!pointsInstance)
        {
            pointsInstance = FindObjectOfType(typeof(Points)) as Points;
            if (!pointsInstance)
            {
                Debug.Log("There needs to be one active Points script on a GameObject in your scene");
            }
        }

        return pointsInstance;
    }

    

    public void resetMultiplier()
    {
    }

    /// <summary>
    /// Returns true if this call unlocked a stage. Example: with _point 10, normalMultiplier 1.5
    /// and multiplier 2, the award is 30. Convert.ToInt32 rounds a fractional result to the nearest
    /// integer, sending ties to even, so 2.5 becomes 2. A _point of zero or less adds nothing but
    /// still shows "+0" and runs the stage checks.
    /// </summary>
    public bool SetPoint(int _point, float multiplier = 1f)
    {

        bool IsAdded = false;
        int points = 0;
        if (_point > 0)
        {
           
                points = Convert.ToInt32(_point * _.settingsInstance.normalMultiplier * multiplier);
           
        }

        Point = Point + points;

        // nastavuju text na canvasu
        Text t = gameObject.GetComponent<Text>();
        t.text = Point.ToString();

        GameObject msg = Instantiate(PointsPrefab);

        // worldPositionStays is false, so the anchored position set below is relative to the new
        // parent.
        msg.transform.SetParent(this.transform.parent, false);

        // The int overload of Random.Range excludes its maximum, giving offsets -50 to 49; the
        // float overload gives a tilt from -12 to 12 degrees.
        int xOffset = UnityEngine.Random.Range(-50, 50);
        float zrot = UnityEngine.Random.Range(-12f, 12f);

        msg.GetComponent<RectTransform>().anchoredPosition = new Vector2(xOffset, 59);
        msg.transform.rotation = Quaternion.Euler(0, 0, zrot);
        msg.GetComponentInChildren<Text>().text = "+" + points.ToString();


        // Each stage unlocks once, because its threshold value is looked up among the recorded
        // LockedOutputs points. The comparison is strict, so a score equal to the threshold does
        // not unlock it.
        if (Point > _.settingsInstance.ScoreTo2Lvl)
        {
            if (!_.pipeManagerInstance.lockedOutputs.Select(a => a.Points).Contains(_.settingsInstance.ScoreTo2Lvl))
            {
                _.pipeManagerInstance.lockedOutputs.Add(new LockedOutputs { Points = _.settingsInstance.ScoreTo2Lvl, Row = 2, Column = null });
                _.pipeManagerInstance.AllPipes.FirstOrDefault(a => a.y == 2 && a.x == 1).SetInputAndOutput();
                _.pipeManagerInstance.AllPipes.FirstOrDefault(a => a.y == 2 && a.x == _.settingsInstance.Columns).SetInputAndOutput();

                _.timerInstance.IncraseTimer(_.settingsInstance.TimeTo2Lvl);
                NextStageObject.SetActive(true);
                NextStageObject.GetComponent<Animator>().SetBool("isNextStage", true);
                _.soundManagerInstance.PlaySoundEffect("next stage_2");
                extraTime.text = "Time: +" + _.settingsInstance.TimeTo2Lvl;
                IsAdded = true;
            }

        }
        // IsAdded lets at most one stage unlock per call. With thresholds of 100 and 200, a jump
        // from 90 to 210 unlocks row 2 now, and row 3 on the next SetPoint call.
        if (!IsAdded && Point > _.settingsInstance.ScoreTo3Lvl)
        {
            if (!_.pipeManagerInstance.lockedOutputs.Select(a => a.Points).Contains(_.settingsInstance.ScoreTo3Lvl))
            {
                _.pipeManagerInstance.lockedOutputs.Add(new LockedOutputs { Points = _.settingsInstance.ScoreTo3Lvl, Row = 3, Column = null });
                _.pipeManagerInstance.AllPipes.FirstOrDefault(a => a.y == 3 && a.x == 1).SetInputAndOutput();
                _.pipeManagerInstance.AllPipes.FirstOrDefault(a => a.y == 3 && a.x == _.settingsInstance.Columns).SetInputAndOutput();

                _.timerInstance.IncraseTimer(_.settingsInstance.TimeTo3Lvl);
                NextStageObject.SetActive(true);
                NextStageObject.GetComponent<Animator>().SetBool("isNextStage", true);
                _.soundManagerInstance.PlaySoundEffect("next stage_2");
                extraTime.text = "Time: +" + _.settingsInstance.TimeTo3Lvl;
                IsAdded = true;
            }

        }
        if (!IsAdded && Point > _.settingsInstance.ScoreTo4Lvl)
        {
            if (!_.pipeManagerInstance.lockedOutputs.Select(a => a.Points).Contains(_.settingsInstance.ScoreTo4Lvl))
            {
                _.pipeManagerInstance.lockedOutputs.Add(new LockedOutputs { Points = _.settingsInstance.ScoreTo4Lvl, Row = 4, Column = null });
                _.pipeManagerInstance.AllPipes.FirstOrDefault(a => a.y == 4 && a.x == 1).SetInputAndOutput();
                _.pipeManagerInstance.AllPipes.FirstOrDefault(a => a.y == 4 && a.x == _.settingsInstance.Columns).SetInputAndOutput();

                _.timerInstance.IncraseTimer(_.settingsInstance.TimeTo4Lvl);
                NextStageObject.SetActive(true);
                NextStageObject.GetComponent<Animator>().SetBool("isNextStage", true);
                _.soundManagerInstance.PlaySoundEffect("next stage_2");
                extraTime.text = "Time: +" + _.settingsInstance.TimeTo4Lvl;
                IsAdded = true;
            }
        }
        if (!IsAdded && Point > _.settingsInstance.ScoreTo5Lvl)
        {
            if (!_.pipeManagerInstance.lockedOutputs.Select(a => a.Points).Contains(_.settingsInstance.ScoreTo5Lvl))
            {
                _.pipeManagerInstance.lockedOutputs.Add(new LockedOutputs { Points = _.settingsInstance.ScoreTo5Lvl, Row = 5, Column = null });
                _.pipeManagerInstance.AllPipes.FirstOrDefault(a => a.y == 5 && a.x == 1).SetInputAndOutput();
                _.pipeManagerInstance.AllPipes.FirstOrDefault(a => a.y == 5 && a.x == _.settingsInstance.Columns).SetInputAndOutput();

                _.timerInstance.IncraseTimer(_.settingsInstance.TimeTo5Lvl);
                NextStageObject.SetActive(true);
                NextStageObject.GetComponent<Animator>().SetBool("isNextStage", true);
                _.soundManagerInstance.PlaySoundEffect("next stage_2");
                extraTime.text = "Time: +" + _.settingsInstance.TimeTo5Lvl;
                IsAdded = true;
            }
        }
        // The last stage follows the same pattern, for row 6.
        if (!IsAdded && Point > _.settingsInstance.ScoreTo6Lvl)
        {
            if (!_.pipeManagerInstance.lockedOutputs.Select(a => a.Points).Contains(_.settingsInstance.ScoreTo6Lvl))
            {



                _.pipeManagerInstance.lockedOutputs.Add(new LockedOutputs { Points = _.settingsInstance.ScoreTo6Lvl, Row = 6, Column = null });
                _.pipeManagerInstance.AllPipes.FirstOrDefault(a => a.y == 6 && a.x == 1).SetInputAndOutput();
                _.pipeManagerInstance.AllPipes.FirstOrDefault(a => a.y == 6 && a.x == _.settingsInstance.Columns).SetInputAndOutput();

                _.timerInstance.IncraseTimer(_.settingsInstance.TimeTo6Lvl);
                NextStageObject.SetActive(true);
                NextStageObject.GetComponent<Animator>().SetBool("isNextStage", true);
                _.soundManagerInstance.PlaySoundEffect("next stage_2");
                extraTime.text = "Time: +" + _.settingsInstance.TimeTo6Lvl;
                IsAdded = true;
            }
        }



        return IsAdded;
    }


    /// <summary>
    /// msgName serves as both the sprite path under Resources/Points and the sound effect name. The
    /// popup starts only when layer 0 of neither animator is in the MessagePop or NextStage state.
    /// </summary>
    public void StartPointsMsg(string msgName)
    {
        Animator anim = PointsMsgObject.GetComponent<Animator>();
      
       
        Animator anim2 = NextStageObject.GetComponent<Animator>();

        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("MessagePop") && !anim2.GetCurrentAnimatorStateInfo(0).IsName("NextStage") )
                {
                    PointsMsgObject.SetActive(true);
                    anim.SetBool("PlayMsgSound", true);
                     PointsMsgObject.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Points/" + msgName);
                     _.soundManagerInstance.PlaySoundEffect(msgName);
                     // Vibrates the device along with the popup on handheld platforms.
                     Handheld.Vibrate();
                    

                }
                else
                {
                    // While the popup is still showing, PlayMsgSound is cleared once
                    // normalizedTime passes 1, meaning the state has played through at least once.
                    if (anim.GetCurrentAnimatorStateInfo(0).IsName("MessagePop"))
                    {
                        if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f)
                             anim.SetBool("PlayMsgSound", false);
                        
                    }

                }

     
    }

}
