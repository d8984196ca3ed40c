// Stand-in for the Unity player's internals: object registry, messages, lifecycle, Instantiate, Destroy, coroutines, frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
#pragma warning disable SYSLIB0050 // NotSerialized / Serializable flags: Unity's serializer honours them

namespace UnityEngine
{
    /// <summary>
    /// Stands in for the Unity player. It keeps lists of objects, behaviours, coroutines, invokes
    /// and delayed destroys, delivers lifecycle messages by reflection, copies serialized fields
    /// for Instantiate, and moves time and state forward only when Frame is called. Message methods
    /// are looked up by name and argument count and cached per type, and their exceptions are
    /// logged rather than thrown.
    /// </summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> Scriptables = new List<ScriptableObject>();
        static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        internal static string PendingScene;
        internal static readonly List<AsyncOperation> PendingSceneOps = new List<AsyncOperation>();
        internal static bool InFrame;
        static bool s_EndOfFramePhase;

        class InvokeEntry { public MonoBehaviour Owner; public string Name; public float Time; public float Repeat; }

        internal static void Clear()
        {
            foreach (var go in Objects) { go.m_Destroyed = true; foreach (var c in go.m_Components) c.m_Destroyed = true; }
            foreach (var so in Scriptables) so.m_Destroyed = true;
            Objects.Clear(); Behaviours.Clear(); Scriptables.Clear(); Coroutines.Clear(); PendingDestroy.Clear(); Invokes.Clear();
            PendingScene = null; PendingSceneOps.Clear(); InFrame = false; s_EndOfFramePhase = false;
        }

        // ---------------- registry ----------------
        internal static void Register(GameObject go) { if (!go.m_Registered) { go.m_Registered = true; Objects.Add(go); } }
        internal static void Unregister(GameObject go) { if (go.m_Registered) { go.m_Registered = false; Objects.Remove(go); } }
        internal static IEnumerable<GameObject> LiveObjects() { return Objects.Where(g => g.Live).ToList(); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            var res = new List<Object>();
            if (type == typeof(GameObject)) { res.AddRange(LiveObjects()); return res; }
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object)) res.AddRange(Scriptables.Where(s => !s.m_Destroyed && type.IsInstanceOfType(s)));
            foreach (var go in LiveObjects()) foreach (var c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) res.Add(c);
            return res;
        }

        internal static GameObject FindGameObject(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var path = name.TrimStart('/'); var parts = path.Split('/');
            foreach (var go in LiveObjects())
            {
                if (go.m_Name != parts[parts.Length - 1]) continue;
                // check the path upwards
                var t = go.m_Transform; bool ok = true;
                for (int i = parts.Length - 1; i >= 0; i--, t = t.m_Parent) if (t == null || t.m_GameObject.m_Name != parts[i]) { ok = false; break; }
                if (ok && name.StartsWith("/") && t != null) ok = false;
                if (ok) return go;
            }
            return null;
        }

        internal static Type FindType(string name)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = null;
                try { t = a.GetType(name) ?? a.GetTypes().FirstOrDefault(x => x.Name == name); } catch { }
                if (t != null) return t;
            }
            return null;
        }

        // ---------------- messages ----------------
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (s_Methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            s_Methods[key] = m;
            return m;
        }

        /// <summary>Calls a Unity message if the object declares it; an IEnumerator result runs as a coroutine. Exceptions are logged.</summary>
        internal static bool Call(Object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return false;
            Invoke(target, m, args);
            return true;
        }

        internal static void Invoke(Object target, MethodInfo m, object[] args)
        {
            try
            {
                var r = m.Invoke(target, args.Length == 0 ? null : args);
                // Any message that returns IEnumerator runs as a coroutine here, Update included,
                // whereas Unity accepts only some messages, such as Start, as coroutines.
                if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e, m.Name);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void SendMessage(GameObject[] targets, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var go in targets)
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || !mb.IsAlive) continue;
                    var m = FindMethod(mb.GetType(), name, 1);
                    if (m != null)
                    {
                        var pt = m.GetParameters()[0].ParameterType;
                        var arg = value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null);
                        Invoke(mb, m, new[] { arg }); received = true; continue;
                    }
                    m = FindMethod(mb.GetType(), name, 0);
                    if (m != null) { Invoke(mb, m, new object[0]); received = true; }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---------------- lifecycle ----------------
        internal static Component AddComponent(GameObject go, Type type, bool lifecycle)
        {
            if (go.m_Destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (type == typeof(Transform)) return go.m_Transform;
            if (type == typeof(RectTransform))
            {
                if (go.m_Transform is RectTransform r) return r;
                var old = go.m_Transform; var rt = new RectTransform { m_GameObject = go, m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale };
                rt.m_Parent = old.m_Parent; rt.m_Children = old.m_Children;
                if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
                foreach (var ch in rt.m_Children) ch.m_Parent = rt;
                go.m_Components[go.m_Components.IndexOf(old)] = rt; go.m_Transform = rt; old.m_Destroyed = true;
                return rt;
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type " + type); return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t, lifecycle);
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null) { Debug.LogWarning("Can't add component " + type.Name + " twice"); return null; }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Behaviours.Add(mb);
                if (lifecycle && go.Live) Awake(mb);
            }
            return c;
        }

        static void Awake(MonoBehaviour mb)
        {
            mb.m_Awoken = true;
            Call(mb, "Awake");
            if (mb.IsAlive && mb.m_Enabled && mb.m_GameObject.Live) SetEnabledState(mb, true);
        }

        /// <summary>Delivers OnEnable/OnDisable once per change (m_EnableSent tracks what the behaviour was last told).</summary>
        static void SetEnabledState(MonoBehaviour mb, bool on)
        {
            if (mb.m_EnableSent == on) return;
            mb.m_EnableSent = on;
            Call(mb, on ? "OnEnable" : "OnDisable");
        }

        static List<GameObject> ChangedSubtree(GameObject go)
        {
            var l = new List<GameObject>();
            void Walk(GameObject g) { l.Add(g); foreach (var ch in g.m_Transform.m_Children.ToArray()) if (ch.m_GameObject.m_ActiveSelf) Walk(ch.m_GameObject); }
            Walk(go); return l;
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (var g in ChangedSubtree(go))
                foreach (var c in g.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || !mb.IsAlive) continue;
                    if (nowActive)
                    {
                        if (!g.Live) break;
                        if (!mb.m_Awoken) Awake(mb); else if (mb.m_Enabled) SetEnabledState(mb, true);
                    }
                    else
                    {
                        SetEnabledState(mb, false);
                        StopCoroutines(mb, x => true);
                    }
                }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb.m_Awoken && mb.IsAlive && mb.m_GameObject.Live) SetEnabledState(mb, mb.m_Enabled);
        }

        internal static void ParentChanged(GameObject go, bool wasLive)
        {
            var asset = go.m_Transform.root.m_GameObject.m_IsAsset;
            foreach (var g in go.SelfAndDescendants(true)) if (asset) Unregister(g); else if (!g.m_Destroyed) Register(g);
            if (go.Live != wasLive) ActivationChanged(go, !wasLive);
        }

        internal static void MakeAsset(GameObject go)
        {
            var root = go.m_Transform.root.m_GameObject;
            if (root.m_IsAsset) return;
            var wasLive = root.Live;
            root.m_IsAsset = true;
            foreach (var g in root.SelfAndDescendants(true)) Unregister(g);
            if (wasLive) ActivationChanged(root, false);
        }

        internal static ScriptableObject CreateScriptableObject(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.m_Name = "";
            Scriptables.Add(so);
            Call(so, "Awake"); Call(so, "OnEnable");
            return so;
        }

        // ---------------- destroy ----------------
        internal static void ScheduleDestroy(Object obj, float t) { PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                var all = go.SelfAndDescendants(true).ToList();
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray()) if (c is MonoBehaviour mb && !mb.m_Destroyed) SetEnabledState(mb, false);
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray()) if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Awoken) Call(mb, "OnDestroy");
                if (go.m_Destroyed) return;
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
                foreach (var g in all)
                {
                    foreach (var c in g.m_Components) { c.m_Destroyed = true; if (c is MonoBehaviour mb) RemoveBehaviour(mb); }
                    g.m_Destroyed = true; Unregister(g);
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                if (c is MonoBehaviour mb && mb.m_Awoken && c.IsAlive)
                {
                    SetEnabledState(mb, false);
                    Call(mb, "OnDestroy");
                }
                c.m_Destroyed = true;
                c.m_GameObject?.m_Components.Remove(c);
                if (c is MonoBehaviour m2) RemoveBehaviour(m2);
            }
            else if (obj is ScriptableObject so)
            {
                Call(so, "OnDisable"); Call(so, "OnDestroy"); so.m_Destroyed = true; Scriptables.Remove(so);
            }
            else obj.m_Destroyed = true;
        }

        static void RemoveBehaviour(MonoBehaviour mb)
        {
            Behaviours.Remove(mb);
            StopCoroutines(mb, x => true);
            Invokes.RemoveAll(i => i.Owner == (object)mb);
        }

        // ---------------- Instantiate ----------------
        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (ReferenceEquals(original, null) || !original.IsAlive) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo != null)
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var order = new List<GameObject>();
                var root = CloneTree(srcGo, map, order);
                root.m_Name = srcGo.m_Name + "(Clone)";
                foreach (var kv in map.ToList()) if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map, 0);
                var rt = root.m_Transform; var st = srcGo.m_Transform;
                if (parent != null) { rt.m_Parent = parent; parent.m_Children.Add(rt); }
                if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
                else if (parent == null || worldSpace)
                {
                    rt.position = st.position; rt.rotation = st.rotation;
                    if (parent != null) { var ps = parent.lossyScale; var s = st.lossyScale; rt.m_LocalScale = new Vector3(s.x / (ps.x == 0 ? 1 : ps.x), s.y / (ps.y == 0 ? 1 : ps.y), s.z / (ps.z == 0 ? 1 : ps.z)); }
                }
                var asset = rt.root.m_GameObject.m_IsAsset;
                foreach (var g in order)
                {
                    if (!asset) Register(g);
                    foreach (var c in g.m_Components) if (c is MonoBehaviour mb) Behaviours.Add(mb);
                }
                foreach (var g in order)
                {
                    if (!g.Live) continue;
                    foreach (var c in g.m_Components.ToArray()) if (c is MonoBehaviour mb && mb.IsAlive && !mb.m_Awoken && g.Live) Awake(mb);
                }
                return original is GameObject ? root : (Object)map[original];
            }
            if (original is ScriptableObject so)
            {
                var n = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, n, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
                n.m_Name = so.m_Name + "(Clone)";
                Scriptables.Add(n);
                Call(n, "Awake"); Call(n, "OnEnable");
                return n;
            }
            var o = original.ShallowClone();
            o.m_Name = original.m_Name + "(Clone)";
            return o;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<GameObject> order)
        {
            var go = new GameObject(src.m_Name, src.m_Transform is RectTransform, false) { tag = src.tag, layer = src.layer };
            go.m_ActiveSelf = src.m_ActiveSelf; go.isStatic = src.isStatic;
            map[src] = go; map[src.m_Transform] = go.m_Transform; order.Add(go);
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = go; go.m_Components.Add(n); map[c] = n;
            }
            foreach (var ch in src.m_Transform.m_Children)
            {
                var cg = CloneTree(ch.m_GameObject, map, order);
                cg.m_Transform.m_Parent = go.m_Transform; go.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return go;
        }

        static readonly object Skip = new object();

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
            if (f.DeclaringType.Assembly == s_EngineAssembly) return true;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType);
        }

        static bool IsSerializable(Type t) { return (t.Attributes & TypeAttributes.Serializable) != 0; }

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == s_EngineAssembly) return !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t);
            return IsSerializable(t) && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType && t != typeof(decimal);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f)) continue;
                    var v = CloneValue(f.GetValue(src), map, depth + 1);
                    if (v != Skip) f.SetValue(dst, v);
                }
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var r) ? r : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || v is Type) return v;
            if (depth > 10) return Skip;
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var e = CloneValue(a.GetValue(i), map, depth + 1); if (e != Skip) n.SetValue(e, i); }
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) { var c = CloneValue(e, map, depth + 1); l.Add(c == Skip ? null : c); }
                return l;
            }
            if (t.IsValueType && t.Assembly == s_EngineAssembly) return v;
            if (t.Assembly != s_EngineAssembly && !IsSerializable(t)) return Skip;
            if (t.IsGenericType && t.Assembly != s_EngineAssembly) return Skip;
            object copy;
            try { copy = t.IsValueType ? Activator.CreateInstance(t) : (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t)); }
            catch { return Skip; }
            CopyFields(v, copy, map, depth);
            return copy;
        }

        // ---------------- coroutines ----------------
        enum Wait { Frame, Seconds, EndOfFrame, Routine, Async, Poll }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started: routine is null"); return null; }
            if (!owner.IsAlive || !owner.m_GameObject.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            if (co.m_Done) return;
            bool more;
            try { more = co.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (co.m_Done) return;
            if (!more) { Finish(co); return; }
            var y = co.m_Routine.Current;
            co.m_StartFrame = Time.frameCount; co.m_Wait = y; co.m_Kind = (int)Wait.Frame;
            switch (y)
            {
                case null: break;
                case WaitForSeconds ws: co.m_Kind = (int)Wait.Seconds; co.m_WaitUntil = Time.time + ws.m_Seconds; break;
                case WaitForEndOfFrame _: co.m_Kind = (int)Wait.EndOfFrame; co.m_StartFrame = s_EndOfFramePhase ? Time.frameCount : Time.frameCount - 1; break;
                case Coroutine child: if (!child.m_Done) co.m_Kind = (int)Wait.Routine; break;
                case AsyncOperation op: co.m_Kind = (int)Wait.Async; break;
                case IEnumerator nested:
                    var ch = StartCoroutine(co.m_Owner, nested, null);
                    if (ch != null) { ch.m_Parent = co; co.m_Wait = ch; if (!ch.m_Done) co.m_Kind = (int)Wait.Routine; }
                    break;
                // WaitForFixedUpdate and any unknown yield value wait one frame, since there is no
                // fixed step. Any other object with a bool isDone property is polled until it is
                // true, which Unity does not do.
                default:
                    if (y.GetType().GetProperty("isDone")?.PropertyType == typeof(bool)) co.m_Kind = (int)Wait.Poll;
                    break;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            Coroutines.Remove(co);
            foreach (var w in Coroutines.ToArray())
                if (!w.m_Done && w.m_Kind == (int)Wait.Routine && w.m_Wait == co && w.m_Owner.IsAlive && w.m_Owner.m_GameObject.Live) Step(w);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> pred)
        {
            foreach (var co in Coroutines.ToArray())
                if (co.m_Owner == (object)owner && !co.m_Done && pred(co)) Stop(co);
        }

        static void Stop(Coroutine co)
        {
            co.m_Done = true; Coroutines.Remove(co);
            foreach (var ch in Coroutines.ToArray()) if (ch.m_Parent == co) Stop(ch);
        }

        static bool Ready(Coroutine co)
        {
            switch ((Wait)co.m_Kind)
            {
                case Wait.Frame: return Time.frameCount > co.m_StartFrame;
                case Wait.Seconds: return Time.time >= co.m_WaitUntil && Time.frameCount > co.m_StartFrame;
                case Wait.Routine: return ((Coroutine)co.m_Wait).m_Done;
                case Wait.Async: return ((AsyncOperation)co.m_Wait).isDone;
                case Wait.Poll:
                    try { return (bool)co.m_Wait.GetType().GetProperty("isDone").GetValue(co.m_Wait); } catch { return true; }
                default: return false;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            s_EndOfFramePhase = endOfFrame;
            foreach (var co in Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (!co.m_Owner.IsAlive || !co.m_Owner.m_GameObject.Live) { Stop(co); continue; }
                bool eof = co.m_Kind == (int)Wait.EndOfFrame;
                if (endOfFrame != eof) continue;
                if (eof ? Time.frameCount > co.m_StartFrame : Ready(co)) Step(co);
            }
            s_EndOfFramePhase = false;
        }

        // ---------------- Invoke ----------------
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat) { Invokes.Add(new InvokeEntry { Owner = mb, Name = name, Time = Time.time + time, Repeat = repeat }); }
        internal static void CancelInvoke(MonoBehaviour mb, string name) { Invokes.RemoveAll(i => i.Owner == (object)mb && (name == null || i.Name == name)); }
        internal static bool IsInvoking(MonoBehaviour mb, string name) { return Invokes.Any(i => i.Owner == (object)mb && (name == null || i.Name == name)); }
        static void RunInvokes()
        {
            foreach (var i in Invokes.ToArray())
            {
                if (!Invokes.Contains(i) || Time.time < i.Time) continue;
                if (!i.Owner.IsAlive) { Invokes.Remove(i); continue; }
                if (i.Repeat > 0) i.Time += i.Repeat; else Invokes.Remove(i);
                if (i.Owner.m_GameObject.Live) Call(i.Owner, i.Name);
            }
        }

        // ---------------- frame ----------------
        static void ForEachStarted(string message)
        {
            foreach (var mb in Behaviours.ToArray())
                if (mb.m_Started && mb.IsAlive && mb.m_Enabled && mb.m_GameObject.Live) Call(mb, message);
        }

        internal static void RunStarts()
        {
            for (int i = 0; i < Behaviours.Count; i++)
            {
                var mb = Behaviours[i];
                if (!mb.m_Started && mb.m_Awoken && mb.IsAlive && mb.m_Enabled && mb.m_GameObject.Live) { mb.m_Started = true; Call(mb, "Start"); }
            }
        }

        /// <summary>
        /// One call runs one whole frame in this order: time advances by StandIn.FrameTime, then
        /// Start, mouse events, Update, coroutines, Invoke, LateUpdate, end-of-frame coroutines,
        /// due destroys and a pending scene load. There is no FixedUpdate, physics step or
        /// rendering as in Unity's player.
        /// </summary>
        internal static void Frame()
        {
            if (InFrame) throw new InvalidOperationException("StandIn.Frame called from inside a frame");
            InFrame = true;
            // A frame takes real time only while a WWW request is pending; otherwise frames run
            // back to back with no pacing.
            if (WWW.s_Pending > 0) System.Threading.Thread.Sleep((int)(StandIn.FrameTime * 1000));
            try
            {
                Time.Advance(StandIn.FrameTime);
                Input.BeginFrame();
                RunStarts();
                Input.SendMouseEvents();
                ForEachStarted("Update");
                RunCoroutines(false);
                RunInvokes();
                ForEachStarted("LateUpdate");
                // With nothing rendered, WaitForEndOfFrame resumes right after LateUpdate, whereas
                // Unity resumes it after rendering.
                RunCoroutines(true);
                foreach (var kv in PendingDestroy.ToArray())
                    if (kv.Value <= Time.time) { PendingDestroy.Remove(kv); DestroyNow(kv.Key); }
                // A scene requested during the frame loads only after everything else in it.
                if (PendingScene != null) { var s = PendingScene; PendingScene = null; LoadSceneNow(s); }
            }
            finally { InFrame = false; }
        }

        internal static void LoadSceneNow(string name)
        {
            foreach (var go in Objects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
            PendingDestroy.RemoveAll(kv => !kv.Key.IsAlive);
            SceneManager.SetActive(name);
            // Scenes are built by the delegates registered in StandIn.Scenes, not loaded from
            // scene files. A builder that throws is logged, and the load still completes its
            // operations and raises the loaded event.
            if (StandIn.Scenes.TryGetValue(name, out var builder))
            {
                try { builder(); } catch (Exception e) { Debug.LogException(e); }
            }
            else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            Time.LevelLoaded();
            var ops = PendingSceneOps.ToArray(); PendingSceneOps.Clear();
            foreach (var op in ops) op.Complete();
            SceneManager.RaiseLoaded(name);
        }

        // ---------------- application messages ----------------
        internal static void Broadcast(string message, params object[] args)
        {
            foreach (var mb in Behaviours.ToArray())
                if (mb.IsAlive && mb.m_Enabled && mb.m_GameObject.Live) Call(mb, message, args);
        }
    }
}
