/*
 * Runs the game against an in-process GameServer on a loopback port chosen at construction and
 * checks sign-in, username checks, best-score upload, high-score list fetching and tournament
 * codes. Each test first seeds server-side accounts and scores through Say or Player, then
 * launches the game with Start or Launch, drives it with Do and polls with WaitFor until the
 * asserted state appears. Start must run before any scene state is read, and Dispose stops the
 * server before the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>The game against an in-process game server stand-in on a free port.</summary>
public class ServerTests : GameTest
{
    /// <summary>
    /// Static, so one client is shared by every test instance.
    /// </summary>
    static readonly HttpClient http = new HttpClient();
    readonly GameServer server;
    readonly string url;

    public ServerTests()
    {
        // Binding to port 0 makes the OS pick an unused port, and the probe is stopped so
        // GameServer can bind that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        url = $"http://127.0.0.1:{port}/";
        // SPRING maps to tournament id 7, which the tournament test expects back in the stored
        // score.
        server = new GameServer(port, new Dictionary<string, int> { ["SPRING"] = 7 });
        server.Start();
        // Matches the uuid used in Player("device-1", ...), so the launched game counts as bob's
        // device, and the platform id becomes player-device-1.
        SystemInfo.deviceUniqueIdentifier = "device-1";
    }

    public override void Dispose()
    {
        server.Stop();
        base.Dispose();
        // Removes the second prefs file that the username test switches to.
        File.Delete(prefs + "2");
    }

    // Launches a played-before device with the given stored values, against the server, 1 s rounds.
    void Start(params string[] stored)
    {
        // These two keys are written before the caller's pairs, so a caller can override them.
        PlayerPrefs.SetString("Version5", "stored");
        PlayerPrefs.SetString("Tutorial2", "{\"sbool\":false}");
        // Arguments are read as key/value pairs, e.g. ("Username", "bob"); an odd count throws
        // when reading stored[i + 1].
        for (int i = 0; i < stored.Length; i += 2) PlayerPrefs.SetString(stored[i], stored[i + 1]);
        // The one-second start time makes the round reach 0:00 quickly.
        Launch(setup: s => { s.Server.ServerUrl = url; s.Settings.StartTimeSeconds = 1; });
    }

    // What another device (or the stand-in's lists) says, posted straight to the server.
    string Say(string function, string uuid, string username = "", string a = "", string b = "") =>
        http.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string>
            { ["function"] = function, ["uuid"] = uuid, ["username"] = username, ["a"] = a, ["b"] = b }))
            .Result.Content.ReadAsStringAsync().Result;

    /// <summary>
    /// Registers the name with CheckUsername2 and posts a score only when it is positive, so
    /// Player("device-1", "bob") leaves bob without a score.
    /// </summary>
    void Player(string uuid, string name, int score = 0, string tournament = "")
    {
        Say("CheckUsername2", uuid, "", name);
        if (score > 0) Say("UpdateHighscore2", uuid, name, score.ToString(), tournament);
    }

    // Plays a round to 0:00, turns down the extra time with the given points and waits for the score popup.
    void Round(string button, int points)
    {
        UnityEngine.Random.InitState(1);   // a board with no chain at the start, so 0:00 comes at 1 s
        Do(button);
        // The extra-time popup showing means the round reached 0:00.
        WaitFor(() => scene.VideoAdd.gameObject.activeSelf);
        // Points are set before declining extra time so the score popup shows exactly this value.
        scene.Points.Point = points;
        Do("nomore");
        WaitFor(() => scene.Score.gameObject.activeSelf);
        Assert.Equal(points.ToString(), scene.Score.ScoreText.text);
    }

    /// <summary>
    /// Reads the persisted JSON rather than the in-memory object, so the asserts check what was
    /// saved.
    /// </summary>
    static ScoreObj Stored(string key) => JsonUtility.FromJson<ScoreObj>(PlayerPrefs.GetString(key));

    [Fact]
    public void SignInChecksAccountThenFetchesListAndUploadsUnsentBest()
    {
        Player("device-1", "bob");
        Player("device-9", "ann", 90);
        // The stored score JSON has no isUploaded, so it loads as not uploaded and must be sent at
        // sign-in.
        Start("Username", "bob", "Score", "{\"Score\":50}");
        WaitFor(() => scene.Prefs.Score.isUploaded && scene.Highscores.LoadedData != null && scene.Prefs.PlatformUserId != null);
        Assert.Equal("GooglePlay", PlayerPrefs.GetString("Platform"));
        Assert.Equal("player-device-1", PlayerPrefs.GetString("PlatformUserId"));
        Assert.Contains("ann", scene.Highscores.LoadedData.Names);
        Assert.Contains("\"ann\"", PlayerPrefs.GetString("HighscoreList"));
        Assert.True(Stored("Score").isUploaded);
        // bob's 50 appears on the server only because the game uploaded it.
        Assert.Equal("{\"Names\":[\"ann\",\"bob\"],\"Scores\":[90,50]}", Say("GetHighScore", "x"));
    }

    [Fact]
    public void UsernameTakenByAnotherDeviceThenTooShortThenFreeIsStored()
    {
        Start();
        WaitFor(() => scene.Username.gameObject.activeSelf);
        Do("name ann");
        Do("ok");
        WaitFor(() => PlayerPrefs.GetString("Username") == "ann");

        // A new prefs file and device id make the second launch a fresh device with no username.
        PlayerPrefs.path = prefs + "2";
        SystemInfo.deviceUniqueIdentifier = "device-2";
        Start();
        Wait(0.5);
        // The dialog is still hidden after half a second and only appears later.
        Assert.False(scene.Username.gameObject.activeSelf);
        WaitFor(() => scene.Username.gameObject.activeSelf);
        Do("name ann");
        Do("ok");
        WaitFor(() => scene.Username.ErrorMessage.gameObject.activeSelf);
        Assert.True(scene.Username.ErrorMessage.gameObject.activeSelf);
        Assert.Equal("Username is already taken!", scene.Username.ErrorMessage.text);
        Do("name ab");
        Do("ok");
        // Asserted right after ok with no wait.
        Assert.Equal("Username is too short!", scene.Username.ErrorMessage.text);
        Assert.True(scene.Username.gameObject.activeSelf);
        Do("name bob");
        Do("ok");
        WaitFor(() => !scene.Username.gameObject.activeSelf);
        Assert.False(scene.Username.gameObject.activeSelf);
        Assert.Equal("bob", PlayerPrefs.GetString("Username"));
    }

    [Fact]
    public void RoundBestKeptUploadedListFetchedAndLoadedAtNextLaunch()
    {
        Player("device-1", "bob");
        Start("Username", "bob");
        WaitFor(() => scene.Highscores.LoadedData != null);
        // ann is added after the first fetch, so she appears only if the list is fetched again
        // after the round.
        Player("device-9", "ann", 90);
        Round("play", 40);
        WaitFor(() => scene.Prefs.Score.isUploaded && scene.Highscores.LoadedData.Names.Contains("ann"));
        ScoreObj best = Stored("Score");
        Assert.Equal((40, true), (best.Score, best.isUploaded));
        Assert.Contains("\"ann\"", PlayerPrefs.GetString("HighscoreList"));

        // The list is read with no wait, so it must be loaded during launch from what was stored.
        Launch();
        Assert.Contains("ann", scene.Highscores.LoadedData.Names);
    }

    [Fact]
    public void TournamentCodeCheckedAndFairBestUploadedWithItsId()
    {
        Player("device-1", "bob");
        // The stored tournament best of 25 carries id 7, matching SPRING.
        Start("Username", "bob", "TournamentCode", "SPRING", "TournamentScore", "{\"Score\":25,\"TournamentId\":7}");
        WaitFor(() => scene.Prefs.TournamentScore.isUploaded && scene.Highscores.TournamentData != null);
        Assert.Equal("{\"Names\":[\"bob\"],\"Scores\":[25]}", Say("GetTournamentHighScore", "x"));
        Assert.Equal(7, scene.Prefs.TournamentScore.TournamentId);
        Assert.NotNull(scene.Highscores.TournamentData.Names);
        Round("fair", 30);
        WaitFor(() => scene.Prefs.TournamentScore.isUploaded);
        ScoreObj best = Stored("TournamentScore");
        Assert.Equal((30, true, 7), (best.Score, best.isUploaded, best.TournamentId));
        // The ordinary best stays 0, so the tournament round did not change it.
        Assert.Equal(0, scene.Prefs.Score.Score);
        Assert.Equal("{\"Names\":[\"bob\"],\"Scores\":[30]}", Say("GetTournamentHighScore", "x"));
    }

    [Fact]
    public void UnknownTournamentCodeShowsInvalidCode()
    {
        // WINTER is not in the server's tournament codes.
        Start("Username", "bob", "TournamentCode", "WINTER");
        WaitFor(() => scene.Message.gameObject.activeSelf);
        Assert.Equal("Invalid tournament code!", scene.Message.MessageText.text);
        Assert.Equal(0, scene.Prefs.TournamentScore.TournamentId);
    }

    [Fact]
    public void NoServerShowsNoInternetAndPlayGoesOn()
    {
        // Launch skips Start's setup, so the game is not pointed at the in-process server.
        Launch();
        WaitFor(() => scene.Message.gameObject.activeSelf);
        Assert.Equal("No internet connection!", scene.Message.MessageText.text);
        Do("close");
        Do("play");
        Wait(0.1);
        Assert.True(scene.Pipes.isGameStarted);
        Assert.Equal(30, scene.Pipes.AllPipes.Count);
    }
}
