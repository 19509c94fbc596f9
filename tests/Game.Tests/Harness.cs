using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's frame loop and the game's singletons are global: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh start for a test: no objects, a new empty data folder, PlayerPrefs read from it.</summary>
public static class Harness
{
    static int runs;

    public static string Fresh()
    {
        Engine.Reset();
        string home = Path.Combine(Path.GetTempPath(), "gametest_" + Environment.ProcessId + "_" + ++runs);
        if (Directory.Exists(home)) Directory.Delete(home, true);
        Directory.CreateDirectory(home);
        Environment.SetEnvironmentVariable("GAME_HOME", home);
        PlayerPrefs.Reload();
        return home;
    }

    /// <summary>A folder of the test data (tests/Game.Tests/Data).</summary>
    public static string Data(string name) => Path.Combine(AppContext.BaseDirectory, "Data", name);
}
