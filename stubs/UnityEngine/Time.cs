// Stand-in for Unity's Time and Debug: simulated frame time, logs to standard error.
using System;

namespace UnityEngine
{
    public static class Time
    {
        static float s_LevelLoadTime;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
        /// <summary>
        /// Returns the raw deltaTime here; Unity smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Follows time here; in Unity it advances in fixedDeltaTime steps.
        /// </summary>
        public static float fixedTime { get { return time; } }
        /// <summary>
        /// Advance never clamps deltaTime to this; Unity caps each frame's deltaTime at
        /// maximumDeltaTime.
        /// </summary>
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static int captureFramerate { get; set; }

        internal static void Reset()
        {
            time = unscaledTime = realtimeSinceStartup = s_LevelLoadTime = 0; timeScale = 1; frameCount = 0;
            unscaledDeltaTime = StandIn.FrameTime; deltaTime = StandIn.FrameTime;
        }
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; deltaTime = dt * timeScale;
            unscaledTime += dt; realtimeSinceStartup += dt; time += deltaTime;
        }
        internal static void LevelLoaded() { s_LevelLoadTime = time; }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }
        static void Write(LogType type, object message, string stack = "")
        {
            var text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine("[" + type + "] " + text);
            Application.RaiseLog(text, stack, type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { StandIn.Exceptions.Add(exception); Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); Console.Error.WriteLine(exception.StackTrace); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }
        /// <summary>
        /// Does nothing here; in the Unity Editor it pauses play mode.
        /// </summary>
        public static void Break() { }
    }

    public class UnityException : Exception { public UnityException() { } public UnityException(string message) : base(message) { } }
    public class MissingReferenceException : Exception { public MissingReferenceException() { } public MissingReferenceException(string message) : base(message) { } }
    public class MissingComponentException : Exception { public MissingComponentException() { } public MissingComponentException(string message) : base(message) { } }
    public class UnassignedReferenceException : Exception { public UnassignedReferenceException() { } public UnassignedReferenceException(string message) : base(message) { } }
}
