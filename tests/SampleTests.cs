/*
 * Plays the catch and platformer sample scenes and runs the font tool, reading positions and
 * scores from the show output. Until polls the game in quarter-second steps, up to 200 times (50
 * seconds of game time). X pulls one object's x coordinate out of the printed text so that two
 * objects can be compared.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Player;
using Xunit;

/// <summary>Jobs 17 to 19: the catch game, the 2D platformer control and the font tool.</summary>
public class SampleTests
{
    /// <summary>Runs the game in steps of a quarter second until show prints the text; returns that show.</summary>
    static string Until(GameRun game, string text)
    {
        for (int i = 0; i < 200; i++)
        {
            string shown = game.Do("wait 0.25\nshow");
            if (shown.Contains(text)) return shown;
        }
        // Fails the test after 200 polls instead of looping forever.
        throw new Exception("never shown: " + text);
    }

    static string X(string shown, string name)
    {
        // Captures the number between "NAME at (" and the next comma, so "Hat at (-2.07, 0.00)"
        // gives "-2.07". A name that is not shown gives an empty string.
        return Regex.Match(shown, Regex.Escape(name) + @" at \((-?[0-9.]+),").Groups[1].Value;
    }

    [Fact]
    public void CatchGameStartsFollowsScoresExplodesAndRestarts()
    {
        using (var game = new GameRun(scene: "catch"))
        {
            Assert.Contains("StartButton", game.Show());
            game.Do("tap StartButton");
            Until(game, "Bomb(Clone)");
            string shown = game.Do("mouse Bomb(Clone)\nshow");
            // With the pointer on the bomb, the hat must stand at the bomb's x.
            Assert.Equal(X(shown, "Bomb(Clone)"), X(shown, "Hat"));
            shown = Until(game, "Explosion(Clone)");
            // Catching the bomb explodes it and takes the score to -20. Catching a ball later
            // brings it to -10, so a ball is worth +10.
            Assert.Contains("SCORE: -20", shown);
            Until(game, "Ball(Clone)");
            game.Do("mouse Ball(Clone)");
            Until(game, "SCORE: -10");
            Assert.Contains("GAME OVER", Until(game, "RestartButton"));
            shown = game.Do("tap RestartButton\nshow");
            // Restart resets the score and removes every clone, and the next Start tap must hide
            // its button.
            Assert.Contains("SCORE: 0", shown);
            Assert.DoesNotContain("Clone", shown);
            Assert.DoesNotContain("StartButton", game.Do("tap StartButton\nshow"));
        }
    }

    [Fact]
    public void TheHatIgnoresThePointerUntilStartAndStopsAtTheScreenEdge()
    {
        using (var game = new GameRun(scene: "catch"))
        {
            // Before Start the hat ignores the pointer and stays at 0. Afterwards, pointer x 0 and
            // 640 stop it at -2.07 and 2.07.
            Assert.Contains("Hat at (0.00, 0.00)", game.Do("mouse 0 500\nshow"));
            string shown = game.Do("tap StartButton\nmouse 0 500\nshow");
            Assert.Contains("Hat at (-2.07, 0.00)", shown);
            Assert.Contains("Hat at (2.07, 0.00)", game.Do("mouse 640 500\nshow"));
        }
    }

    [Fact]
    public void WhatFallsPastTheHatIsRemovedAndScoresNothing()
    {
        using (var game = new GameRun(scene: "catch"))
        {
            // With the hat parked at the left edge, a falling bomb is not caught. After 1.6
            // seconds more it must be gone, with no explosion and the score unchanged.
            game.Do("tap StartButton\nmouse 0 500");
            Until(game, "Bomb(Clone)");
            string shown = game.Do("wait 1.6\nshow");
            Assert.DoesNotContain("Explosion", shown);
            Assert.DoesNotContain("Bomb(Clone) at (1.47", shown);
            Assert.Contains("SCORE: 0", shown);
        }
    }

    [Fact]
    public void PlatformerCharacterRunsCrouchesJumpsAndFallingOffReloads()
    {
        using (var game = new GameRun(scene: "platformer"))
        {
            // Running right for one second gives Speed 1. Crouching for one more second gives
            // Speed 0.4 and moves the player 2.04 further (5.08 to 7.12).
            Assert.Contains("Player at (5.08, 0.00) Speed=1 Ground=True Crouch=False", game.Do("key RightArrow down\nwait 1\nshow"));
            Assert.Contains("Player at (7.12, 0.00) Speed=0.4 Ground=True Crouch=True", game.Do("key LeftControl down\nwait 1\nshow"));
            // Ten frames after the jump the player is 0.85 up and airborne, and 1.5 seconds later
            // it is grounded again.
            Assert.Contains("Player at (7.20, 0.85) Speed=0 Ground=False", game.Do("key LeftControl up\nkey RightArrow up\nkey Space\nframes 10\nshow"));
            Assert.Contains("Player at (7.20, 0.00) Speed=0 Ground=True", game.Do("wait 1.5\nshow"));
            // Running off the edge and falling reloads the scene, which puts the player back at
            // the origin.
            Assert.Contains("Player at (0.00, 0.00)", game.Do("key RightArrow down\nwait 0.8\nkey RightArrow up\nwait 1.5\nshow"));
        }
    }

    [Fact]
    public void TheFontToolWritesOneEntryPerCellAndSkipsEmptyCells()
    {
        string data = Path.Combine(Path.GetTempPath(), "font-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(data, "Fonts"));
        // The grid has two rows, "AB" and "@C". The expected output lists three entries in 8-pixel
        // cells: B at x=8 y=0 and C at x=8 y=8, with no entry for the @ cell.
        File.WriteAllText(Path.Combine(data, "Fonts", "grid.txt"), "AB\n@C\n");
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
        try
        {
            // Main must return 0 and write out_grid.txt beside the input file.
            Assert.Equal(0, Program.Main(new[] { "--font", "grid.txt" }));
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
        }
        string[] lines = File.ReadAllLines(Path.Combine(data, "Fonts", "out_grid.txt"));
        Assert.Equal("chars count=3", lines[0]);
        Assert.StartsWith("char id=66 x=8   y=0   width=8", lines[2]);
        Assert.StartsWith("char id=67 x=8   y=8 ", lines[3]);
        Assert.EndsWith("ch='C'", lines[3]);
        // One header line plus one line each for A, B and C makes four lines.
        Assert.Equal(4, lines.Length);
    }
}
