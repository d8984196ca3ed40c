// Stand-in for Unity's Application, PlayerPrefs, Resources, TextAsset, SystemInfo and platform enums (settings from environment variables).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
        English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18, Hugarian = 18,
        Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27,
        Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string text, string stack, LogType type) { logMessageReceived?.Invoke(text, stack, type); }

        internal static string DataDir
        {
            get
            {
                var d = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(d)) d = Path.Combine(Path.GetTempPath(), "game-standin-data");
                Directory.CreateDirectory(d);
                return d;
            }
        }
        public static string persistentDataPath { get { return DataDir; } }
        public static string temporaryCachePath { get { var d = Path.Combine(DataDir, "cache"); Directory.CreateDirectory(d); return d; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static SystemLanguage systemLanguage
        {
            get { return Enum.TryParse(Environment.GetEnvironmentVariable("GAME_SYSTEM_LANGUAGE") ?? "", true, out SystemLanguage l) ? l : SystemLanguage.English; }
        }
        public static NetworkReachability internetReachability { get { return StandIn.InternetReachability; } }
        /// <summary>
        /// Always Android here, and the flags below always describe a focused, non-editor mobile
        /// player, whatever machine runs the code.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static string version { get { return Environment.GetEnvironmentVariable("GAME_APP_VERSION") ?? "1.0.0"; } }
        public static string identifier { get { return "com.example.game"; } }
        public static string bundleIdentifier { get { return identifier; } }
        public static string productName { get { return "Game"; } }
        public static string companyName { get { return "Company"; } }
        public static string unityVersion { get { return "5.6.0f1"; } }
        public static string cloudProjectId { get { return ""; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Only records and prints the URL; nothing is opened, unlike Unity, which hands the URL to
        /// the system.
        /// </summary>
        public static void OpenURL(string url) { StandIn.OpenedUrls.Add(url); Console.WriteLine("OpenURL: " + url); }
        /// <summary>
        /// Only sets a flag, while Unity's Application.Quit ends the player.
        /// </summary>
        public static void Quit() { StandIn.QuitRequested = true; }
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "standin-device-0001"; } }
        public static string deviceModel { get { return "StandIn Device"; } }
        public static string deviceName { get { return "StandIn"; } }
        public static string operatingSystem { get { return "Android OS 8.0.0 / API-26"; } }
        public static int systemMemorySize { get { return 2048; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
    }

    /// <summary>
    /// Set and Delete calls change only the in-memory table, and in this class only Save writes the
    /// file; Unity also saves PlayerPrefs when the application quits.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string FilePath { get { return Path.Combine(Application.DataDir, "PlayerPrefs.txt"); } }
        static Dictionary<string, object> Values { get { if (s_Values == null) Load(); return s_Values; } }

        internal static void Load()
        {
            s_Values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var p = line.Split('\t'); if (p.Length != 3) continue;
                var key = Unescape(p[1]); var v = Unescape(p[2]);
                switch (p[0])
                {
                    case "i": s_Values[key] = int.Parse(v, CultureInfo.InvariantCulture); break;
                    case "f": s_Values[key] = float.Parse(v, CultureInfo.InvariantCulture); break;
                    default: s_Values[key] = v; break;
                }
            }
        }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length) { var c = s[++i]; b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c); }
                else b.Append(s[i]);
            }
            return b.ToString();
        }
        public static void Save()
        {
            var lines = Values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(kv.Key) + "\t" +
                Escape(kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
            File.WriteAllLines(FilePath, lines);
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; m_Name = name; }
        public string text
        {
            get
            {
                var b = m_Bytes; int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, start, b.Length - start);
            }
        }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();

        /// <summary>
        /// Finds only files under a Resources folder beside the program, tried against a fixed list
        /// of extensions, and returns each one as a TextAsset; Unity's Load also gives prefabs,
        /// textures and other assets.
        /// </summary>
        public static Object Load(string path)
        {
            if (s_Registered.TryGetValue(path, out var o) && o) return o;
            var baseDir = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (var ext in new[] { ".txt", ".bytes", ".json", ".xml", ".csv", "" })
            {
                var f = Path.Combine(baseDir, path + ext);
                if (File.Exists(f)) { var t = new TextAsset(File.ReadAllBytes(f), Path.GetFileName(path)); s_Registered[path] = t; return t; }
            }
            return null;
        }
        public static Object Load(string path, Type systemTypeInstance) { return Cast(Load(path), systemTypeInstance); }
        public static T Load<T>(string path) where T : Object { return (T)Cast(Load(path), typeof(T)); }
        static Object Cast(Object o, Type t)
        {
            if (o == null) return null;
            if (t.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(t)) return go.GetComponent(t);
            return null;
        }
        /// <summary>
        /// Scans no files: it returns only entries that were already loaded or registered under the
        /// path, whereas Unity loads every asset in the folder.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var prefix = path.TrimEnd('/') + "/";
            return s_Registered.Where(kv => path == "" || kv.Key.StartsWith(prefix)).Select(kv => Cast(kv.Value, typeof(T))).OfType<T>().ToArray();
        }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        /// <summary>
        /// The request is finished before it returns, unlike Unity, where the load completes on a
        /// later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) { var r = new ResourceRequest { m_Asset = Load(path, type) }; r.Complete(); return r; }
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            var key = "builtin:" + path;
            // Builds a new empty object of the requested type, named after the path, instead of
            // giving Unity's built-in asset.
            if (!s_Registered.TryGetValue(key, out var o) || !o) { o = (Object)Activator.CreateInstance(typeof(T), true); o.name = System.IO.Path.GetFileNameWithoutExtension(path); s_Registered[key] = o; }
            return (T)o;
        }
        /// <summary>
        /// Does nothing here; Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}
