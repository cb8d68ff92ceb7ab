/*
 * Runs a pipe-tile puzzle grid: it builds Rows by Columns pipe tiles and searches for connected
 * chains that start at a bottom-row tile with an Input border and contain a tile with an Output
 * border. It scores those chains, vanishes them, and slides or spawns tiles to fill the gaps.
 * StartGame fills the grid through GenerirajZaPocetak and raises isSetFindPath. Update then calls
 * TraziPuteve once slidingTiles shows that no MoveTile coroutine is still running. TraziPuteve
 * gathers chains with RekurzijaTrazenjaPuta into PrivremeniPut and merges them into UkupniPut,
 * which DestroyTilesAnimation and CreateNewTiles read later. Every tile sits in AllPipes with
 * 1-based x and y, and trazenjePutaEnabled gates the search so it runs once per enable.
 */
using System;
using System.Collections;
using GameAnalyticsSDK;
using ChartboostSDK;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PipeManager : MonoBehaviour
{

    #region Fields
    /// <summary>
    /// Cached singleton reference, filled lazily by Instance() with the first PipeManager found in
    /// the scene.
    /// </summary>
    private static PipeManager pipeManagerInstance;
    /// <summary>
    /// Shared access point to the other managers (points, timer, settings, player prefs, sound);
    /// assigned in Awake, so methods that use it must not run before Awake.
    /// </summary>
    GlobalInstance _;
    /// <summary>
    /// Cleared by ResetirajIgru.
    /// </summary>
    public List<LockedOutputs> lockedOutputs = new List<LockedOutputs>();
    public GameObject[] PipePrefabs;
    /// <summary>
    /// Every live tile on the board, including newly spawned ones still sliding in; lookups by x/y
    /// and by Id all go through this list.
    /// </summary>
    public List<Pipe> AllPipes;
    /// <summary>
    /// Working set for one start tile in TraziPuteve: every tile reachable from that start, emptied
    /// again if none of them has an Output border.
    /// </summary>
    public List<Pipe> PrivremeniPut;

    /// <summary>
    /// Centre of the bottom-left cell; it is half of PipeSize, so a tile at column c, row r
    /// (0-based) sits at (95 + 190c, 95 + 190r).
    /// </summary>
    public readonly Vector2 BottomLeft = new Vector2(95, 95);
    public readonly Vector2 PipeSize = new Vector2(190, 190);
    public GameObject PipePlaceholder;
    public GameObject PlayArea;
    public bool isSetFindPath;
    public bool isGameStarted;
    /// <summary>
    /// Number of MoveTile coroutines still animating; Update waits for this to reach zero before it
    /// searches for chains, so the search sees final x/y values.
    /// </summary>
    public int slidingTiles;
    /// <summary>
    /// Raised once per tile that DestroyTilesAnimation starts to vanish.
    /// </summary>
    public int vanishingTiles;
    public Transform minionSpawnLeft;
    public Transform minionSpawnRight;
    public GameObject explosionPrefab;
    public GameObject timerObject;
    /// <summary>
    /// Source of unique tile Ids and names; ResetirajIgru does not reset it, so Ids stay unique
    /// across restarts.
    /// </summary>
    private int NameNumber = 1;
    /// <summary>
    /// Union of all kept chains from the last search, without duplicate Ids; its Count is the score
    /// basis and the stats key.
    /// </summary>
    public List<Pipe> UkupniPut = new List<Pipe>();
    public Dictionary<int, int> SpojeniPutevi = new Dictionary<int, int>();
    public List<GameObject> Minions = new List<GameObject>();
    /// <summary>
    /// When true, GetRandomPipe returns only PipeI tiles and GetRandomRotation always gives
    /// Rotate90.
    /// </summary>
    public bool samoRavne;
    [HideInInspector]
    public int minionNumber;
    [HideInInspector]
    public int adsCounter = 2;

    /// <summary>
    /// Gate for TraziPuteve: the search clears it on entry, and in this file only StartGame and a
    /// search that finds no chain set it true again.
    /// </summary>
    public bool trazenjePutaEnabled = true;
    
    #endregion

    #region Methods
    // Singleton
    public static PipeManager Instance()
    {
        // Unity's overloaded bool test on the object, so a destroyed instance also counts as
        // missing and triggers a new scene search.
        if (!pipeManagerInstance)
        {
            pipeManagerInstance = FindObjectOfType(typeof(PipeManager)) as PipeManager;
            // No PipeManager in the scene: only a log line is written, and null is returned to the
            // caller.
            if (!pipeManagerInstance)
                Debug.Log("There needs to be one active PipeManager script on a GameObject in your scene");
        }

        return pipeManagerInstance;
    }

    void Awake()
    {
        _ = GlobalInstance.Instance();
    }

    void Update()
    {
        // Runs the chain search one frame after it is requested, and only once every sliding tile
        // has reached its cell.
        if (isSetFindPath && slidingTiles == 0)
        {
            // Cleared first so the search runs once per request rather than every frame.
            isSetFindPath = false;
            TraziPuteve();
        }
    }

    public void StartGame(bool tournamentPlay = false)
    {
        // Only this flag is touched for tournament play; the rest of the start is the same.
        if (tournamentPlay)
            _.scorePopupInstance.updateTournamentHighscore = true;

        var width = Screen.width;
        var height = Screen.height;
        // android phone, not tablet
        float ratio = (float)height / width;
        // Height over width below 1.5 means a squarer screen: a 1536x2048 portrait screen gives
        // 1.33 and moves the timer, while 1080x1920 gives 1.78 and leaves it.
        if (ratio < 1.5f)
        {
            timerObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(77.6f, 684f);
        }

        // tutorialOnlyOnce stays true only while GenerirajZaPocetak builds the first board;
        // GenerirajZaPocetak clears it at the end, so later refills are random.
        if (_.playerPrefInstance.isTutorial.sbool)
        {
            _.playerPrefInstance.tutorialOnlyOnce = true;
        }
        // Both counters must start at zero, or Update would never see slidingTiles == 0 and the
        // first search would not run.
        _.pipeManagerInstance.slidingTiles = 0;
        _.pipeManagerInstance.vanishingTiles = 0;
        this.trazenjePutaEnabled = true;
        // A fresh list, so GetRandomPipe's per-type caps count only tiles of this game.
        AllPipes = new List<Pipe>();
        GenerirajZaPocetak();

        _.pointsInstance.Point = 0;
        _.pointsInstance.SetPoint(0, 1);
        _.timerInstance.duration = _.settingsInstance.StartTimeSeconds;
        if (!_.playerPrefInstance.isTutorial.sbool)
        {
            // tutorial is separately starting timer, because of possibility of him stopping it (end of tutorial)
            StartCoroutine(_.timerInstance.CountdownTimer());
        }
        // Requests the first chain search; Update performs it on a later frame.
        isSetFindPath = true;
        isGameStarted = true;
        // if prefab minion exist
        if (_.minionPrefab != null)
        {
            // Five minions, one every 0.7 s, so the last appears 3.5 s after start.
            int numberOfMinions = 5;
            StartCoroutine(Spawner(numberOfMinions, 0.70f));
        }

        // Example analytics
        // New progression event
        // https://unity.gameanalytics.com/docs/analytics-code-integration#additional-progression-functions
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "game");
        // A rewarded video is pre-cached at each start unless ads are switched off or the build
        // flag is set.
        if (!MivatroSettings.NoAds && !_.settingsInstance.isSkillzVersion)
        {
            Chartboost.cacheRewardedVideo(CBLocation.Default);
        }
    }

    public void ResetirajIgru()
    {

        // Destroys every tile GameObject; the list itself is replaced just after, so nothing
        // points at destroyed tiles.
        foreach (Pipe child in AllPipes)
        {
            Destroy(child.gameObject);
        }
        AllPipes.Clear();
        AllPipes = new List<Pipe>();
        _.pointsInstance.Point = 0;
        _.timerInstance.duration = _.settingsInstance.StartTimeSeconds;
        // The stopwatch is stopped and zeroed here, but the countdown coroutine is only restarted
        // by StartGame.
        _.timerInstance.stopw.Stop();
        _.timerInstance.stopw.Reset();
        _.pipeManagerInstance.lockedOutputs.Clear();
        var allOutputs = _.pipeManagerInstance.PlayArea.GetComponentsInChildren<OutputScript>();
        // Only Block-type outputs without an Animator get SetPath called again.
        var allOutputsBlock = allOutputs.Where(a => a.pathType == OutputType.Block && !a.HasAnimator).ToList();
        foreach (var item in allOutputsBlock)
        {
            item.SetPath();
        }
        foreach (var minion in Minions)
        {
            Destroy(minion);
        }
        Minions.Clear();
        // Releases a static lock on Pipe so tiles can rotate in the next game.
        Pipe.BlockRotate = false;
    }

    //generiranje pocetka
    public void GenerirajZaPocetak()
    {
        // Row and Column are 0-based here; InstantiateAndPlaceNewPipe turns them into 1-based x
        // and y.
        for (int Row = 0; Row < _.settingsInstance.Rows; Row++)
        {
            for (int Column = 0; Column < _.settingsInstance.Columns; Column++)
            {
                bool isBlocked = false;

                // Outside the tutorial, each cell gets a random capped type; the rotation is
                // randomised later in InstantiateAndPlaceNewPipe.
                if (!_.playerPrefInstance.isTutorial.sbool)
                {
                    var newPipe = GetRandomPipe();

                    InstantiateAndPlaceNewPipe(Row, Column, newPipe, PipeRotation.Rotate0, isBlocked);
                }
                // else if it is play tutorial then put every pipe into his place for the start of tutorial.
                else
                {
                    // Every tutorial tile is locked except the one at Row 3, Column 2 (x = 3, y =
                    // 4), the single tile the player can act on.
                    isBlocked = true;
                    if (Row == 3 && Column == 2)
                        isBlocked = false;
                    // Any cell that matches no branch keeps PipeType.None; this table covers rows
                    // 0 to 5 and columns 0 to 4, a 6 by 5 board.
                    var pt = PipeType.None;
                    PipeRotation rot = PipeRotation.Rotate0;
                    if (Row == 0 && Column == 0)
                    {
                        pt = PipeType.PipeI;
                        rot = PipeRotation.Rotate90;
                    }
                    else if (Row == 0 && Column == 1)
                    {
                        pt = PipeType.PipeV;
                        rot = PipeRotation.Rotate180;
                    }
                    else if (Row == 0 && Column == 2)
                    {
                        pt = PipeType.PipeT;
                        rot = PipeRotation.Rotate180;
                    }
                    else if (Row == 0 && Column == 3)
                    {
                        pt = PipeType.PipeT;
                        rot = PipeRotation.Rotate180;
                    }
                    else if (Row == 0 && Column == 4)
                    {
                        pt = PipeType.PipeV;
                        rot = PipeRotation.Rotate180;
                    }
                    else if (Row == 1 && Column == 0)
                    {
                        pt = PipeType.PipeI;
                        rot = PipeRotation.Rotate90;
                    }
                    else if (Row == 1 && Column == 1)
                    {
                        pt = PipeType.PipeV;
                        rot = PipeRotation.Rotate180;
                    }
                    else if (Row == 1 && Column == 2)
                    {
                        pt = PipeType.PipeI;
                        rot = PipeRotation.Rotate0;
                    }
                    else if (Row == 1 && Column == 3)
                    {
                        pt = PipeType.PipeI;
                        rot = PipeRotation.Rotate0;
                    }
                    else if (Row == 1 && Column == 4)
                    {
                        pt = PipeType.PipeI;
                        rot = PipeRotation.Rotate90;
                    }
                    else if (Row == 2 && Column == 0)
                    {
                        pt = PipeType.PipeT;
                        rot = PipeRotation.Rotate90;
                    }
                    else if (Row == 2 && Column == 1)
                    {
                        pt = PipeType.PipeV;
                        rot = PipeRotation.Rotate0;
                    }
                    else if (Row == 2 && Column == 2)
                    {
                        pt = PipeType.PipeT;
                        rot = PipeRotation.Rotate0;
                    }
                    else if (Row == 2 && Column == 3)
                    {
                        pt = PipeType.PipeT;
                        rot = PipeRotation.Rotate0;
                    }
                    else if (Row == 2 && Column == 4)
                    {
                        pt = PipeType.PipeX;
                        rot = PipeRotation.Rotate0;
                    }
                    else if (Row == 3 && Column == 0)
                    {
                        pt = PipeType.PipeV;
                        rot = PipeRotation.Rotate90;
                    }
                    else if (Row == 3 && Column == 1)
                    {
                        pt = PipeType.PipeI;
                        rot = PipeRotation.Rotate0;
                    }
                    else if (Row == 3 && Column == 2)
                    {
                        pt = PipeType.PipeI;
                        rot = PipeRotation.Rotate90;
                    }
                    else if (Row == 3 && Column == 3)
                    {
                        pt = PipeType.PipeI;
                        rot = PipeRotation.Rotate0;
                    }
                    else if (Row == 3 && Column == 4)
                    {
                        pt = PipeType.PipeV;
                        rot = PipeRotation.Rotate270;
                    }
                    else if (Row == 4 && Column == 0)
                    {
                        pt = PipeType.PipeT;
                        rot = PipeRotation.Rotate90;
                    }
                    else if (Row == 4 && Column == 1)
                    {
                        pt = PipeType.PipeV;
                        rot = PipeRotation.Rotate180;
                    }
                    else if (Row == 4 && Column == 2)
                    {
                        pt = PipeType.PipeI;
                        rot = PipeRotation.Rotate0;
                    }
                    else if (Row == 4 && Column == 3)
                    {
                        pt = PipeType.PipeV;
                        rot = PipeRotation.Rotate270;
                    }
                    else if (Row == 4 && Column == 4)
                    {
                        pt = PipeType.PipeI;
                        rot = PipeRotation.Rotate90;
                    }
                    else if (Row == 5 && Column == 0)
                    {
                        pt = PipeType.PipeV;
                        rot = PipeRotation.Rotate180;
                    }
                    else if (Row == 5 && Column == 1)
                    {
                        pt = PipeType.PipeV;
                        rot = PipeRotation.Rotate270;
                    }
                    else if (Row == 5 && Column == 2)
                    {
                        pt = PipeType.PipeI;
                        rot = PipeRotation.Rotate90;
                    }
                    else if (Row == 5 && Column == 3)
                    {
                        pt = PipeType.PipeV;
                        rot = PipeRotation.Rotate90;
                    }
                    else if (Row == 5 && Column == 4)
                    {
                        pt = PipeType.PipeV;
                        rot = PipeRotation.Rotate0;
                    }

                    // With tutorialOnlyOnce true, GetRandomPipe returns the first prefab of type
                    // pt, and InstantiateAndPlaceNewPipe keeps rot instead of picking a random
                    // one.
                    var newPipe = GetRandomPipe(pt);

                    InstantiateAndPlaceNewPipe(Row, Column, newPipe, rot, isBlocked);
                }
            }
        }
        // Ends the fixed-layout phase, so refills during the tutorial use random pipes and
        // rotations.
        _.playerPrefInstance.tutorialOnlyOnce = false;
    }

    private GameObject GetRandomPipe(PipeType pt = PipeType.None)
    {
        GameObject newPipe = null;
        // Tutorial branch: the first prefab whose Pipe.Type equals pt, with no cap check.
        if (_.playerPrefInstance.isTutorial.sbool && _.playerPrefInstance.tutorialOnlyOnce)
        {
            newPipe = PipePrefabs.Select(a => a.GetComponent<Pipe>()).FirstOrDefault(a => a.Type == pt).gameObject;
            return newPipe;
        }
        if (samoRavne)
        {
            newPipe = PipePrefabs.Select(a => a.GetComponent<Pipe>()).FirstOrDefault(a => a.Type == PipeType.PipeI).gameObject;
            return newPipe;
        }
        bool found = false;
        // Draws random prefabs until one is under the cap for its type; draws of PipeII, PipeCC or
        // any other type are rejected and drawn again.
        while (!found)
        {
            // Cap per type is ceil(Rows * Columns / 100 * percentage); Rows * Columns is an
            // integer product that is then divided by 100f.
            int maxCount = 0;
            int actualCount = 0;
            //randomly selecting one of the pipes from prefabs
            newPipe = PipePrefabs[UnityEngine.Random.Range(0, PipePrefabs.Length)];
            // define percentages
            switch (newPipe.GetComponent<Pipe>().Type)
            {
                case PipeType.PipeI:
                    actualCount = AllPipes.Where(a => a.Type == PipeType.PipeI).Count();
                    // Example: 6 rows by 5 columns with percentagePipeI = 25 gives 30 / 100 * 25 =
                    // 7.5, ceiling 8, so a PipeI is accepted while fewer than 8 are on the board.
                    maxCount = Convert.ToInt32(
                        Math.Ceiling(
                            Convert.ToDecimal(
                                (_.settingsInstance.Rows * _.settingsInstance.Columns / 100f) * _.settingsInstance.percentagePipeI
                                )
                        )
                    );
                    // The "+1" counts the tile about to be added, so the cap is never exceeded.
                    if (actualCount + 1 <= maxCount)
                    {
                        found = true;
                    }
                    break;
                case PipeType.PipeV:
                    actualCount = AllPipes.Where(a => a.Type == PipeType.PipeV).Count();
                    maxCount = Convert.ToInt32(
                        Math.Ceiling(
                            Convert.ToDecimal(
                                (_.settingsInstance.Rows * _.settingsInstance.Columns / 100f) * _.settingsInstance.percentagePipeV
                                )
                        )
                    );
                    if (actualCount + 1 <= maxCount)
                    {
                        found = true;
                    }
                    break;
                case PipeType.PipeT:
                    actualCount = AllPipes.Where(a => a.Type == PipeType.PipeT).Count();
                    maxCount = Convert.ToInt32(
                        Math.Ceiling(
                            Convert.ToDecimal(
                                (_.settingsInstance.Rows * _.settingsInstance.Columns / 100f) * _.settingsInstance.percentagePipeT
                                )
                        )
                    );
                    if (actualCount + 1 <= maxCount)
                    {
                        found = true;
                    }
                    break;
                case PipeType.PipeX:
                    actualCount = AllPipes.Where(a => a.Type == PipeType.PipeX).Count();
                    maxCount = Convert.ToInt32(
                        Math.Ceiling(
                            Convert.ToDecimal(
                                (_.settingsInstance.Rows * _.settingsInstance.Columns / 100f) * _.settingsInstance.percentagePipeX
                                )
                        )
                    );
                    if (actualCount + 1 <= maxCount)
                    {
                        found = true;
                    }
                    break;
                case PipeType.PipeII:
                    break;
                case PipeType.PipeCC:
                    break;
                default:
                    break;
            }
        }
        return newPipe;
    }

    private PipeRotation GetRandomRotation()
    {
        if (samoRavne)
        {
            return PipeRotation.Rotate90;
        }
        // Every PipeRotation value is equally likely, since the integer Random.Range excludes its
        // upper bound.
        Array pipeRotations = Enum.GetValues(typeof(PipeRotation));
        return (PipeRotation)pipeRotations.GetValue(UnityEngine.Random.Range(0, pipeRotations.Length));
    }

    private GameObject InstantiateAndPlaceNewPipe(int row, int column, GameObject newPipe, PipeRotation rotationInput = PipeRotation.Rotate0,
        bool isBlocked = false)
    {
        //calculating coordinates for a pipe depending on screen res
        GameObject go = Instantiate(newPipe, BottomLeft + new Vector2(column * PipeSize.x, row * PipeSize.y), Quaternion.identity);
        Pipe pipe = go.GetComponent<Pipe>();
        // Grid coordinates are 1-based: cell (row 0, column 0) becomes x = 1, y = 1, which matches
        // the bounds checks in RekurzijaTrazenjaPuta and CreateNewTiles.
        pipe.x = column + 1;
        pipe.y = row + 1;
        pipe.isBlocked = isBlocked;

        //Module outputa cijevi (if x = if y = col)
        // Coordinates columns left, right, rows bottom, top
        pipe.MatchBorders = new List<ListWrapper>();
        switch (pipe.Type)
        {
            case PipeType.PipeI:
                pipe.MatchBorders.Add(new ListWrapper { List = new List<int> { 2, 4 } });
                // Four entries, all None, one per side, in the same order as the side numbers.
                pipe.BorderTypes = new List<BorderType>();
                pipe.BorderTypes.Add(BorderType.None);
                pipe.BorderTypes.Add(BorderType.None);
                pipe.BorderTypes.Add(BorderType.None);
                pipe.BorderTypes.Add(BorderType.None);
                break;
            case PipeType.PipeV:
                pipe.MatchBorders.Add(new ListWrapper { List = new List<int> { 3, 4 } });
                pipe.BorderTypes = new List<BorderType>();
                pipe.BorderTypes.Add(BorderType.None);
                pipe.BorderTypes.Add(BorderType.None);
                pipe.BorderTypes.Add(BorderType.None);
                pipe.BorderTypes.Add(BorderType.None);
                break;
            case PipeType.PipeT:
                pipe.MatchBorders.Add(new ListWrapper { List = new List<int> { 2, 3, 4 } });
                pipe.BorderTypes = new List<BorderType>();
                pipe.BorderTypes.Add(BorderType.None);
                pipe.BorderTypes.Add(BorderType.None);
                pipe.BorderTypes.Add(BorderType.None);
                pipe.BorderTypes.Add(BorderType.None);
                break;
            case PipeType.PipeX:
                pipe.MatchBorders.Add(new ListWrapper { List = new List<int> { 1, 2, 3, 4 } });
                pipe.BorderTypes = new List<BorderType>();
                pipe.BorderTypes.Add(BorderType.None);
                pipe.BorderTypes.Add(BorderType.None);
                pipe.BorderTypes.Add(BorderType.None);
                pipe.BorderTypes.Add(BorderType.None);
                break;
            // These types get no MatchBorders entry, yet the path search reads MatchBorders[0] on
            // every tile.
            case PipeType.PipeII:
                break;
            case PipeType.PipeCC:
                break;
            default:
                break;
        }
        pipe.SetInputAndOutput();

        // random rotation it is if tutorial is not starting or it has started but we are out of the tutorial
        PipeRotation rotation;
        // Tutorial layout keeps the requested rotation; in every other case a random rotation is
        // used, even if rotationInput was passed.
        if (_.playerPrefInstance.isTutorial.sbool && _.playerPrefInstance.tutorialOnlyOnce)
        {
            rotation = rotationInput;
        }
        else
        {
            rotation = GetRandomRotation();
        }
        // The transform rotates by the angle, and RotateValues is called once per 90-degree step,
        // so the side data follows what is drawn: Rotate270 means three calls.
        switch (rotation)
        {
            case PipeRotation.Rotate0:
                go.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, 0);
                break;
            case PipeRotation.Rotate90:
                go.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, 90);
                pipe.RotateValues();
                break;
            case PipeRotation.Rotate180:
                go.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, 180);
                pipe.RotateValues();
                pipe.RotateValues();
                break;
            case PipeRotation.Rotate270:
                go.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, 270);
                pipe.RotateValues();
                pipe.RotateValues();
                pipe.RotateValues();
                break;
            default:
                break;
        }
        // worldPositionStays false keeps the anchored position computed above relative to the
        // placeholder.
        go.transform.SetParent(PipePlaceholder.transform, false);
        //new pipe is set as a child of the placeholder, giving it a name which will allow us to find and remove it later
        go.name = "Pipe" + NameNumber;
        // Id is the value the search and dead-end pruning use to compare and find tiles, so it
        // must be unique among AllPipes.
        pipe.Id = NameNumber;
        NameNumber++;
        AllPipes.Add(pipe);
        return go;
    }

    /// <summary>
    /// TraziPuteve starts from every bottom-row pipe (y == 1) that has an Input border, keeps each
    /// chain that reaches an Output, and merges the kept chains into UkupniPut without duplicates.
    /// If any chain is found it scores it, starts the vanish animation, destroys a minion and
    /// records the chain length; otherwise it enables searching again.
    /// </summary>
    public void TraziPuteve()
    {
        try
        {
            // provjera povezanosti samo kad smo na startu (prvi red)
            if (this.trazenjePutaEnabled)
            {
                // Cleared at once, so a second request while this search's results are still being
                // handled does nothing but log.
                this.trazenjePutaEnabled = false;
                // sve staviti sa 0.6 transparency
                foreach (var pipe in AllPipes)
                {
                    //resetiranje transaparencije svih cijevi
                    Image destinationObject = pipe.GetComponent<Image>();
                    PipeType pt = pipe.Type;
                    // Resource paths are built from the type: PipeV loads "path_L". Other types
                    // leave the bare prefix.
                    string altResType = "Paths/path_";
                    switch (pt)
                    {
                        case PipeType.PipeI:
                            altResType += "I";
                            break;
                        case PipeType.PipeV:
                            altResType += "L";
                            break;
                        case PipeType.PipeT:
                            altResType += "T";
                            break;
                        case PipeType.PipeX:
                            altResType += "X";
                            break;
                    }
                    destinationObject.sprite = Resources.Load<Sprite>(altResType);
                    destinationObject.color = new Color(destinationObject.color.r, destinationObject.color.g, destinationObject.color.b, 0.6f);
                }

                // Start points are bottom-row tiles (y == 1) whose BorderTypes contain Input.
                var startovi = AllPipes.Where(a => a.y == 1 && a.BorderTypes.Contains(BorderType.Input)).ToList();
                UkupniPut = new List<Pipe>();
                // uzimamo prvu cijev u nizu, u rekurzivnoj funkciji pregledavamo redom sve u svoje tri strane
                if (startovi != null && startovi.Count > 0)
                {
                    foreach (var startPipe in startovi)
                    {
                        // add chosen one from startovi
                        foreach (var pipe in AllPipes)
                        {
                            pipe.brojSpojenihSusjeda = 0;
                            pipe.SpojeniSusjedi = new List<int>();
                        }
                        PrivremeniPut = new List<Pipe>();
                        // The start gets one extra count before recursion, as if its Input side
                        // were a connection; a start with one real neighbour then has two, not
                        // one.
                        startPipe.brojSpojenihSusjeda++;
                        RekurzijaTrazenjaPuta(startPipe);
                        // Highlighting runs before the output check, so every tile reached from
                        // this start gets the "_S" sprite at full alpha even if the set is dropped
                        // next.
                        foreach (var pipe in PrivremeniPut)
                        {
                            //obojavanje sat+
                            Image destinationObject = pipe.GetComponent<Image>();
                            PipeType pt = pipe.Type;
                            string altResType = "Paths/path_";
                            switch (pt)
                            {
                                case PipeType.PipeI:
                                    altResType += "I";
                                    break;
                                case PipeType.PipeV:
                                    altResType += "L";
                                    break;
                                case PipeType.PipeT:
                                    altResType += "T";
                                    break;
                                case PipeType.PipeX:
                                    altResType += "X";
                                    break;
                            }
                            altResType += "_S";
                            destinationObject.sprite = Resources.Load<Sprite>(altResType);
                            destinationObject.color = new Color(destinationObject.color.r, destinationObject.color.g, destinationObject.color.b, 1);
                            //obojavanje sat-
                        }

                        // obrisat puteve koji nemaju kraj
                        ObrisiPutAkoNePostojiIzlaz();
                        // review all pipes and save the ones that are in
                        foreach (var item in PrivremeniPut)
                        {
                            // Merges by Id, so a tile reached from two starts is scored and
                            // vanished once.
                            if (!UkupniPut.Select(a => a.Id).Contains(item.Id))
                            {
                                UkupniPut.Add(item);
                            }
                        }
                    }
                }

                if (UkupniPut.Count > 0)
                {
                    // da se ne postavi novi u spriteu
                    string msgText = String.Empty;
                    bool rowUnlocked = false;
                    // Thresholds pick the multiplier: n below wonderful gives 1x, wonderful ≤ n <
                    // mindblowing gives 1.5x, mindblowing ≤ n < legendary gives 2x, and legendary
                    // or more gives 2.5x. With wonderful = 5 and mindblowing = 8, a 6-tile chain
                    // scores at 1.5x.
                    int numOfPipesInPath = UkupniPut.Count;
                    if (numOfPipesInPath >= _.settingsInstance.wonderful && numOfPipesInPath < _.settingsInstance.mindblowing)
                    {
                        msgText = "1wonderful";
                        rowUnlocked = _.pointsInstance.SetPoint(UkupniPut.Count,1.5f);
                    }
                    else if (numOfPipesInPath >= _.settingsInstance.mindblowing && numOfPipesInPath < _.settingsInstance.legendary)
                    {
                        msgText = "2mind_blowing";
                        rowUnlocked = _.pointsInstance.SetPoint(UkupniPut.Count, 2f);
                    }
                    else if (numOfPipesInPath >= _.settingsInstance.legendary)
                    {
                        msgText = "3legendary";
                        rowUnlocked = _.pointsInstance.SetPoint(UkupniPut.Count, 2.5f);
                    }
                    else
                    {
                        rowUnlocked = _.pointsInstance.SetPoint(UkupniPut.Count, 1);
                    }
                    // The praise message shows only when a multiplier tier was hit and SetPoint
                    // returned false.
                    if (!rowUnlocked && !string.IsNullOrEmpty(msgText))
                    {
                        _.pointsInstance.StartPointsMsg(msgText);
                    }

                    // ovdje ulazimo samo u slucaj ako je put barem jedan jedinica
                    // sprema u array stats od tog puta koji je uspjeh postigao (u ovom slucaju broj postignutog po svakoj jedinici mjere) na temelju percentagePipeI prefixa i stavlja value
                    string preFix = "I" + _.settingsInstance.percentagePipeI + "V" + _.settingsInstance.percentagePipeV + "T" +
                        _.settingsInstance.percentagePipeT + "X" + _.settingsInstance.percentagePipeX;
                    SpojeniPuteviStatsObj statsTemp = null;
                    // Starts the staggered vanish of every tile in UkupniPut; this method does not
                    // wait for it to finish.
                    StartCoroutine(DestroyTilesAnimation());
                    // One minion is removed per scoring search, and FindAndDestroyMinion2 spawns a
                    // replacement.
                    if (Minions.Count > 0)
                    {
                        var firstMinion = Minions.FirstOrDefault();
                        if (firstMinion != null)
                        {
                            FindAndDestroyMinion2(firstMinion);
                        }
                    }
                    _.soundManagerInstance.PlaySoundEffect("parachute-poof");
                    // Saved stats are reused only when both the object and its list exist;
                    // otherwise a new object is built from SpojeniPuteviList().
                    if (_.playerPrefInstance.SpojeniPuteviStats != null && _.playerPrefInstance.SpojeniPuteviStats.SpojeniPutevi != null)
                    {
                        statsTemp = _.playerPrefInstance.SpojeniPuteviStats;
                    }
                    // add pipe count for stats
                    if (statsTemp != null)
                    {
                        // if contains pipe count -- add it to existing, else create new pipe count
                        if (statsTemp.SpojeniPutevi.Select(a => a.Key).Contains(UkupniPut.Count))
                        {
                            statsTemp.SpojeniPutevi.FirstOrDefault(a => a.Key == UkupniPut.Count).Value++;
                        }
                        else
                        {
                            statsTemp.SpojeniPutevi.Add(new Dict
                            {
                                Key = UkupniPut.Count,
                                Value = 1
                            });
                        }
                    }
                    else
                    {
                        // If in database does not exist dictionary with some key - add with value of 0, set that for the specific key makes 1
                        statsTemp = new SpojeniPuteviStatsObj();
                        statsTemp.SpojeniPutevi = _.playerPrefInstance.SpojeniPuteviList();
                        // This assumes the list from SpojeniPuteviList() already holds an entry
                        // whose Key equals the chain length.
                        statsTemp.SpojeniPutevi.FirstOrDefault(a => a.Key == UkupniPut.Count).Value = 1;
                        _.playerPrefInstance.SpojeniPuteviStats = statsTemp;
                    }
                }
                else
                {
                    // No chain was kept, so the gate is reopened for the next request.
                    this.trazenjePutaEnabled = true;
                }
            } 
            else
            {
                Debug.Log("trazenjePutaEnabled:" + this.trazenjePutaEnabled);
            }

        }
        catch (Exception ex)
        {
            // Any exception aborts the search and logs only its message; trazenjePutaEnabled stays
            // false if the gate was already cleared.
            Debug.LogError(ex.Message);
        }
    }
    public void CreateNewTiles()
    {
        // Refills column by column from the bottom up, so gaps are filled by dropping the next
        // tile above, or a new tile when none is left above.
        for (int column = 1; column <= _.settingsInstance.Columns; column++)
        {
            // Spawn height for the first new tile in this column: the 1-based row just above the
            // grid, and one higher for each further new tile.
            int newRow = _.settingsInstance.Rows + 1;
            for (int row = 1; row <= _.settingsInstance.Rows; row++)
            {
                Pipe pipe = AllPipes.FirstOrDefault(a => a.x == column && a.y == row);
                if (!pipe)
                {
                    int count = 0;
                    Pipe nextPipe = null;
                    // Scans upward from the gap. Example with 6 rows and empty cells at y = 2 and
                    // 3: the scan finds the tile at y = 4, and that tile drops to y = 2.
                    while (true)
                    {
                        count++;
                        if ((count + row) > _.settingsInstance.Rows)
                        {
                            break;
                        }
                        nextPipe = AllPipes.FirstOrDefault(a => a.x == column && a.y == (row + count));
                        if (nextPipe)
                        {
                            break;
                        }
                    }
                    if (nextPipe)
                    {
                        // MoveTile sets the new x/y before its first yield, which happens inside
                        // StartCoroutine, so the tile that moved is already at its new y when the
                        // next row is checked.
                        StartCoroutine(MoveTile(nextPipe.gameObject, column, row));
                    }
                    else
                    {
                        var newPipe = GetRandomPipe();
                        // Passed 0-based (newRow - 1, column - 1), so the tile is born at y = Rows
                        // + 1 or higher, then slides down to the empty row.
                        GameObject go = InstantiateAndPlaceNewPipe(newRow - 1, column - 1, newPipe);

                        StartCoroutine(MoveTile(go, column, row));
                        newRow += 1;
                    }
                }
            }
        }
        // Asks for a new search only after a search kept a chain, since UkupniPut is otherwise
        // empty.
        if (UkupniPut.Count > 0)
        {
            isSetFindPath = true;
        }
    }

    private void ObrisiPutAkoNePostojiIzlaz()
    {
        // Keeps the set if any one tile has an Output border; the path between start and output is
        // not checked.
        var output = PrivremeniPut.FirstOrDefault(a => a.BorderTypes.Contains(BorderType.Output));
        if (output == null)
        {
            PrivremeniPut.Clear();
        }
    }

    private void ObrisiSamce()
    {
        // Repeatedly strips tiles with zero or one link that have no Output border, until no such
        // tile is left. In a chain A (start) - B - C with no Output, C goes first, then B, then A.
        while (true)
        {
            // The two OR-ed parts together accept any tile without an Output border, whether or
            // not it has Input.
            var deadEnds = PrivremeniPut.Where(a => (a.brojSpojenihSusjeda == 1 || a.brojSpojenihSusjeda == 0) && ((!a.BorderTypes.Contains(BorderType.Input) && !a.BorderTypes.Contains(BorderType.Output)) || (a.BorderTypes.Contains(BorderType.Input) && !a.BorderTypes.Contains(BorderType.Output)))).ToList();
            if (deadEnds == null || deadEnds.Count == 0)
            {
                // When nothing more can be stripped, a lone tile is kept only if it has both Input
                // and Output; any other lone tile is removed.
                if (PrivremeniPut.Count == 1 && PrivremeniPut.FirstOrDefault().BorderTypes.Contains(BorderType.Input) && PrivremeniPut.FirstOrDefault().BorderTypes.Contains(BorderType.Output))
                {
                    // nothing happened, do not remove it
                }
                else if (PrivremeniPut.Count == 1)
                {
                    // remove
                    PrivremeniPut.Clear();
                }
                break;
            }
            foreach (var item in deadEnds)
            {
                // A dead end has at most one recorded neighbour; that neighbour loses one count
                // and the link back, which can make it a dead end in the next pass.
                var susjedId = item.SpojeniSusjedi.FirstOrDefault();
                var susjedpipe = AllPipes.FirstOrDefault(a => a.Id == susjedId);
                if (susjedpipe != null)
                {
                    susjedpipe.brojSpojenihSusjeda--;
                    susjedpipe.SpojeniSusjedi.Remove(item.Id);
                }
                PrivremeniPut.Remove(item);
            }           
        }
    }

    private IEnumerator MoveTile(GameObject go, int endPositionColumn, int endPositionRow)
    {
        // Counted up before the first yield and down after the final frame; Update uses this count
        // to delay the chain search.
        slidingTiles++;
        Pipe pipe = go.GetComponent<Pipe>();
        // Grid coordinates change at once, before any movement, so searches and refills already
        // see the tile at its target cell.
        pipe.x = endPositionColumn;
        pipe.y = endPositionRow;
        // The 1-based target is turned to 0-based for the screen position.
        endPositionRow--;
        endPositionColumn--;
        Vector2 startPosition = go.GetComponent<RectTransform>().anchoredPosition;
        Vector2 endPosition = BottomLeft + new Vector2(endPositionColumn * PipeSize.x, endPositionRow * PipeSize.y);

        //move speed
        float speed = 0.3f;
        //how far along in the animation we are
        float percent = 0;
        float currentLerpTime = 0;
        // Progress rises by deltaTime / 0.3 each frame, so a move takes about 0.3 s, roughly 18
        // frames at 60 fps; capping at 1 puts the last frame exactly on endPosition and ends the
        // loop.
        while (percent < 1)
        {
            //lerp time and incorrect percent correction
            if (currentLerpTime > 1)
            {
                currentLerpTime = 1;
            }
            percent = currentLerpTime;
            Vector2 smoothTransform = Vector2.Lerp(startPosition, endPosition, percent);
            go.GetComponent<RectTransform>().anchoredPosition = smoothTransform;
            currentLerpTime += Time.deltaTime / speed;
            yield return null;
        }
        // Called again once the tile has arrived at its new cell.
        pipe.SetInputAndOutput();
        slidingTiles--;
    }

    //rekurzija provjerava svaku cijev njezinog 1.odnosno 2.odnosno i 3.odnosno i 4.zida i sprema susjede s kojima je spojena
    public void RekurzijaTrazenjaPuta(Pipe pipe)
    {
        // Depth-first walk: the tile is marked as visited by adding it to PrivremeniPut before its
        // neighbours are checked, which stops the recursion from looping on cycles.
        PrivremeniPut.Add(pipe);
        // Only the first MatchBorders entry is used, as the side list after any rotation.
        foreach (var borderNum in pipe.MatchBorders[0].List)
        {
            Pipe nextPipe = null;
            switch (borderNum)
            {
                case 1:
                    // A link needs matching sides on both tiles: an open top (1) connects only to
                    // a tile above whose bottom (3) is open.
                    if (pipe.y < _.settingsInstance.Rows)
                    {
                        // look for pipe that is above it and its neighbouring list contains 3 
                        nextPipe = AllPipes.FirstOrDefault(a => a.x == pipe.x && a.y == pipe.y + 1 && a.MatchBorders[0].List.Contains(3));
                    }

                    break;
                case 2:
                    if (pipe.x < _.settingsInstance.Columns)
                    {
                        // look for pipe that is to the right of it and its neighbouring list contains 4 
                        nextPipe = AllPipes.FirstOrDefault(a => a.x == pipe.x + 1 && a.y == pipe.y && a.MatchBorders[0].List.Contains(4));
                    }

                    break;
                case 3:
                    if (pipe.y > 1)
                    {
                        // look for pipe that is below it and its neighbouring list contains 1 
                        nextPipe = AllPipes.FirstOrDefault(a => a.x == pipe.x && a.y == pipe.y - 1 && a.MatchBorders[0].List.Contains(1));
                    }

                    break;
                case 4:
                    if (pipe.x > 1)
                    {
                        // look for pipe that is to the left of it and its neighbouring list contains 2 
                        nextPipe = AllPipes.FirstOrDefault(a => a.x == pipe.x - 1 && a.y == pipe.y && a.MatchBorders[0].List.Contains(2));
                    }        

                    break;
                default:
                    break;
            }
            if (nextPipe != null)
            {
                // Visited neighbours are not entered again, but the link is still recorded, so
                // each connection counts once on each of its two tiles.
                if (!PrivremeniPut.Select(a => a.Id).Contains(nextPipe.Id))
                {
                    RekurzijaTrazenjaPuta(nextPipe);
                }
                pipe.SpojeniSusjedi.Add(nextPipe.Id);
                pipe.brojSpojenihSusjeda++;
            }
        }
    }

    public void SpawnMinion(PositionScreen spawnPlace)
    {
        minionNumber++;
        GameObject minion = Instantiate(_.minionPrefab);
        minion.name = "Minion" + minionNumber;
        minion.transform.SetParent(PlayArea.transform, false);
        minion.GetComponent<Minion>().spawnPosition = spawnPlace;
        Minions.Add(minion);
        // Any PositionScreen value other than Left or Right leaves the minion at its spawned
        // position.
        if (spawnPlace == PositionScreen.Right)
        {
            minion.transform.position = minionSpawnRight.position;
        }
        else if (spawnPlace == PositionScreen.Left)
        {
            minion.transform.position = minionSpawnLeft.position;
        }
    }

    public IEnumerator Spawner(int numberOfMinions, float time)
    {
        for (int i = 0; i < numberOfMinions; i++)
        {
            // Waits before each spawn, so the first minion appears only after one interval.
            yield return new WaitForSeconds(time);
            // Integer Random.Range(1, 3) yields 1 or 2, so only those two PositionScreen values
            // occur.
            var SpawnPlace = (PositionScreen)UnityEngine.Random.Range(1, 3);
            SpawnMinion(SpawnPlace);
        }
    }

    public IEnumerator DestroyTilesAnimation()
    {
        foreach (var item in UkupniPut)
        {
            var animator = item.GetComponent<Animator>();
            // Tiles already vanishing are skipped, so overlapping calls do not count or trigger
            // them twice.
            if (!animator.GetBool("HighlightAndVanish"))
            {
                vanishingTiles++;
                // A 0.01 s gap between tiles makes the chain vanish one tile after another.
                yield return new WaitForSeconds(0.01f);
                animator.SetBool("HighlightAndVanish", true);
            }
        }
    }

    public void FindAndDestroyMinion2(GameObject minion)
    {
        if (minion != null)
        {
            GameObject explosion = Instantiate(explosionPrefab);
            explosion.transform.SetParent(PlayArea.transform, false);
            // The explosion takes the minion's x and y with z set to -1.
            explosion.transform.position = new Vector3(minion.transform.position.x, minion.transform.position.y, -1);
            Destroy(minion);
            Minions.Remove(minion);
            // A replacement is spawned at once, so scoring does not reduce the number of minions.
            var SpawnPlace = (PositionScreen)UnityEngine.Random.Range(1, 3);
            SpawnMinion(SpawnPlace);
        }
    }
    #endregion
}
