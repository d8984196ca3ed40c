// Stand-in for Unity's Animator (with RuntimeAnimatorController, AnimationClip, AnimationEvent): calls are recorded; a played or
// triggered state runs its clip (the controller's clip named as the state; none: clipLength seconds, no events) in scaled time,
// sends the clip's animation events to the GameObject as Unity does, then returns to defaultState. Set-up for a clip with an end event:
//   animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Merge",
//       length = 0.3f, events = new[] { new AnimationEvent { functionName = "OnAnimationEnd", time = 0.3f } } } } };
// The controller is an asset: Instantiate shares it between copies (a Dictionary field would not survive the copy, as in Unity).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string _name;

        public AnimatorStateInfo(string name) { _name = name; }

        public bool IsName(string name) { return name == _name || name == "Base Layer." + _name; }
    }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationClip : Object
    {
        public float length = 0.5f;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    // The controller asset: its clips, named as the states that play them. Shared by the copies of a prefab, as in Unity.
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    // Unity's Animator is a Behaviour that the engine updates; here it derives from MonoBehaviour so the stand-in's frame loop ticks it.
    public class Animator : MonoBehaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public string defaultState = "Idle";
        public float clipLength = 0.5f;      // for a state whose clip the controller does not have

        // Stand-in only: every call in order ("SetTrigger Merge", "Play Trash", "SetBool Rotate True") and the bool parameters.
        [System.NonSerialized] public List<string> calls = new List<string>();
        [System.NonSerialized] public Dictionary<string, bool> bools = new Dictionary<string, bool>();

        string _state;
        float _time;

        public void SetTrigger(string name) { calls.Add("SetTrigger " + name); Enter(name); }

        public void Play(string stateName) { calls.Add("Play " + stateName); Enter(stateName); }

        public void SetBool(string name, bool value) { calls.Add("SetBool " + name + " " + value); bools[name] = value; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(_state ?? defaultState); }

        void Enter(string state) { _state = state; _time = -1; }

        AnimationClip Clip(string state)
        {
            if (runtimeAnimatorController != null)
                foreach (var c in runtimeAnimatorController.animationClips) if (c != null && c.name == state) return c;
            return null;
        }

        // Unity advances animators after Update and the coroutines, before LateUpdate.
        void LateUpdate()
        {
            if (_state == null) return;
            var clip = Clip(_state);
            float prev = _time;
            _time = prev < 0 ? 0 : _time + Time.deltaTime;
            float length = clip != null ? clip.length : clipLength;
            string state = _state;
            if (clip != null)
                foreach (var e in clip.events)
                    if ((prev < 0 ? e.time >= 0 : e.time > prev) && (e.time <= _time || _time >= length) && _state == state)
                        gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
            if (_time >= length && _state == state) _state = null;
        }
    }
}
