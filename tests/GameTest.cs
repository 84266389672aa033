using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

// The game keeps singletons and one frame loop, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game through the player, as a user would, and drives it by the player's commands.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string Data = Directory.CreateTempSubdirectory("vn-test").FullName;
    protected readonly List<string> Log = new();
    readonly Action<LogType, string> onLog;

    protected GameTest()
    {
        Runner.RealTime = false;
        onLog = (type, message) => { lock (Log) Log.Add($"[{type}] {message}"); };
        Debug.Logged += onLog;
    }

    /// <summary>No test reaches the fixed message host: the message URL points at this machine.</summary>
    protected Options Options(string firstScene = "Loading") =>
        new Options { DataDir = Data, FirstScene = firstScene, MessageUrl = "http://127.0.0.1:1/" };

    protected void Start(Options options) => Boot.Start(options);

    /// <summary>Starts at the home screen and waits until its menu is ready.</summary>
    protected void Home(Options options = null)
    {
        Start(options ?? Options());
        Until("Background: raw image HomeScreen_Ready");
    }

    protected bool OverlaySeen;

    /// <summary>Opens the main scene, on the given startup script if any, until its first line ran.</summary>
    protected void MainGame(params string[] story)
    {
        var options = Options("MainGame");
        if (story.Length > 0)
        {
            options.ScriptsDir = Directory.CreateDirectory(Path.Combine(Data, "scripts")).FullName;
            File.WriteAllLines(Path.Combine(options.ScriptsDir, "startup.txt"), story);
        }
        Start(options);
        Until(() =>
        {
            var screen = Screen();
            OverlaySeen |= screen.Contains("LoadingDescription: text \"Loading Script... (");
            return Logged().Contains("Running:") && !screen.Contains("LoadingScreenRoot");
        });
    }

    /// <summary>Makes a change and runs the component's OnValidate outside play mode, as the editor's inspector does.</summary>
    protected static void EditMode(Component component, Action change)
    {
        var playing = typeof(Application).GetProperty("isPlaying");
        playing.SetValue(null, false);
        try
        {
            change();
            component.GetType().GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(component, null);
        }
        finally { playing.SetValue(null, true); }
    }

    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    protected string Do(params string[] commands) => string.Concat(commands.Select(Commands.Execute));

    protected string Screen() => Commands.Screen();

    protected static T Find<T>() => Engine.Roots.SelectMany(r => r.GetComponentsInChildren<T>(true)).First();

    protected string Logged() { lock (Log) return string.Join("\n", Log); }

    /// <summary>Runs frames until the condition holds, for at most some seconds of real time.</summary>
    protected void Until(Func<bool> done, float seconds = 30)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < seconds) Runner.Frame();
        Assert.True(done(), "timed out; log:\n" + Logged() + "\n" + Screen());
    }

    protected void Until(string onScreen, float seconds = 30) => Until(() => Screen().Contains(onScreen), seconds);

    public void Dispose()
    {
        Debug.Logged -= onLog;
        Directory.Delete(Data, true);
    }
}
