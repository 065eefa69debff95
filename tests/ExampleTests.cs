/*
 * Runs the example round script through Program.Main with a fresh save folder and captured console
 * output, then checks the printed text and the final state: no error lines, a game-over score
 * shown, the home screen active and a positive best score.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ExampleTests
{
    [Fact]
    public void RoundScriptPlaysOneRoundAndEndsOnTheHomeScreen()
    {
        string root = AppContext.BaseDirectory;
        // Climbs parent folders from the build output until one holds example/round.txt.
        while (!File.Exists(Path.Combine(root, "example", "round.txt")))
        {
            root = Path.GetDirectoryName(root);
        }
        string save = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Program.Main(new[] { Path.Combine(root, "example", "round.txt"), "--save", save });
        }
        finally
        {
            Console.SetOut(console);
        }

        string text = output.ToString();
        Assert.DoesNotContain("error:", text);
        Assert.Contains("GameOverScoreText", text);
        Assert.True(UIManager.Instance.references.Home.activeSelf);
        Assert.True(GameManager.instance.BestScore > 0);
    }
}
