// Stand-in for UnityEngine's static services: Time, Input (set frame by frame by the start), PlayerPrefs (kept in a file),
// Application, SystemInfo, Screen, Debug, Handheld, GUIUtility and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// These are plain fields that nothing in this stub advances, while Unity's engine sets
        /// deltaTime and time each frame and keeps them read-only.
        /// </summary>
        public static float deltaTime;
        public static float time;
        public static float timeScale = 1;
    }

    public enum KeyCode { A, C, S, Tab, Escape, LeftShift, UpArrow, DownArrow, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, F1, F2, F3, F4, F5, F6, F7 }
    public enum TouchPhase { Began, Moved, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>Key and mouse state; the start sets it before each frame, Down/Up last one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        public static Vector3 mousePosition;
        public static Vector3 acceleration;
        public static Touch[] touches = new Touch[0];
        public static int touchCount => touches.Length;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed) held.Add(key);
            if (!pressed && held.Remove(key)) up.Add(key);
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && !mouseHeld[button]) mouseDown[button] = true;
            if (!pressed && mouseHeld[button]) mouseUp[button] = true;
            mouseHeld[button] = pressed;
        }

        internal static void EndFrame()
        {
            up.Clear();
            Array.Clear(mouseDown, 0, 3);
            Array.Clear(mouseUp, 0, 3);
        }
    }

    /// <summary>Kept in a file (UNITY_PREFS_FILE, or playerprefs.txt in the working folder) so values last between starts.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Environment.GetEnvironmentVariable("UNITY_PREFS_FILE") ?? "playerprefs.txt";

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return values;
            }
        }

        static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in Values) sb.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
            File.WriteAllText(FilePath, sb.ToString());
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char n = s[++i];
                sb.Append(n == 'n' ? '\n' : n == 'r' ? '\r' : n == 't' ? '\t' : n);
            }
            return sb.ToString();
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        /// <summary>For the tests, which start runs from empty prefs (the game never calls it).</summary>
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        /// <summary>
        /// Ints are stored as text, so GetString on a key set by SetInt returns its digits here,
        /// where Unity returns the default.
        /// </summary>
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        /// <summary>
        /// Each SetInt, SetString and DeleteKey rewrites the whole file at once, whereas Unity
        /// keeps changes in memory until PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); Save(); }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
    }

    public enum RuntimePlatform { WindowsPlayer, Android, IPhonePlayer }
    public enum NetworkReachability { NotReachable }
    public enum OperatingSystemFamily { Other, Windows }

    public static class Application
    {
        /// <summary>src/Assets, found from the working folder upwards (or UNITY_DATA_PATH).</summary>
        public static string dataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? FindAssets();
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static string version = "1.532";
        public static string productName = "深渊道具包";
        public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
        public static NetworkReachability internetReachability = NetworkReachability.NotReachable;
        public static bool isQuitting;

        /// <summary>
        /// Prints the address instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);
        /// <summary>
        /// Only sets the flag and prints, while Unity closes the player.
        /// </summary>
        public static void Quit() { isQuitting = true; Console.WriteLine("[Quit]"); }

        static string FindAssets()
        {
            for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "src", "Assets"))) return Path.Combine(d.FullName, "src", "Assets").Replace('\\', '/');
            return "Assets";
        }
    }

    public static class SystemInfo
    {
        public static OperatingSystemFamily operatingSystemFamily = OperatingSystemFamily.Windows;
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class Debug
    {
        public static bool quiet = Environment.GetEnvironmentVariable("UNITY_QUIET_LOG") == "1";
        /// <summary>
        /// Messages are dropped while quiet is set; Unity's Debug.Log has no such switch.
        /// </summary>
        public static void Log(object message) { if (!quiet) Console.WriteLine("[Log] " + message); }
        public static void LogException(Exception e) => Console.WriteLine("[Exception] " + e);
    }

    public static class Handheld
    {
        /// <summary>
        /// Prints a line instead of vibrating.
        /// </summary>
        public static void Vibrate() => Console.WriteLine("[Vibrate]");
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer = "";
    }
}
