using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The game played from the example's start, then the rules it rests on.</summary>
public class GameTests : GameTest
{
    // Runs frames until no tile slides or vanishes and the search is armed again.
    void Settle()
    {
        do Wait(0.2);
        while (scene.Pipes.slidingTiles > 0 || scene.Pipes.vanishingTiles > 0 || !scene.Pipes.trazenjePutaEnabled);
    }

    /// <summary>
    /// Sorted, so a comparison ignores the order the sides are stored in; only the first border
    /// list counts.
    /// </summary>
    static List<int> Sides(Pipe pipe) => pipe.MatchBorders[0].List.OrderBy(s => s).ToList();

    // A board of straight tiles standing upright: every column is a chain of six.
    static void Straight(SceneBuilder s) => s.Pipes.samoRavne = true;

    // A one-second round whose levels add no time.
    static void Short(SceneBuilder s)
    {
        s.Settings.StartTimeSeconds = 1;
        // With no time added per level, the clock holds only StartTimeSeconds.
        s.Settings.TimeTo2Lvl = s.Settings.TimeTo3Lvl = s.Settings.TimeTo4Lvl = s.Settings.TimeTo5Lvl = s.Settings.TimeTo6Lvl = 0;
    }

    [Fact]
    public void Launch_FirstTimeSetsDefaultsThenLoadsSavedValues()
    {
        Launch(firstLaunch: true);
        Assert.True(scene.Prefs.isTutorial.sbool);
        Assert.True(scene.Prefs.Music.sbool);
        Assert.True(scene.Prefs.Sound.sbool);
        Assert.NotEqual("", PlayerPrefs.GetString("Version5"));
        Assert.Contains("plays music", output.ToString());

        // The prefs file from the first launch still exists, so Launch seeds nothing and this
        // saved value is what gets loaded.
        PlayerPrefs.SetString("MusicOnOff", "{\"sbool\":false}");
        Launch();
        Assert.False(scene.Prefs.Music.sbool);
        Assert.Equal("no_music_butt", scene.Music.GetComponent<Image>().sprite.name);
        // Still true because the existing file stopped Launch from marking the tutorial as played.
        Assert.True(scene.Prefs.isTutorial.sbool);
    }

    [Fact]
    public void Play_StartsRoundWithCappedBoardCountdownMinionsAndAds()
    {
        MivatroSettings.NoAds = false;
        Launch();
        Do("play");
        // Distinct cells, 5 columns by 6 rows, so two tiles placed in one cell fail here.
        Assert.Equal(30, scene.Pipes.AllPipes.Select(p => (p.x, p.y)).Distinct().Count());
        var caps = new Dictionary<PipeType, int> { [PipeType.PipeI] = 9, [PipeType.PipeV] = 9, [PipeType.PipeT] = 8, [PipeType.PipeX] = 5 };
        // A tile type outside these four fails on the dictionary lookup.
        Assert.All(scene.Pipes.AllPipes.GroupBy(p => p.Type), g => Assert.InRange(g.Count(), 1, caps[g.Key]));
        Assert.Equal("1:00", scene.Timer.GetComponent<Text>().text);
        Assert.Contains("[analytics] Start game", output.ToString());
        Assert.Contains("[ads] rewarded video cached", output.ToString());
        Wait(3.8);
        Assert.Equal(5, scene.Pipes.Minions.Count);
        // 3.8 s of the 60 s round leaves about 0.94 of the bar if the clock runs from the start;
        // the range allows for a later start.
        Assert.InRange(scene.Timer.timeBarObject.GetComponent<Image>().fillAmount, 0.85f, 0.99f);
    }

    [Fact]
    public void Tap_TurnsTileCounterclockwiseWithSoundAndInputArrow()
    {
        Launch();
        Do("play");
        Settle();
        Pipe tile = At(1, 1);
        List<int> before = Sides(tile);
        Do("tap 1 1");
        Wait(0.4);
        // Turning counterclockwise moves each side s to s - 1 and side 1 to 4, so sides {1, 3}
        // become {2, 4}.
        Assert.Equal(before.Select(s => s == 1 ? 4 : s - 1).OrderBy(s => s), Sides(tile));
        Assert.Contains(tile.name + " plays pipe_turn", output.ToString());
        OutputScript road = Marker("Road1");
        // Side 3 of the bottom-left tile faces Road1; when open, the arrow turns white and the
        // marker drops 80.
        bool input = Sides(tile).Contains(3);
        Assert.Equal(input ? "white_arrow" : "red_arrow", scene.Pipes.PlayArea.transform.Find("Road1/ArrowImageObject/ArrowImage").GetComponent<Image>().sprite.name);
        Assert.Equal(road.startPosition.y - (input ? 80 : 0), road.GetComponent<RectTransform>().anchoredPosition.y);
    }

    [Fact]
    public void Chain_ScoresVanishesRefillsSwapsMinionAndCountsStats()
    {
        // Thresholds this high keep level-ups out of the score.
        Launch(setup: s => { Straight(s); s.Settings.ScoreTo2Lvl = s.Settings.ScoreTo3Lvl = s.Settings.ScoreTo4Lvl = s.Settings.ScoreTo5Lvl = s.Settings.ScoreTo6Lvl = 100000; });
        Do("play");
        Engine.Frame();
        // All five columns chain into one path of 30 tiles: 300 base points times 2.5 for the
        // legendary tier gives 750.
        Assert.Equal(750, scene.Points.Point);
        // Scored on this frame, but no tile has started to fade yet.
        Assert.All(scene.Pipes.AllPipes, p => Assert.Equal(1f, p.GetComponent<Image>().color.a));
        Assert.Equal("3legendary", scene.PointsMsg.GetComponent<Image>().sprite.name);
        Wait(2.5);
        Assert.Equal(30, scene.Pipes.AllPipes.Count);
        // The refilled straight board chains again for another 750.
        Assert.True(scene.Points.Point >= 1500);
        Assert.Contains("parachute-poof", output.ToString());
        Assert.NotNull(scene.Pipes.PlayArea.transform.Find("Explosion"));
        Assert.DoesNotContain(scene.Pipes.Minions, m => m.name == "Minion1");
        // Stats are keyed by chain length, 30 here.
        Assert.True(scene.Prefs.SpojeniPuteviStats.SpojeniPutevi.First(d => d.Key == 30).Value >= 2);
    }

    [Fact]
    public void LevelUp_BlocksRowExitsWithRocksAndAddsTime()
    {
        Launch(setup: Straight);
        Do("play");
        Engine.Frame();
        // With the default thresholds the first chain reaches level 2, locking row 2 and adding 10
        // s: 60000 + 10000 = 70000 ms.
        Assert.Contains(scene.Pipes.lockedOutputs, l => l.Row == 2);
        Assert.Equal(70000, scene.Timer.duration);
        Assert.Equal("Time: +10", scene.ExtraTime.text);
        Assert.True(scene.NextStage.activeSelf);
        Assert.Contains("plays next stage_2", output.ToString());
        Wait(0.9);
        OutputScript left = Marker("Left2"), right = Marker("Right2");
        Assert.Equal(OutputType.Block, left.pathType);
        Assert.Equal(OutputType.Block, right.pathType);
        // Rocks slide 60 inward from each side.
        Assert.Equal(left.startPosition.x + 60, left.GetComponent<RectTransform>().anchoredPosition.x);
        Assert.Equal(right.startPosition.x - 60, right.GetComponent<RectTransform>().anchoredPosition.x);
        Assert.Equal("tileblock", left.GetComponent<Image>().sprite.name);
        Assert.Contains("plays Rockfall", output.ToString());
        Assert.Contains("[vibrate]", output.ToString());
        Assert.Equal("+10", scene.Timer.timeBarObject.GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void RoundEnd_OfferThenScorePopupStatsAndBestScore()
    {
        Launch(setup: Short);
        Do("play");
        scene.Points.Point = 120;
        WaitFor(() => scene.VideoAdd.gameObject.activeSelf);
        Assert.True(scene.VideoAdd.gameObject.activeSelf);
        // Tiles cannot turn while the offer is open.
        Assert.True(Pipe.BlockRotate);
        Do("nomore");
        Wait(0.5);
        int points = scene.Points.Point;
        Assert.True(scene.Score.gameObject.activeSelf);
        Assert.Equal(points.ToString(), scene.Score.ScoreText.text);
        Assert.Equal("0:00", scene.Timer.GetComponent<Text>().text);
        SpojeniPuteviStatsObj stats = JsonUtility.FromJson<SpojeniPuteviStatsObj>(PlayerPrefs.GetString("SpojeniPuteviStats"));
        Assert.Equal(1, stats.numberofplayedgames);
        // One round records one level reached.
        Assert.Equal(1, stats.Lvl.Sum(l => l.Value));
        Assert.Equal(points, JsonUtility.FromJson<ScoreObj>(PlayerPrefs.GetString("Score")).Score);
        Assert.False(JsonUtility.FromJson<SerializeBool>(PlayerPrefs.GetString("Tutorial2")).sbool);
        Assert.Contains("[analytics] Complete game score " + points, output.ToString());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ExtraTime_GivesTwentySecondsOnceARound(bool noAds)
    {
        MivatroSettings.NoAds = noAds;
        // A scene loaded and left before this one leaves no video handler behind.
        Launch();
        Engine.NewScene();
        Launch(setup: Short);
        Do("play");
        WaitFor(() => scene.VideoAdd.gameObject.activeSelf);
        Do("more");
        Wait(0.5);
        Assert.False(scene.VideoAdd.gameObject.activeSelf);
        Assert.False(Pipe.BlockRotate);
        // The 1 s round ends at 0, the video adds 20 s, and the 0.5 s wait leaves 19.5 s, shown as
        // 0:19.
        Assert.Equal("0:19", scene.Timer.GetComponent<Text>().text);
        Assert.Equal(!noAds, output.ToString().Contains("[ads] rewarded video plays"));
        if (!noAds) Assert.Equal("Thank you for watching! +20 seconds", scene.Message.MessageText.text);

        // Run the clock out again; the second end skips the offer and goes straight to the score.
        scene.Timer.duration -= 20000;
        WaitFor(() => scene.Score.gameObject.activeSelf);
        Assert.False(scene.VideoAdd.gameObject.activeSelf);
        Assert.True(scene.Score.gameObject.activeSelf);
    }

    [Fact]
    public void Tutorial_LeadsFromTileThreeFourToTwoSixThenFreesTheBoard()
    {
        Launch(firstLaunch: true);
        Do("play");
        // While the tutorial runs, only the tile at 3,4 can turn.
        Assert.Equal(new[] { (3, 4) }, scene.Pipes.AllPipes.Where(p => !p.isBlocked).Select(p => (p.x, p.y)));
        List<int> blocked = Sides(At(2, 6));
        Do("tap 2 6");
        Wait(0.4);
        // A blocked tile ignores the tap and keeps its sides.
        Assert.Equal(blocked, Sides(At(2, 6)));
        // The timer stays blank until the tutorial ends.
        Assert.Equal("", scene.Timer.GetComponent<Text>().text);

        Do("tap 3 4");
        Assert.True(At(3, 4).isBlocked);
        Assert.False(At(2, 6).isBlocked);
        Assert.False(scene.Tutorial.Message.activeSelf);
        Assert.Equal(new Vector2(-130, 460), scene.Tutorial.HandImage.GetComponent<RectTransform>().anchoredPosition);
        Wait(0.4);

        Do("tap 2 6");
        Assert.All(scene.Pipes.AllPipes, p => Assert.False(p.isBlocked));
        Assert.False(scene.Tutorial.gameObject.activeSelf);
        Assert.False(scene.Prefs.isTutorial.sbool);
        Assert.Equal("1:00", scene.Timer.GetComponent<Text>().text);
    }

    [Fact]
    public void Restart_ClearsBoardScoreTimerRocksAndMinions()
    {
        Launch(setup: s => { Straight(s); Short(s); });
        Do("play");
        Engine.Frame();
        scene.Pipes.samoRavne = false;
        WaitFor(() => scene.VideoAdd.gameObject.activeSelf);
        Do("nomore");
        Wait(0.3);
        Assert.Equal(OutputType.Block, Marker("Left2").pathType);
        List<GameObject> minions = scene.Pipes.Minions.ToList();
        Assert.NotEmpty(minions);

        Do("restart");
        Engine.Frame();
        Assert.Empty(scene.Pipes.AllPipes);
        Assert.Empty(scene.Pipes.PipePlaceholder.GetComponentsInChildren<Pipe>());
        Assert.Equal(0, scene.Points.Point);
        Assert.Equal(1, scene.Timer.duration);
        Assert.False(scene.Score.gameObject.activeSelf);
        foreach (string name in new[] { "Left2", "Right2" })
        {
            OutputScript marker = Marker(name);
            Assert.Equal(OutputType.Road, marker.pathType);
            Assert.Equal("road", marker.GetComponent<Image>().sprite.name);
            Assert.Equal(marker.startPosition.x, marker.GetComponent<RectTransform>().anchoredPosition.x);
        }
        Assert.Empty(scene.Pipes.Minions);
        Assert.All(minions, m => Assert.True(m == null));
        Assert.False(Pipe.BlockRotate);
    }

    [Fact]
    public void MusicAndSoundButtons_FlipSwapSpriteSilenceAndSave()
    {
        Launch();
        Do("music");
        Assert.Equal("no_music_butt", scene.Music.GetComponent<Image>().sprite.name);
        Assert.Contains("pauses music", output.ToString());
        Assert.False(JsonUtility.FromJson<SerializeBool>(PlayerPrefs.GetString("MusicOnOff")).sbool);
        Do("sound");
        Assert.Equal("no_sound_butt", scene.Sound.GetComponent<Image>().sprite.name);
        Assert.False(JsonUtility.FromJson<SerializeBool>(PlayerPrefs.GetString("SoundOnOff")).sbool);

        Do("play");
        Settle();
        Do("tap 3 3");
        Wait(0.4);
        Assert.DoesNotContain("pipe_turn", output.ToString());

        output.GetStringBuilder().Clear();
        Do("music");
        Assert.Equal("music_butt", scene.Music.GetComponent<Image>().sprite.name);
        Assert.Contains("plays music", output.ToString());
    }

    /// <summary>
    /// Tiers are reached when the chain length is at least the setting: a 30-tile chain pays 300
    /// times 1, 1.5, 2 or 2.5.
    /// </summary>
    [Theory]
    [InlineData(31, 40, 50, 300, null)]
    [InlineData(30, 40, 50, 450, "1wonderful")]
    [InlineData(20, 30, 50, 600, "2mind_blowing")]
    [InlineData(20, 25, 30, 750, "3legendary")]
    public void ChainTiers_SetMultiplierAndMessageByLength(int wonderful, int mindblowing, int legendary, int points, string message)
    {
        Launch(setup: s =>
        {
            Straight(s);
            (s.Settings.wonderful, s.Settings.mindblowing, s.Settings.legendary) = (wonderful, mindblowing, legendary);
            s.Settings.ScoreTo2Lvl = s.Settings.ScoreTo3Lvl = s.Settings.ScoreTo4Lvl = s.Settings.ScoreTo5Lvl = s.Settings.ScoreTo6Lvl = 100000;
        });
        Do("play");
        Engine.Frame();
        Assert.Equal(points, scene.Points.Point);
        Assert.Equal(message != null, scene.PointsMsg.activeSelf);
        if (message != null) Assert.Contains("plays " + message, output.ToString());
    }

    [Fact]
    public void LevelThresholds_EachUnlocksOnceOnePerAward()
    {
        Launch(setup: s => (s.Settings.ScoreTo2Lvl, s.Settings.ScoreTo3Lvl, s.Settings.ScoreTo4Lvl, s.Settings.ScoreTo5Lvl, s.Settings.ScoreTo6Lvl) = (1000, 2000, 3000, 4000, 5000));
        Do("play");
        Settle();
        scene.Points.Point = 0;
        int duration = scene.Timer.duration;
        // Each award unlocks at most one level, however many thresholds the score has passed.
        Assert.True(scene.Points.SetPoint(350));
        Assert.True(scene.Points.SetPoint(0));
        Assert.True(scene.Points.SetPoint(0));
        // Levels 2, 3 and 4 only, so the score now lies between the 4000 and 5000 thresholds,
        // counting from 3000 reached.
        Assert.False(scene.Points.SetPoint(0));
        Assert.Equal(new int?[] { 2, 3, 4 }, scene.Pipes.lockedOutputs.Select(l => l.Row));
        // 35000 ms is the time of levels 2 to 4 together, of which level 2 gives 10000.
        Assert.Equal(duration + 35000, scene.Timer.duration);
    }

    [Fact]
    public void Refill_DropsTilesAboveAndAddsNewOnesOnTop()
    {
        Launch();
        Do("play");
        Settle();
        Pipe hole = At(3, 2), above = At(3, 3), top = At(3, 6);
        int lastId = scene.Pipes.AllPipes.Max(p => p.Id);
        // Removed from the list and destroyed first, so CreateNewTiles finds a hole at 3,2.
        scene.Pipes.AllPipes.Remove(hole);
        Object.Destroy(hole.gameObject);
        scene.Pipes.CreateNewTiles();
        Wait(0.45);
        Assert.Equal(30, scene.Pipes.AllPipes.Count);
        Assert.Same(above, At(3, 2));
        // Cells are 190 wide with centres 95 in: column 3 gives 95 + 2 * 190 = 475, row 2 gives 95
        // + 190 = 285.
        Assert.Equal(new Vector2(95 + 2 * 190, 95 + 190), above.GetComponent<RectTransform>().anchoredPosition);
        Assert.Same(top, At(3, 5));
        // The new top tile gets an Id above every earlier one.
        Assert.True(At(3, 6).Id > lastId);
    }

    [Fact]
    public void EdgeMarkers_SlideForEachSideAndOnlySideExitsGetRocks()
    {
        Launch();
        Do("play");
        Settle();
        OutputScript left = Marker("Left6"), top = Marker("Top1"), right = Marker("Right4"), road = Marker("Road2");
        Vector2 Moved(OutputScript m) => m.GetComponent<RectTransform>().anchoredPosition - m.startPosition;
        void Set(int x, int y, params int[] sides)
        {
            At(x, y).MatchBorders[0].List = sides.ToList();
            At(x, y).SetInputAndOutput();
        }
        // Sides 1 and 4 at the top-left tile open both the left and the top exits; side 2 opens
        // right at 5,4 and side 3 opens down at 2,1.
        Set(1, 6, 1, 4);
        Set(5, 4, 2);
        Set(2, 1, 3);
        Assert.Equal(new Vector2(110, 0), Moved(left));
        Assert.Equal(new Vector2(0, -120), Moved(top));
        Assert.Equal(new Vector2(-110, 0), Moved(right));
        Assert.Equal(new Vector2(0, -80), Moved(road));
        // Closing those exits returns every marker to its start and turns Road2's arrow red.
        Set(1, 6, 2, 3);
        Set(2, 1, 1);
        Assert.Equal(new Vector2(0, 0), Moved(left));
        Assert.Equal(new Vector2(0, 0), Moved(top));
        Assert.Equal(new Vector2(0, 0), Moved(road));
        Assert.Equal("red_arrow", scene.Pipes.PlayArea.transform.Find("Road2/ArrowImageObject/ArrowImage").GetComponent<Image>().sprite.name);

        // With row 6 locked, the opened left exit becomes a rock; the top exit stays a road
        // because only side exits are blocked.
        scene.Pipes.lockedOutputs.Add(new LockedOutputs { Points = 1, Row = 6 });
        Set(1, 6, 1, 4);
        Wait(0.8);
        Assert.Equal(OutputType.Block, left.pathType);
        Assert.Equal(OutputType.Road, top.pathType);
        Assert.False(scene.Pipes.PlayArea.transform.Find("RockLeft6").GetComponent<Image>().enabled);
    }
}
