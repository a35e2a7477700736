using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the player does, in this process, on a fresh save folder; commands go through
/// the player's own command table and what the game prints is kept for the test to read.
/// </summary>
public sealed class GameRun : IDisposable
{
    public readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    /// <summary>The game, or with a scene name that sample scene as the start option --scene builds it.</summary>
    public GameRun(string save_folder = null, string scene = null)
    {
        if (save_folder != null) SaveFolder = save_folder;
        Directory.CreateDirectory(SaveFolder);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SaveFolder);
        Console.SetOut(output);
        Engine.DataPath = Program.FindDataPath();
        Engine.Reset();
        if (scene != null) SampleScenes.Load(scene);
        else GameScene.Build();
        Engine.Frame();
    }

    /// <summary>Runs the commands, one a line, and returns what the game printed meanwhile.</summary>
    public string Do(string commands)
    {
        output.GetStringBuilder().Clear();
        foreach (string line in commands.Split('\n'))
            if (line.Trim().Length > 0 && !Engine.QuitRequested) Commands.Run(line.Trim());
        return output.ToString();
    }

    public string Show()
    {
        return Do("show");
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
    }
}

/// <summary>The game server stand-in, started as the README's start does, on a fresh data folder.</summary>
public sealed class GameServerProcess : IDisposable
{
    readonly Process process;

    public GameServerProcess()
    {
        string exe = Path.Combine(Path.GetDirectoryName(Program.FindDataPath()), "stubs", "GameServer", "bin", "Debug", "net48", "GameServer.exe");
        var info = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        info.EnvironmentVariables["GAME_SERVER_DATA"] = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N"));
        process = Process.Start(info);
        for (int i = 0; i < 100; i++)
        {
            try { using (new TcpClient("127.0.0.1", 18650)) return; }
            catch (SocketException) { Thread.Sleep(100); }
        }
        throw new InvalidOperationException("the game server did not start");
    }

    public void Dispose()
    {
        if (!process.HasExited) process.Kill();
        process.WaitForExit();
    }
}
