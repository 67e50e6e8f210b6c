using System;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Torrobex.API;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A clean world for one test: the working folder at the repo root (Resources finds Assets/Resources
// there), a temp PERSISTENT_DATA_PATH, and no engine objects, player record or cached SecurePrefs
// profile left from an earlier test. Dispose puts it all back.
public class TestWorld : IDisposable
{
    const BindingFlags PrivateStatic = BindingFlags.NonPublic | BindingFlags.Static;

    public readonly string dataPath;
    readonly string oldDataPath;
    readonly string oldWorkDir;

    public TestWorld()
    {
        oldWorkDir = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(RepoRoot());
        oldDataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
        dataPath = Path.Combine(Path.GetTempPath(), "tw-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        Restart();
    }

    public void Dispose()
    {
        Restart();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", oldDataPath);
        Directory.SetCurrentDirectory(oldWorkDir);
        if (Directory.Exists(dataPath))
        {
            Directory.Delete(dataPath, true);
        }
    }

    static string RepoRoot([CallerFilePath] string thisFile = "")
    {
        return Path.GetDirectoryName(Path.GetDirectoryName(thisFile));
    }

    // What a new process starts from.
    public static void Restart()
    {
        EngineLoop.Reset();
        PlayerData.isSaveEnabled = false;
        typeof(PlayerData).GetField("instance", PrivateStatic).SetValue(null, null);
        typeof(bfgRave).GetField("raveId", PrivateStatic).SetValue(null, null);
        ((IDictionary)typeof(SecurePrefs).GetField("localCache", PrivateStatic).GetValue(null)).Clear();
    }

    // As the player starts: the boot scene, then the splash's animation event, which lets the
    // loading into the level begin.
    public static void CloseSplash()
    {
        EngineLoop.Start(typeof(Level).Assembly);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Boot");
        EngineLoop.Frames(5);
        GameObject.Find("UISplash").SendMessage("OnClose");
    }

    // A view's button, clicked as a player clicks it (only a shown, interactable one answers), and
    // the frames in which what it opens comes up.
    public static void Click(string path)
    {
        GameObject go = GameObject.Find(path);
        Button button = go == null ? null : go.GetComponent<Button>();
        Assert.True(button != null && button.interactable, path + " answers no click");
        button.onClick.Invoke();
        EngineLoop.Frames(2);
    }

    // Frames until the condition holds, at most maxFrames.
    public static bool FramesUntil(Func<bool> done, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
        {
            EngineLoop.Frame();
        }
        return done();
    }

    // Frames until the condition holds, with a pause between them for work on other threads.
    public static bool RunUntil(Func<bool> done, int seconds)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done())
        {
            if (watch.Elapsed.TotalSeconds > seconds)
            {
                return false;
            }
            EngineLoop.Frame();
            Thread.Sleep(5);
        }
        return true;
    }
}
