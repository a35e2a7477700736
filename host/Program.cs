// The player: does what the engine did from the scene. It builds the scene's objects, runs the
// frame loop and reads typed commands from standard input, one a line (see the README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Engine.DataPath = FindDataPath();
            Engine.Reset();
            if (args.Length == 2 && args[0] == "--font") { SampleScenes.FontTool(args[1]); return 0; }
            if (args.Length == 2 && args[0] == "--scene") SampleScenes.Load(args[1]);
            else GameScene.Build();
            Engine.Frame();
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                try
                {
                    Commands.Run(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e));
                }
            }
            return 0;
        }

        /// <summary>The data/ folder: GAME_DATA_PATH, else the nearest data/ above the program.</summary>
        public static string FindDataPath()
        {
            string set = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
            if (!string.IsNullOrEmpty(set)) return Path.GetFullPath(set);
            for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "data");
                if (File.Exists(Path.Combine(candidate, "UICollections.json"))) return candidate;
            }
            throw new DirectoryNotFoundException("data/ not found; set GAME_DATA_PATH");
        }
    }
}
