using System;
using System.IO;
using UnityEngine;
using Xunit;

// The scene is one for the process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example program does (its scene, its commands) on a save folder of the
/// test's own, and reads what the screens show.
/// </summary>
public static class TestGame
{
    public static string SaveFolder;
    private static StringWriter _output;

    /// <summary>
    /// A first start on an empty save folder, or a second start on the last one (keepSave).
    /// </summary>
    public static Commands Start(bool keepSave = false, int seed = 1)
    {
        if (!keepSave)
        {
            SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        }

        Host.Reset(SaveFolder, keepSave);
        UnityEngine.Random.InitState(seed);
        Scene.Build();
        _output = new StringWriter();
        Commands commands = new Commands(_output);
        commands.Run("wait 0.04");
        return commands;
    }

    /// <summary>
    /// What the `screen` command prints now.
    /// </summary>
    public static string Screen(Commands commands)
    {
        _output.GetStringBuilder().Clear();
        commands.Run("screen");
        return _output.ToString();
    }
}
