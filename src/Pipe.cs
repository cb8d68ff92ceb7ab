/*
 * A grid tile that the player rotates by tapping, which then updates which sides its lines reach
 * and repositions the road images on the grid edge. OnPointerDown gates rotation on the tile's own
 * animation flag, isBlocked, the static BlockRotate and the pipe manager's slidingTiles and
 * vanishingTiles counters, and also drives a two-step tutorial. When the RotationAndScale
 * coroutine ends, RotateValues shifts every side number in MatchBorders, SetInputAndOutput
 * recomputes BorderTypes for edge tiles and moves the OutputScript roads of the same x and y, and
 * then TraziPuteve runs on the pipe manager. DestroyThisPipe counts down vanishingTiles and, at
 * zero, asks the manager for new tiles and sets trazenjePutaEnabled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Pipe : MonoBehaviour, IPointerDownHandler
{
    GlobalInstance _;

    /// <summary>
    /// Indexed as 0 top, 1 right, 2 bottom, 3 left, matching side numbers 1 to 4 in MatchBorders
    /// minus one.
    /// </summary>
    [SerializeField]
    //Borders which can be Output/Input/None
    public List<BorderType> BorderTypes;
    public int Id;
    public int x;
    public int y;
    public int brojSpojenihSusjeda;
    public List<int> SpojeniSusjedi;

    public PipeType Type;
    /// <summary>
    /// Degrees per tap; RotateValues assumes each finished animation is exactly one quarter turn.
    /// </summary>
    private float Rotation = 90;

    /// <summary>
    /// Static, so it is shared by every Pipe; while true no tile rotates on tap.
    /// </summary>
    public static bool BlockRotate = false;

    //Matches lines of pipe to the sides of the pipe - each sublist represents a group of borders
    [SerializeField]
    public List<ListWrapper> MatchBorders;
    /// <summary>
    /// True while RotationAndScale runs, so taps during an animation are ignored.
    /// </summary>
    private bool RotateAnimation = false;
    /// <summary>
    /// Per-tile tap lock; the tutorial sets and clears it to force the order of taps.
    /// </summary>
    public bool isBlocked = false;

    void Awake()
    {
        _ = GlobalInstance.Instance();

    }
    void Start()
    {
        
    }
    public void Rotate()
    {
        StartCoroutine(RotationAndScale(Rotation));
    }
    /// <summary>
    /// A positive z rotation of 90 turns each side one step counterclockwise, so each number drops
    /// by one and 1 wraps to 4: a line joining {2, 4} (right, left) becomes {1, 3} (top, bottom).
    /// </summary>
    public void RotateValues()
    {
        foreach (var borders in MatchBorders)
        {
            for (int i = 0; i < borders.List.Count; i++)
            {
                borders.List[i] -= 1;
                if (borders.List[i] == 0)
                    borders.List[i] = 4;
            }
        }
        SetInputAndOutput();
    }

    public void SetInputAndOutput()
    {

        List<PositionScreen> outputsForSetOutput = new List<PositionScreen>();
        bool imaInputZaSusjede = false;
        bool imaDodatneBlokade = false;

        // Only four-sided tiles are recomputed; all sides start as None so values from the
        // previous orientation do not survive.
        if (BorderTypes.Count == 4)
        {

            BorderTypes[0] = BorderType.None;
            BorderTypes[1] = BorderType.None;
            BorderTypes[2] = BorderType.None;
            BorderTypes[3] = BorderType.None;

            //Set left border!!!

            if (x == 1)
            {
                // Only the first group in MatchBorders is checked; e.g. a tile at x == 1 whose
                // first group contains 4 gets an Output on its left.
                if (MatchBorders[0].List.Contains(4))
                {
                    BorderTypes[3] = BorderType.Output;
                    outputsForSetOutput.Add(PositionScreen.Left);
                    imaInputZaSusjede = true;
                }
            }

            //Set right border!!!

            if (x == _.settingsInstance.Columns)
            {
                if (MatchBorders[0].List.Contains(2))
                {
                    BorderTypes[1] = BorderType.Output;
                    outputsForSetOutput.Add(PositionScreen.Right);
                    imaInputZaSusjede = true;
                }
            }

            //Set bottom border!!!
            if (y == 1)
            {
                // The bottom edge is marked Input, unlike the other edges, which are marked
                // Output.
                if (MatchBorders[0].List.Contains(3))
                {
                    BorderTypes[2] = BorderType.Input;
                    outputsForSetOutput.Add(PositionScreen.Bottom);
                    imaInputZaSusjede = true;
                }
            }
            //Top
            if (y == _.settingsInstance.Rows)
            {
                if (MatchBorders[0].List.Contains(1))
                {
                    BorderTypes[0] = BorderType.Output;
                    outputsForSetOutput.Add(PositionScreen.Top);
                    imaInputZaSusjede = true;
                }
            }

            //vodoravni prvi red
            if (y == 1)
            {
                // Bottom-row tiles never keep or connect left or right borders, and this also arms
                // the rockfall check below.
                BorderTypes[1] = BorderType.None;
                BorderTypes[3] = BorderType.None;
                outputsForSetOutput.Remove(PositionScreen.Left);
                outputsForSetOutput.Remove(PositionScreen.Right);
                imaDodatneBlokade = true;
            }

            //blokadeeee redak
            foreach (var blokada in _.pipeManagerInstance.lockedOutputs)
            {
                // A row-only entry clears left and right and arms the rockfall check; a
                // column-only entry clears just the top and does not arm it; an entry with both
                // clears top, left and right and arms it; continue stops later tests for that
                // entry.
                if (blokada.Column == null && blokada.Row != null && blokada.Row == y)
                {
                    BorderTypes[1] = BorderType.None;
                    BorderTypes[3] = BorderType.None;
                    outputsForSetOutput.Remove(PositionScreen.Left);
                    outputsForSetOutput.Remove(PositionScreen.Right);
                    imaDodatneBlokade = true;
                    continue;
                }
                if (blokada.Column != null && blokada.Column == x && blokada.Row == null)
                {
                    BorderTypes[0] = BorderType.None;
              
                    outputsForSetOutput.Remove(PositionScreen.Top);
                    continue;
                }
                if (blokada.Column != null && blokada.Column == x && blokada.Row != null && blokada.Row == y)
                {
                    BorderTypes[0] = BorderType.None;
                    BorderTypes[1] = BorderType.None;
                    BorderTypes[3] = BorderType.None;
                    outputsForSetOutput.Remove(PositionScreen.Left);
                    outputsForSetOutput.Remove(PositionScreen.Right);
                    outputsForSetOutput.Remove(PositionScreen.Top);
                    imaDodatneBlokade = true;
                    continue;
                }
            }
        }

        //ako ima input, connect odnosno promijeni rotaciju puta
        var outputScripts = _.pipeManagerInstance.PlayArea.GetComponentsInChildren<OutputScript>();
        // Only non-animated roads of this tile are reset and reconnected, so the animated block
        // images are left alone here.
        var putevi = outputScripts.Where(a => a.x == this.x && a.y == this.y && a.pathType == OutputType.Road && a.HasAnimator == false).ToList();
        foreach (var put in putevi)
        {
            if (put != null)
            {
                put.ResetPath();
            }
            // Each road first returns to its start, then is connected only if its side survived
            // the lock removals above.
            if (imaInputZaSusjede == true && outputsForSetOutput.Contains(put.OutputPosition))
            {
                if (y == 1 || x == 1 || x == _.settingsInstance.Columns || y == _.settingsInstance.Rows)
                {
                    if (put != null)
                    {
                        put.ConnectPath();
                    }
                }
            }
        }

        //ako nema susjeda, stavi blokadu na rubovima ekrana
        var putevi2 = outputScripts.Where(a => a.x == this.x && a.y == this.y && a.pathType == OutputType.Road && a.OutputPosition != PositionScreen.Top).ToList();
        foreach (var put in putevi2)
        {
            if (imaDodatneBlokade == true && put.borderType == BorderType.Output)
            {
                // E.g. a tile at x == 1, y == 1 arms the check through the bottom-row rule and has
                // its left Output road replaced by a block; once converted, that road is no longer
                // a Road and is skipped later.
                if (x == 1 || x == _.settingsInstance.Columns || y == _.settingsInstance.Rows)
                {
                    put.setKamen();
                }
            }
        }
    }


    private IEnumerator RotationAndScale(float Rotation)
    {
        RotateAnimation = true;
        // Time advances by deltaTime / 0.2 per frame, so the turn lasts about 0.2 seconds.
        float speed = 0.2f;       //speed kojom ce se rotirati, manje vrijeme -> brze rotira

        //Quaternion-> podatak o rotaciji i orjentaciji
        //Vector3 -> podatak o pozicija i Size
        float percent = 0;
        float currentLerpTime = 0;

        Quaternion thisObjectRotation = this.transform.rotation;
        Vector3 thisObjectScale = this.transform.localScale;
        Quaternion thisObjectTargetRotation = thisObjectRotation * Quaternion.Euler(0, 0, Rotation);

        bool firstPass = true;
        if (_.playerPrefInstance.Sound.sbool)
            this.GetComponent<AudioSource>().Play();
        while (percent < 1)
        {
            // Clamping to 1 gives one final frame at exactly the target rotation and full scale
            // before the loop ends.
            if (currentLerpTime > 1)
                currentLerpTime = 1;
            percent = currentLerpTime;

            Vector3 smoothedScale;

            // Scale falls from full to half by percent 0.5, then the second branch grows it from
            // that point back to full, a dip to half size rather than to zero.
            if (firstPass)
            {
                smoothedScale = Vector3.Lerp(thisObjectScale, new Vector3(0, 0, 0), percent);
                if (percent >= 0.5f)
                {
                    firstPass = false;
                }
            }
            else
            {
                smoothedScale = Vector3.Lerp(new Vector3(0, 0, 0), thisObjectScale, percent);
            }
            Quaternion smoothedRotation = Quaternion.Slerp(thisObjectRotation, thisObjectTargetRotation, percent);
            transform.rotation = smoothedRotation;
            transform.localScale = smoothedScale;
            //linijici se prvo smanje, pa se rotiraju i povecaju pri cemu je rotacija animirana

            currentLerpTime += Time.deltaTime / speed;
            yield return null;
        }
        // Sides are updated before the manager searches paths, and the tap lock is released only
        // after both.
        RotateValues();
        this._.pipeManagerInstance.TraziPuteve();
        RotateAnimation = false;

    }

    public void OnPointerDown(PointerEventData data)
    {
        if (RotateAnimation == false && isBlocked==false)
        {
            // Tapping tile (3,4) in the tutorial locks it, unlocks tile (2,6) and moves the hand;
            // tapping (2,6) unlocks all tiles, ends the tutorial and starts the timer. Both taps
            // still go on to rotate.
            if (_.playerPrefInstance.isTutorial.sbool==true && x == 3 && y==4)
            {
                this.isBlocked = true;
                Pipe nextPipe = _.pipeManagerInstance.AllPipes.FirstOrDefault(a => a.x == 2 && a.y == 6);
                nextPipe.isBlocked = false;
                var tutorialHighlight = _.gamePanelInstance.GetComponentInChildren<TutorialHighlightScript>();
                tutorialHighlight.DeactivateMessage();
                tutorialHighlight.moveHand(new Vector3(-130, 460, 0));

               
            }
            if (_.playerPrefInstance.isTutorial.sbool == true && x == 2 && y == 6)
            {
                foreach(Pipe p in _.pipeManagerInstance.AllPipes)
                {
                    p.isBlocked = false;
                }
                TutorialHighlightScript tutorialHighlight = _.gamePanelInstance.GetComponentInChildren<TutorialHighlightScript>();
                tutorialHighlight.Deactivate();
                _.timerInstance.CountdownTimerStart();
                _.playerPrefInstance.isTutorial.sbool = false;

            }



            //da se ne moze rotirati, ako je trazenje puta u tranziciji 
            if (_.pipeManagerInstance.slidingTiles == 0 && _.pipeManagerInstance.vanishingTiles == 0 && BlockRotate==false)
            {
                Rotate();
            }
            else
            {
                Debug.Log("slidingTiles:" + _.pipeManagerInstance.slidingTiles + " vanishingTiles:" + _.pipeManagerInstance.vanishingTiles);
            }
        }
        else
        {
            Debug.Log("RotateAnimation:" + RotateAnimation);
        }
    }

    public void DestroyThisPipe()
    {
        // Removed from AllPipes before destruction so the manager stops seeing it at once; the
        // last vanishing tile triggers refilling and re-enables path search.
        _.pipeManagerInstance.AllPipes.Remove(this);
        Destroy(gameObject);

        _.pipeManagerInstance.vanishingTiles--;
        if (_.pipeManagerInstance.vanishingTiles == 0)
        {
            _.pipeManagerInstance.CreateNewTiles();
            _.pipeManagerInstance.trazenjePutaEnabled = true;
        }
    }

}
