using System;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the scene the example builds in the stand-in engine, with its own PlayerPrefs file and
/// the console captured; tests share the engine, so they run one at a time.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
    protected readonly StringWriter output = new StringWriter();
    protected SceneBuilder scene;

    protected GameTest()
    {
        Console.SetOut(output);
        PlayerPrefs.path = prefs;
        Pipe.BlockRotate = false;
        MivatroSettings.NoAds = true;
        UnityEngine.Random.InitState(7);
    }

    /// <summary>Launches the game; unless it is a first launch, the tutorial has been played.</summary>
    protected SceneBuilder Launch(bool firstLaunch = false, Action<SceneBuilder> setup = null)
    {
        if (!firstLaunch && !File.Exists(prefs))
        {
            PlayerPrefs.SetString("Version5", "stored");
            PlayerPrefs.SetString("Tutorial2", "{\"sbool\":false}");
        }
        scene = SceneBuilder.Build();
        scene.Server.ServerUrl = "http://127.0.0.1:9/";
        setup?.Invoke(scene);
        Engine.Load();
        Engine.Frame();
        return scene;
    }

    /// <summary>Gives a command as typed at the example's prompt.</summary>
    protected void Do(string command)
    {
        string[] words = command.Split(' ', 2);
        Program.Do(scene, words[0], words.Length > 1 ? words[1] : "");
    }

    protected void Wait(double seconds) => Engine.Run(seconds);

    /// <summary>Runs frames until the condition holds, for ten seconds at most.</summary>
    protected void WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 100 && !condition(); i++) Wait(0.1);
    }

    protected Pipe At(int x, int y) => scene.Pipes.AllPipes.First(p => p.x == x && p.y == y);

    protected OutputScript Marker(string name) => scene.Pipes.PlayArea.transform.Find(name).GetComponent<OutputScript>();

    public virtual void Dispose()
    {
        Engine.NewScene();
        File.Delete(prefs);
    }
}
