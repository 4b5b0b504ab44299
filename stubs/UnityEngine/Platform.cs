// Stand-in for Unity 4's UnityEngine (not Unity): the log, the application, screen, touch input,
// player preferences and the movie player of a device.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Log and LogWarning print to standard output, LogError to standard error.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
    }

    /// <summary>The running application; the host's part sets its paths, and isEditor for an editor run.</summary>
    public static class Application
    {
        public static int targetFrameRate = -1;
        public static bool isEditor;
        public static string dataPath;
        public static string streamingAssetsPath;
        public static string persistentDataPath;

        /// <summary>Ends the run: the player loop runs no more frames.</summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerLoopStandIn.hasQuit = true;
        }
    }

    /// <summary>The screen's size in pixels, which the host may change.</summary>
    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    /// <summary>One finger on the screen; the host sets its values.</summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>The fingers now on the screen, which the host sets.</summary>
    public static class Input
    {
        public static Touch[] touches = new Touch[0];

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index) { return touches[index]; }
    }

    /// <summary>Preferences kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> _ints = new Dictionary<string, int>();

        public static bool HasKey(string key) { return _ints.ContainsKey(key); }
        public static void SetInt(string key, int value) { _ints[key] = value; }

        /// <summary>Nothing to write: the preferences live in memory.</summary>
        public static void Save() { }

        public static void DeleteAll() { _ints.Clear(); }
    }

    public enum FullScreenMovieControlMode
    {
        Full,
        Minimal,
        CancelOnInput,
        Hidden
    }

    public static class Handheld
    {
        /// <summary>No device screen here: the movie ends at once.</summary>
        public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
        }
    }
}
