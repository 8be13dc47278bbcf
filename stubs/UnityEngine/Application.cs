// Stand-in for the Unity engine's platform services: Application, Screen, Input, TouchScreenKeyboard,
// SystemInfo, PlayerPrefs (a file in the data folder) and Debug (one line each on standard output).
// The host sets the screen, the language, the reachability and the input before a frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
        Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish,
        Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static string identifier = "com.coloring.app";
        public static string version = "1.0";
        public static int targetFrameRate = -1;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool quitRequested;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "coloring");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url) => Console.WriteLine("[Application] OpenURL " + url);
        public static void Quit() { quitRequested = true; Console.WriteLine("[Application] Quit"); }
    }

    public struct Resolution
    {
        public int width, height;
        public override string ToString() => width + " x " + height;
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static float dpi = 420;
        public static bool fullScreen = true;
        public static int sleepTimeout = -2;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
    }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        static readonly List<Touch> touches = new List<Touch>();
        static bool mouseHeld, mouseDown, mouseUp;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool anyKeyDown => keysDown.Count > 0 || mouseDown;

        // The host's input for the next frame: the first finger doubles as the mouse, as on a phone.
        public static void SetPointer(Vector2 position, bool held)
        {
            mouseDown |= held && !mouseHeld;
            mouseUp |= !held && mouseHeld;
            mouseHeld = held;
            mousePosition = position;
            touches.Clear();
            if (held) touches.Add(new Touch { position = position });
        }

        public static void SetTouches(params Vector2[] positions)
        {
            touches.Clear();
            foreach (Vector2 p in positions) touches.Add(new Touch { position = p });
            if (positions.Length > 0) { mouseDown |= !mouseHeld; mouseHeld = true; mousePosition = positions[0]; }
            else { mouseUp |= mouseHeld; mouseHeld = false; }
        }

        public static void PressKey(KeyCode key) => keysDown.Add(key);

        internal static void BeginFrame() { }

        internal static void EndFrame()
        {
            mouseDown = mouseUp = false;
            keysDown.Clear();
        }
    }

    public enum TouchScreenKeyboardType { Default }

    public class TouchScreenKeyboard
    {
        public static TouchScreenKeyboard current;
        public string text;
        public bool active = true;
        public bool done;
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type) => current = new TouchScreenKeyboard { text = text };
    }

    public static class SystemInfo
    {
        public static string operatingSystem => "Android OS 13 / API-33";
        public static int systemMemorySize => 4096;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string File => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        // One line a key: type letter, tab, key, tab, value.
        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (System.IO.File.Exists(File))
                    foreach (string line in System.IO.File.ReadAllLines(File))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length < 3) continue;
                        string v = Unescape(string.Join("\t", p.Skip(2)));
                        values[Unescape(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
                            : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
                return values;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t");
        static string Unescape(string s) => s.Replace("\\t", "\t").Replace("\\n", "\n").Replace("\\\\", "\\");

        public static void Save()
        {
            if (values == null) return;
            System.IO.File.WriteAllLines(File, values.Select(kv =>
                (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(kv.Key) + "\t" +
                Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
        }

        // Forgets what was read, so that the next use reads the file of the current data folder.
        public static void Reload() => values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception)
        {
            Exceptions++;
            Console.WriteLine("Exception: " + exception);
        }
        // How many exceptions the engine caught and logged, as Unity's console counts them.
        public static int Exceptions { get; private set; }
    }
}
