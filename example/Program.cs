using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Does the engine's part: loads the scene, then reads commands (one a line) from the file named on
/// the command line, or from standard input, and runs the loop with them.
/// Usage: dotnet run --project example -- [script.txt] [--save DIR]   (or GAME_SAVE_DIR; ./save by default)
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string script = null;
        string save = Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? "save";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--save" && i + 1 < args.Length)
            {
                save = args[++i];
            }
            else
            {
                script = args[i];
            }
        }

        Host.Reset(Path.GetFullPath(save), true);
        // A fixed seed, so that a script plays the same way each time.
        UnityEngine.Random.InitState(1);
        Scene.Build();
        Commands commands = new Commands(Console.Out);
        commands.Run("wait 0.04");
        TextReader reader = script != null ? new StreamReader(script) : Console.In;
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            commands.Run(line);
        }
        return 0;
    }
}
