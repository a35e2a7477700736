// Stand-in of the Unity engine (UnityEngine): Application (paths, OpenURL, Quit, LoadLevel), SystemInfo and Debug.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static int levelIndex;

        /// $PERSISTENT_DATA_PATH, else ./save; created when read.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "save");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string dataPath => Engine.DataPath;
        public static bool isPlaying => true;
        public static bool isEditor => false;

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        /// Sends OnApplicationQuit to every active MonoBehaviour, then sets Engine.QuitRequested.
        public static void Quit() => Engine.SendQuit();

        public static int loadedLevel => levelIndex;
        public static string loadedLevelName => Engine.LevelName;
        /// At the end of the frame every object (but DontDestroyOnLoad ones) is destroyed and Engine.LevelLoader rebuilds the level.
        public static void LoadLevel(string name) => Engine.levelToLoad = name;
        /// Index of the loaded level reloads it by name; another index is passed on as its number.
        public static void LoadLevel(int index)
        {
            Engine.levelToLoad = index == levelIndex ? Engine.LevelName : index.ToString();
            levelIndex = index;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel => "StandIn";
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    /// Prints each message as one line on standard output.
    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();
        public static void Log(object message) => Console.WriteLine(Text(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.WriteLine(Text(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.WriteLine(Text(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Console.WriteLine(exception);
    }
}
