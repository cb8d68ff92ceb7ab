/*
 * Builds the whole game scene in code and keeps references to the parts a driver or test clicks
 * and reads. Build starts a new scene, then Create makes objects in an order where each step finds
 * what it wires: the managers, including Settings, come before the edge markers that read its
 * Columns and Rows; PipeManager comes before the popups whose Restart calls it; Points and Timer
 * come before the prefabs handed to them. The small helpers at the end make the child objects,
 * buttons, markers and animator states used throughout.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code, as the scene file would: objects, components, inspector
/// values, prefabs, edge markers, animator states and button wiring. The tests build it too.
/// </summary>
public class SceneBuilder
{
    /// <summary>
    /// Filled by Create, for Program and tests to read and click after Engine.Load.
    /// </summary>
    public PipeManager Pipes;
    public Points Points;
    public Timer Timer;
    public Settings Settings;
    public PlayerPref Prefs;
    public Server Server;
    /// <summary>
    /// Play and Restart are wired here; of these only Fair, Music and Sound are also held by
    /// MainMenuPanel.
    /// </summary>
    public Button Play, Fair, Music, Sound, Restart;
    public Text ExtraTime;
    public GameObject PointsMsg, NextStage;
    public TutorialHighlightScript Tutorial;
    public UsernamePopupScript Username;
    public VideoAddScript VideoAdd;
    public ScorePopup Score;
    public MessagePopup Message;
    public HighscorePopup Highscores;
    public Button ScoreClose, MessageClose, HighscoresClose;

    /// <summary>Builds a new scene; the caller changes inspector values, then calls Engine.Load().</summary>
    public static SceneBuilder Build()
    {
        // The new scene is started before any object is created.
        Engine.NewScene();
        SceneBuilder s = new SceneBuilder();
        s.Create();
        return s;
    }

    void Create()
    {
        // Canvas is the root; every object made through Child hangs below it.
        GameObject canvas = new GameObject("Canvas");
        GameObject managers = Child("Managers", canvas);
        // GlobalInstance shares its object with the managers it later collects.
        GlobalInstance global = managers.AddComponent<GlobalInstance>();
        Settings = managers.AddComponent<Settings>();
        Prefs = managers.AddComponent<PlayerPref>();
        Server = managers.AddComponent<Server>();
        managers.AddComponent<SocialScript>();
        GameObject soundObject = Child("SoundManager", canvas);
        SoundManager sound = soundObject.AddComponent<SoundManager>();
        soundObject.AddComponent<AudioSource>();
        sound.Music = Resources.Load<AudioClip>("Sound/music");
        // Effects play through a separate AudioSource on their own object, apart from the one
        // beside SoundManager.
        sound.SoundEffect = Child("SoundEffects", canvas).AddComponent<AudioSource>();

        GameObject menu = Child("MainMenuPanel", canvas);
        MainMenuPanel mainMenu = menu.AddComponent<MainMenuPanel>();
        Play = ButtonObject("PlayButton", menu);
        // Chained assignments fill both this builder's field and the panel's inspector field.
        Fair = mainMenu.FairButtonPlay = ButtonObject("FairButtonPlay", menu);
        Music = mainMenu.MainMenuMusicButton = ButtonObject("MusicButton", menu);
        Sound = mainMenu.MainMenuSoundButton = ButtonObject("SoundButton", menu);

        GameObject gamePanel = global.gamePanelInstance = Child("GamePanel", canvas);
        Pipes = gamePanel.AddComponent<PipeManager>();
        // Play starts a normal round; Fair passes true to StartGame.
        Play.onClick.AddListener(() => Pipes.StartGame());
        Fair.onClick.AddListener(() => Pipes.StartGame(true));
        GameObject playArea = Pipes.PlayArea = Child("PlayArea", gamePanel);
        playArea.AddComponent<ShakeScript>();
        Pipes.PipePlaceholder = Child("PipePlaceholder", playArea);
        // Minion spawn points lie left of x 0 and at x 1050, both at height 600.
        Pipes.minionSpawnLeft = Child("MinionSpawnLeft", playArea, -100, 600).transform;
        Pipes.minionSpawnRight = Child("MinionSpawnRight", playArea, 1050, 600).transform;
        // The marker count is fixed by the Columns and Rows read here; changing Settings after
        // Build adds or removes no markers.
        CreateEdgeMarkers(playArea);

        GameObject score = Child("Score", gamePanel);
        Points = score.AddComponent<Points>();
        score.AddComponent<Text>().text = "0";
        ExtraTime = Points.extraTime = Child("ExtraTime", gamePanel).AddComponent<Text>();
        PointsMsg = Points.PointsMsgObject = Child("PointsMsg", gamePanel);
        PointsMsg.AddComponent<Image>();
        States(PointsMsg, new AnimatorState { parameter = "PlayMsgSound", name = "MessagePop", length = 1 });
        PointsMsg.SetActive(false);
        NextStage = Points.NextStageObject = Child("NextStage", gamePanel);
        NextStage.AddComponent<Image>();
        States(NextStage, new AnimatorState { parameter = "isNextStage", name = "NextStage", length = 1.5f, switchOffAtEnd = true });
        NextStage.SetActive(false);

        // The timer object is also handed to PipeManager through timerObject.
        GameObject timer = Pipes.timerObject = Child("Timer", gamePanel, 0, 700);
        Timer = timer.AddComponent<Timer>();
        timer.AddComponent<Text>();
        GameObject timeBar = Timer.timeBarObject = Child("TimeBar", gamePanel, 0, 650);
        timeBar.AddComponent<Image>();
        ((RectTransform)timeBar.transform).sizeDelta = new Vector2(400, 40);

        GameObject tutorial = Child("TutorialOverlay", gamePanel);
        Tutorial = tutorial.AddComponent<TutorialHighlightScript>();
        Tutorial.Message = Child("Message", tutorial);
        Tutorial.Message.AddComponent<Text>().text = "Tap the glowing tile to turn it";
        Tutorial.HandImage = Child("Hand", tutorial, 250, 650);
        Tutorial.HandImage.AddComponent<Image>();

        // Popups follow the game panel because Restart calls Pipes; prefabs come last because they
        // are handed to Points, Timer and Pipes.
        CreatePopups(canvas);
        CreatePrefabs(global);
    }

    // Under each column a bottom input "Road{x}" with its arrow, above it a top output; beside
    // rows 2 to 6 a left and a right output, each with a rock block at the same x and y.
    void CreateEdgeMarkers(GameObject playArea)
    {
        int columns = Settings.Columns, rows = Settings.Rows;
        for (int x = 1; x <= columns; x++)
        {
            // Tiles are 190 wide, so column x is centred at 95 + (x - 1) * 190: column 1 at 95,
            // column 3 at 475.
            float centre = 95 + (x - 1) * 190;
            // The input sits below the board at y -60 and counts as row 1, bottom side.
            GameObject road = Marker("Road" + x, playArea, centre, -60, x, 1, PositionScreen.Bottom, BorderType.Input, OutputType.Road);
            // This nesting gives the Road{x}/ArrowImageObject/ArrowImage path that Show finds;
            // every arrow starts red.
            GameObject arrow = Child("ArrowImage", Child("ArrowImageObject", road));
            arrow.AddComponent<Image>().sprite = Resources.Load<Sprite>("PointerArrows/red_arrow");
            // The top exit sits above the last row: with 6 rows, at 95 + 6 * 190 - 35 = 1200.
            Marker("Top" + x, playArea, centre, 95 + rows * 190 - 35, x, rows, PositionScreen.Top, BorderType.Output, OutputType.Road);
        }
        // Starting at 2 leaves row 1 without side exits.
        for (int y = 2; y <= rows; y++)
        {
            float centre = 95 + (y - 1) * 190;
            foreach (PositionScreen side in new[] { PositionScreen.Left, PositionScreen.Right })
            {
                // A left exit belongs to column 1, a right exit to the last column.
                int x = side == PositionScreen.Left ? 1 : columns;
                // Left at -60, right past the last column: with 5 columns, 95 + 5 * 190 - 35 =
                // 1010.
                float left = side == PositionScreen.Left ? -60 : 95 + columns * 190 - 35;
                Marker(side.ToString() + y, playArea, left, centre, x, y, side, BorderType.Output, OutputType.Road);
                // The rock takes the road marker's place and side but has pathType Block.
                GameObject rock = Marker("Rock" + side + y, playArea, left, centre, x, y, side, BorderType.Output, OutputType.Block);
                // HasAnimator is the flag Show's edge lookup uses to skip rocks.
                rock.GetComponent<OutputScript>().HasAnimator = true;
                // A hidden image and, below, a disabled Animator leave the rock unseen and still
                // until something enables them.
                rock.GetComponent<Image>().enabled = false;
                States(rock, new AnimatorState { parameter = "StartAnimationRock", name = "RockFall", length = 0.6f, animationEvent = "AnimationIsFinished" });
                rock.GetComponent<Animator>().enabled = false;
            }
        }
    }

    GameObject Marker(string name, GameObject parent, float px, float py, int x, int y, PositionScreen position, BorderType border, OutputType type)
    {
        GameObject marker = Child(name, parent, px, py);
        // The sprite follows the type: road for a road, tileblock for a block.
        marker.AddComponent<Image>().sprite = Resources.Load<Sprite>(type == OutputType.Road ? "road" : "tileblock");
        OutputScript output = marker.AddComponent<OutputScript>();
        output.x = x;
        output.y = y;
        output.OutputPosition = position;
        output.borderType = border;
        output.pathType = type;
        return marker;
    }

    void CreatePopups(GameObject canvas)
    {
        GameObject username = Child("UsernamePopup", canvas);
        Username = username.AddComponent<UsernamePopupScript>();
        Username.Username = Child("UsernameField", username).AddComponent<Text>();
        Username.confirm = ButtonObject("Confirm", username);
        Username.cancelButton = ButtonObject("Cancel", username);
        Username.ErrorMessage = Child("ErrorMessage", username).AddComponent<Text>();
        // The error line starts hidden; Server shows it when a name is refused.
        Username.ErrorMessage.gameObject.SetActive(false);

        GameObject video = Child("VideoAddPopup", canvas);
        VideoAdd = video.AddComponent<VideoAddScript>();
        VideoAdd.ConfirmButton = ButtonObject("More", video);
        VideoAdd.CancelButton = ButtonObject("NoMore", video);
        VideoAdd.Description = Child("Description", video).AddComponent<Text>();
        VideoAdd.Description.text = "Time is up! Watch a video for 20 more seconds?";
        VideoAdd.VideoImage = Child("VideoImage", video).AddComponent<Image>();

        GameObject score = Child("ScorePopup", canvas);
        Score = score.AddComponent<ScorePopup>();
        Score.ScoreText = Child("ScoreText", score).AddComponent<Text>();
        ScoreClose = ButtonObject("Close", score);
        // Close only hides the score popup.
        ScoreClose.onClick.AddListener(Score.Deactivate);
        Restart = ButtonObject("Restart", score);
        // Listeners run in the order added, so the game is reset before the popup hides.
        Restart.onClick.AddListener(Pipes.ResetirajIgru);
        Restart.onClick.AddListener(Score.Deactivate);

        GameObject message = Child("MessagePopup", canvas);
        Message = message.AddComponent<MessagePopup>();
        Message.MessageText = Child("MessageText", message).AddComponent<Text>();
        // Each popup has its own button named Close, told apart by its parent.
        MessageClose = ButtonObject("Close", message);
        MessageClose.onClick.AddListener(Message.Deactivate);

        GameObject highscores = Child("HighscorePopup", canvas);
        Highscores = highscores.AddComponent<HighscorePopup>();
        HighscoresClose = ButtonObject("Close", highscores);
        HighscoresClose.onClick.AddListener(Highscores.Deactivate);
    }

    void CreatePrefabs(GlobalInstance global)
    {
        List<GameObject> pipes = new List<GameObject>();
        // Each pipe type gets its sprite letter; PipeV uses the L sprite.
        foreach ((PipeType type, string sprite) in new[] { (PipeType.PipeI, "I"), (PipeType.PipeV, "L"), (PipeType.PipeT, "T"), (PipeType.PipeX, "X") })
        {
            GameObject pipe = Engine.Prefab(new GameObject(type.ToString()));
            ((RectTransform)pipe.transform).sizeDelta = new Vector2(190, 190);
            pipe.AddComponent<Image>().sprite = Resources.Load<Sprite>("Paths/path_" + sprite);
            // The vanish state names DestroyThisPipe as its animation event.
            States(pipe, new AnimatorState { parameter = "HighlightAndVanish", name = "HighlightAndVanish", length = 0.5f, animationEvent = "DestroyThisPipe" });
            pipe.AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sound/pipe_turn");
            pipe.AddComponent<Pipe>().Type = type;
            pipes.Add(pipe);
        }
        // The prefab array keeps the order I, V, T, X listed above.
        Pipes.PipePrefabs = pipes.ToArray();

        GameObject floating = Engine.Prefab(new GameObject("FloatingPoints"));
        Child("Label", floating).AddComponent<Text>();
        // One floating-text prefab serves both Points and Timer.
        Points.PointsPrefab = Timer.PointsPrefab = floating;

        global.minionPrefab = Engine.Prefab(new GameObject("Minion"));
        global.minionPrefab.AddComponent<Image>();
        global.minionPrefab.AddComponent<Minion>();
        Pipes.explosionPrefab = Engine.Prefab(new GameObject("Explosion"));
        Pipes.explosionPrefab.AddComponent<Image>();
    }

    /// <summary>
    /// Adds a new Animator holding one state; every object here gets a single call.
    /// </summary>
    static void States(GameObject go, AnimatorState state) => go.AddComponent<Animator>().states.Add(state);

    static Button ButtonObject(string name, GameObject parent)
    {
        GameObject go = Child(name, parent);
        go.AddComponent<Image>();
        // A button object carries an Image next to its Button.
        return go.AddComponent<Button>();
    }

    static GameObject Child(string name, GameObject parent, float x = 0, float y = 0)
    {
        GameObject go = new GameObject(name);
        // worldPositionStays false keeps the local values as set instead of adjusting them to the
        // parent.
        go.transform.SetParent(parent.transform, false);
        ((RectTransform)go.transform).anchoredPosition = new Vector2(x, y);
        return go;
    }
}
