// Stand-in for Unity's Input, Touch, TouchPhase and KeyCode: state fed by StandIn.Touch / StandIn.PressKey, one queued touch per frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float pressure { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279,
        PageUp = 280, PageDown = 281, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        internal static readonly Queue<Touch> s_Queued = new Queue<Touch>();
        internal static readonly HashSet<KeyCode> s_QueuedKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static Touch[] s_Touches = new Touch[0];
        static bool s_FingerDown, s_MouseDown, s_MouseUp;
        static Vector2 s_LastPos;
        static Vector3 s_MousePosition;
        static GameObject s_MouseTarget;

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool touchSupported { get { return true; } }
        public static bool mousePresent { get { return false; } }
        public static bool backButtonLeavesApp { get; set; }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static bool GetMouseButton(int button) { return button == 0 && (s_FingerDown || s_MouseUp); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_MouseUp; }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
        /// <summary>
        /// Gives the same one-frame state as GetKeyDown, whereas Unity's GetKey stays true for
        /// every frame the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return s_KeysDown.Contains(key); }
        /// <summary>
        /// Always false here, whereas Unity returns true in the frame a key is released.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return false; }
        /// <summary>
        /// An unknown key name gives false here, while Unity throws an ArgumentException.
        /// </summary>
        public static bool GetKeyDown(string name) { return Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k); }
        public static bool GetKey(string name) { return GetKeyDown(name); }
        /// <summary>
        /// Virtual buttons and axes are fixed at false and 0, unlike Unity, which reads the axes
        /// set up in the Input Manager.
        /// </summary>
        public static bool GetButtonDown(string name) { return false; }
        public static bool GetButton(string name) { return false; }
        public static float GetAxis(string name) { return 0; }
        public static bool anyKeyDown { get { return s_KeysDown.Count > 0 || s_MouseDown; } }
        public static bool anyKey { get { return s_KeysDown.Count > 0 || s_FingerDown; } }
        /// <summary>
        /// Always the same vector, whereas Unity reports the device's accelerometer.
        /// </summary>
        public static Vector3 acceleration { get { return new Vector3(0, 0, -1); } }

        internal static void Reset()
        {
            s_Queued.Clear(); s_QueuedKeys.Clear(); s_KeysDown.Clear(); s_Touches = new Touch[0];
            s_FingerDown = s_MouseDown = s_MouseUp = false; s_LastPos = Vector2.zero; s_MousePosition = Vector3.zero; s_MouseTarget = null;
        }

        internal static void BeginFrame()
        {
            s_KeysDown.Clear(); foreach (var k in s_QueuedKeys) s_KeysDown.Add(k); s_QueuedKeys.Clear();
            s_MouseDown = s_MouseUp = false;
            if (s_Queued.Count > 0)
            {
                var t = s_Queued.Dequeue();
                // Finger id and tap count are forced to 0 and 1, so repeated taps never raise
                // tapCount as they can in Unity.
                t.fingerId = 0; t.tapCount = 1; t.deltaTime = Time.unscaledDeltaTime; t.rawPosition = t.position;
                t.deltaPosition = t.phase == TouchPhase.Began || !s_FingerDown ? Vector2.zero : t.position - s_LastPos;
                if (t.phase == TouchPhase.Began) { s_MouseDown = true; s_FingerDown = true; }
                else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { s_MouseUp = true; s_FingerDown = false; }
                else s_FingerDown = true;
                s_LastPos = t.position; s_MousePosition = t.position;
                s_Touches = new[] { t };
            }
            else if (s_FingerDown)
                s_Touches = new[] { new Touch { fingerId = 0, position = s_LastPos, rawPosition = s_LastPos, phase = TouchPhase.Stationary, tapCount = 1, deltaTime = Time.unscaledDeltaTime } };
            else s_Touches = new Touch[0];
        }

        /// <summary>OnMouseDown / OnMouseDrag / OnMouseUp / OnMouseUpAsButton on the BoxCollider2D under the pointer.</summary>
        internal static void SendMouseEvents()
        {
            if (!s_MouseDown && !s_MouseUp && !(s_FingerDown && s_MouseTarget != null)) return;
            var cam = Camera.main;
            GameObject hit = null;
            if (cam != null)
            {
                var ray = cam.ScreenPointToRay(s_MousePosition);
                hit = Physics2D.RaycastAll(ray.origin, Vector2.zero, Mathf.Infinity, Physics2D.DefaultRaycastLayers)
                    .OrderBy(h => h.transform.position.z).Select(h => h.collider.gameObject).FirstOrDefault();
            }
            if (s_MouseDown) { s_MouseTarget = hit; if (hit != null) Engine.SendMessage(new[] { hit }, "OnMouseDown", null, SendMessageOptions.DontRequireReceiver); }
            else if (s_FingerDown && s_MouseTarget != null) Engine.SendMessage(new[] { s_MouseTarget }, "OnMouseDrag", null, SendMessageOptions.DontRequireReceiver);
            if (s_MouseUp && s_MouseTarget != null)
            {
                var target = s_MouseTarget; s_MouseTarget = null;
                Engine.SendMessage(new[] { target }, "OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
                if (hit == target) Engine.SendMessage(new[] { target }, "OnMouseUpAsButton", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
