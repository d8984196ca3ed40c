using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Framework.SceneAttach
{
    /// <summary>
    /// Lets plain classes run coroutines and hear app pause. Both go through one hidden object that
    /// survives scene loads, so a coroutine attached here outlives the scene that started it. The
    /// object is made on first use, and made again if it was destroyed.
    /// </summary>
    public static class SceneAttachment
    {
        private static SceneAttachmentBehaviour _host;
        private static readonly List<Action<bool>> _pauseListeners = new List<Action<bool>>();

        private static SceneAttachmentBehaviour GetHost()
        {
            if (_host == null)
            {
                GameObject go = new GameObject("SceneAttachment");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _host = go.AddComponent<SceneAttachmentBehaviour>();
            }
            return _host;
        }

        public static Coroutine AttachCoroutine(IEnumerator routine)
        {
            return GetHost().StartCoroutine(routine);
        }

        public static void KillCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                GetHost().StopCoroutine(coroutine);
            }
        }

        /// <summary>
        /// The listener gets OnApplicationPause's argument: true when the app goes to the
        /// background, false when it comes back.
        /// </summary>
        public static void AddPauseListener(Action<bool> listener)
        {
            // The host is what hears the pause, so it is made here too.
            GetHost();
            if (!_pauseListeners.Contains(listener))
            {
                _pauseListeners.Add(listener);
            }
        }

        public static void RemovePauseListener(Action<bool> listener)
        {
            _pauseListeners.Remove(listener);
        }

        internal static void NotifyPause(bool isPaused)
        {
            // A copy, so a listener may add or remove listeners while being called.
            foreach (Action<bool> listener in _pauseListeners.ToArray())
            {
                listener(isPaused);
            }
        }
    }

    internal class SceneAttachmentBehaviour : MonoBehaviour
    {
        void OnApplicationPause(bool isPaused)
        {
            SceneAttachment.NotifyPause(isPaused);
        }
    }
}

namespace Assets.Scripts.Framework.SceneAttach.Containers
{
}
