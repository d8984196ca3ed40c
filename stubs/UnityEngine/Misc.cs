// Stand-in for small Unity APIs: SceneManagement, CrashReporting, AndroidJavaClass/AndroidJavaObject.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string m_Name;
        internal int m_Index;
        public string name { get { return m_Name; } }
        /// <summary>
        /// Unity gives the scene asset's real path. Here the path is always built from a fixed
        /// folder and the scene name.
        /// </summary>
        public string path { get { return "Assets/Scenes/" + m_Name + ".unity"; } }
        public int buildIndex { get { return m_Index; } }
        public bool isLoaded { get { return m_Name != null && m_Name == SceneManager.GetActiveScene().m_Name; } }
        public bool IsValid() { return m_Name != null; }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public GameObject[] GetRootGameObjects() { var l = new List<GameObject>(); foreach (var g in Engine.Objects) if (g.m_Transform.m_Parent == null && !g.m_Destroyed) l.Add(g); return l.ToArray(); }
        public static bool operator ==(Scene a, Scene b) { return a.m_Name == b.m_Name; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Name != b.m_Name; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return m_Name == null ? 0 : m_Name.GetHashCode(); }
    }

    public static class SceneManager
    {
        static Scene s_Active;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        /// <summary>
        /// Unity counts every loaded scene, so additive loads raise it. Here it is always 1,
        /// because only one active scene is kept.
        /// </summary>
        public static int sceneCount { get { return 1; } }
        public static int sceneCountInBuildSettings { get { return StandIn.Scenes.Count; } }

        internal static void SetActive(string name)
        {
            var old = s_Active;
            var i = 0; foreach (var k in StandIn.Scenes.Keys) { if (k == name) break; i++; }
            s_Active = new Scene { m_Name = name, m_Index = i };
            if (old.m_Name != null) sceneUnloaded?.Invoke(old);
            activeSceneChanged?.Invoke(old, s_Active);
        }
        internal static void Reset() { s_Active = new Scene(); }
        internal static void RaiseLoaded(string name) { sceneLoaded?.Invoke(s_Active, LoadSceneMode.Single); }
        public static Scene GetActiveScene() { return s_Active; }
        public static Scene GetSceneByName(string name) { return s_Active.m_Name == name ? s_Active : new Scene(); }
        public static bool SetActiveScene(Scene scene) { return scene == s_Active; }
        static string NameOf(int index) { var i = 0; foreach (var k in StandIn.Scenes.Keys) { if (i++ == index) return k; } return "#" + index; }

        /// <summary>Carried out at the end of the current frame.</summary>
        public static void LoadScene(string sceneName) { Engine.PendingScene = sceneName; }
        /// <summary>
        /// The mode is ignored, so Additive acts like Single and replaces the current scene. Unity
        /// would load the new scene alongside the one already open.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex)); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex)); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { LoadScene(sceneName); var op = new AsyncOperation(); Engine.PendingSceneOps.Add(op); return op; }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(sceneName); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex)); }
    }
}

namespace UnityEngine
{
    /// <summary>Android Java bridge: plausible answers, never throws.</summary>
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string m_ClassName;
        readonly Dictionary<string, object> m_Fields = new Dictionary<string, object>();
        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className ?? ""; }
        public void Dispose() { }

        internal static object Answer(string className, string method, Type type, object[] args)
        {
            if (StandIn.JavaCalls.TryGetValue(className + "." + method, out var plugin)) return plugin(args);
            switch (method)
            {
                case "currentActivity": return new AndroidJavaObject("android.app.Activity");
                case "getApplicationContext": return new AndroidJavaObject("android.content.Context");
                case "getPackageManager": return new AndroidJavaObject("android.content.pm.PackageManager");
                case "getPackageInfo": return new AndroidJavaObject("android.content.pm.PackageInfo");
                case "getPackageName": return Application.identifier;
                case "versionName": return Application.version;
                case "versionCode": return 1;
                case "getAdvertisingIdInfo": return new AndroidJavaObject("com.google.android.gms.ads.identifier.AdvertisingIdClient$Info");
                case "getId": return className.EndsWith("$Info") ? "00000000-0000-0000-0000-000000000000" : null;
                case "isLimitAdTrackingEnabled": return false;
            }
            // A method that has no registered plugin and no case above gives null here, or the
            // default value for a value type. Unity would call the real Java method instead.
            return null;
        }
        static T As<T>(object v)
        {
            if (v is T t) return t;
            if (typeof(T) == typeof(AndroidJavaObject) || typeof(T) == typeof(AndroidJavaClass)) return default(T);
            return default(T);
        }
        /// <summary>
        /// Does nothing, whereas Unity invokes the named Java method. A plugin in StandIn.JavaCalls
        /// is consulted only by the calls that return a value.
        /// </summary>
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return As<T>(Answer(m_ClassName, methodName, typeof(T), args)); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return As<T>(Answer(m_ClassName, methodName, typeof(T), args)); }
        public T Get<T>(string fieldName) { return m_Fields.TryGetValue(fieldName, out var v) ? As<T>(v) : As<T>(Answer(m_ClassName, fieldName, typeof(T), null)); }
        public void Set<T>(string fieldName, T val) { m_Fields[fieldName] = val; }
        public T GetStatic<T>(string fieldName) { return Get<T>(fieldName); }
        public void SetStatic<T>(string fieldName, T val) { Set(fieldName, val); }
        public IntPtr GetRawObject() { return IntPtr.Zero; }
        public IntPtr GetRawClass() { return IntPtr.Zero; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
    }
}

namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        /// <summary>
        /// Only logs the arguments. Unity would set up crash reporting for the project.
        /// </summary>
        public static void Init(string cloudProjectId, string appVersion = "", string userId = "") { Debug.Log("[CrashReporting] Init " + cloudProjectId + " " + appVersion + ", user " + userId); }
    }
}
