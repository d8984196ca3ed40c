// Stand-in for Unity's coroutine types (YieldInstruction, Coroutine, WaitForSeconds, ..., AsyncOperation).
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Defines the yield types that the Engine coroutine loop tells apart by type; Coroutine holds
    /// that loop's state for each running routine.
    /// </summary>
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal object m_Wait;          // what the routine yielded last
        internal float m_WaitUntil;      // for WaitForSeconds(Realtime)
        internal bool m_Done;
        internal int m_StartFrame;
        internal int m_Kind;
        internal Coroutine m_Parent;     // set for a yielded IEnumerator: stops with its parent
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_End;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; m_End = -1; }
        public override bool keepWaiting
        {
            get { if (m_End < 0) m_End = Time.realtimeSinceStartup + waitTime; if (Time.realtimeSinceStartup < m_End) return true; m_End = -1; return false; }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        public bool isDone { get { return m_IsDone; } }
        /// <summary>
        /// Instead of real loading progress as in Unity, this gives 0 while allowSceneActivation is
        /// true and 0.9 while it is false, then 1 once done.
        /// </summary>
        public float progress { get { return m_IsDone ? 1f : (allowSceneActivation ? 0f : 0.9f); } }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete() { if (m_IsDone) return; m_IsDone = true; completed?.Invoke(this); }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }
}
