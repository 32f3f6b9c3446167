// Stand-in for the Unity engine (the runtime behind objects): lifecycle messages, Instantiate, Destroy, coroutines, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal string Name;
        internal int Index = -1;
        internal bool Loaded;
        internal Action Build;
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<(Object obj, float at)> Destroys = new List<(Object, float)>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<SceneData> Registered = new List<SceneData>();
        internal static readonly List<(SceneData scene, bool additive, AsyncOperation op)> Loads = new List<(SceneData, bool, AsyncOperation)>();
        internal static readonly SceneData DontDestroy = new SceneData { Name = "DontDestroyOnLoad", Loaded = true };
        internal static readonly SceneData Limbo = new SceneData { Name = "" };
        internal static SceneData Active, Building;
        internal static int FrameCount;
        static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Send(Component c, string msg, params object[] args)
        {
            if (!(c is MonoBehaviour)) return;
            var type = c.GetType();
            if (!Methods.TryGetValue((type, msg), out var m))
            {
                for (var k = type; m == null && k != typeof(Component); k = k.BaseType)
                    foreach (var mi in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == msg && mi.GetParameters().Length == args.Length) { m = mi; break; }
                Methods[(type, msg)] = m;
            }
            if (m == null) return;
            try
            {
                if (m.Invoke(c, args) is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        internal static void Report(Exception e)
        {
            Host.Errors.Add(e);
            Debug.LogError(e);
        }

        // Brings a component's messages in line with its state: Awake once when first active, OnEnable/OnDisable on changes.
        internal static void Sync(Component c)
        {
            var go = c._gameObject;
            if (!go.Live) return;
            if (!c._dead && go.activeInHierarchy && !c._awake)
            {
                c._awake = true;
                Send(c, "Awake");
            }
            bool on = c._awake && !c._dead && go.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
            if (on && !c._on)
            {
                c._on = true;
                Send(c, "OnEnable");
            }
            else if (!on && c._on)
            {
                c._on = false;
                Send(c, "OnDisable");
            }
            if (!go.activeInHierarchy && c is MonoBehaviour mb) StopCoroutines(mb);
        }

        internal static void SyncTree(GameObject go)
        {
            foreach (var c in go._components.ToArray()) Sync(c);
            foreach (var t in go.transform._children.ToArray()) SyncTree(t.gameObject);
        }

        internal static void DestroyNow(Object o)
        {
            // A Transform is silently ignored here, where Unity logs an error for destroying one.
            if ((object)o == null || o._dead || o is Transform) return;
            if (o is Component comp)
            {
                if (comp._on) { comp._on = false; Send(comp, "OnDisable"); }
                if (comp is MonoBehaviour m) StopCoroutines(m);
                if (comp._awake) Send(comp, "OnDestroy");
                comp._dead = true;
                comp._gameObject._components.Remove(comp);
                return;
            }
            if (!(o is GameObject go))
            {
                o._dead = true;
                return;
            }
            var all = go.GetComponentsInChildren<Component>(true);
            foreach (var c in all)
                if (c._on) { c._on = false; Send(c, "OnDisable"); }
            foreach (var c in all)
            {
                if (c is MonoBehaviour m) StopCoroutines(m);
                if (c._awake) Send(c, "OnDestroy");
            }
            foreach (var c in all)
            {
                c._dead = c._gameObject._dead = true;
                Objects.Remove(c._gameObject);
            }
            go.transform.Detach();
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var co in Coroutines)
                if (co.Owner == (object)mb) co.Done = true;
        }

        /// <summary>
        /// Step never looks at the routine's Current, so every yield resumes on the next frame;
        /// Unity waits on what was yielded, such as WaitForSeconds or a nested coroutine.
        /// </summary>
        internal static void Step(Coroutine co)
        {
            bool more;
            try { more = co.Routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            co.Done |= !more;
            co.Frame = FrameCount;
        }

        internal static void RunCoroutines()
        {
            foreach (var co in Coroutines.ToArray())
                if (!co.Done && co.Frame < FrameCount) Step(co);
            Coroutines.RemoveAll(co => co.Done);
        }

        static IEnumerable<Component> LiveComponents()
        {
            foreach (var go in Objects.ToArray())
                if (go.Live)
                    foreach (var c in go._components.ToArray())
                        yield return c;
        }

        internal static void StartPending()
        {
            foreach (var c in LiveComponents())
                if (c._on && !c._started && !c._dead)
                {
                    c._started = true;
                    Send(c, "Start");
                }
        }

        internal static void Broadcast(string msg, params object[] args)
        {
            foreach (var c in LiveComponents())
                if (c._on && c._started && !c._dead) Send(c, msg, args);
        }

        internal static void SendToActive(string msg, params object[] args)
        {
            foreach (var c in LiveComponents())
                if (!c._dead && c._gameObject.activeInHierarchy) Send(c, msg, args);
        }

        internal static void LoadNow(SceneData scene, bool additive)
        {
            if (!additive)
                foreach (var go in Objects.ToArray())
                    if (go.transform.parent == null && go._scene.Loaded && go._scene != DontDestroy) DestroyNow(go);
            var s = new SceneData { Name = scene.Name, Index = scene.Index };
            var outer = Building;
            Building = s;
            try { scene.Build(); }
            finally { Building = outer; }
            s.Loaded = true;
            if (!additive) Active = s;
            foreach (var go in Objects.FindAll(o => o.transform.root.gameObject._scene == s))
                foreach (var c in go._components.ToArray()) Sync(c);
        }

        internal static void ProcessLoads()
        {
            var loads = Loads.ToArray();
            Loads.Clear();
            foreach (var (scene, additive, op) in loads)
            {
                LoadNow(scene, additive);
                op.isDone = true;
            }
        }

        internal static void ProcessDestroys()
        {
            var due = Destroys.FindAll(d => d.at <= Time.time);
            Destroys.RemoveAll(d => d.at <= Time.time);
            foreach (var d in due) DestroyNow(d.obj);
        }

        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            var srcGo = original as GameObject ?? (original as Component)?.gameObject
                ?? throw new NotSupportedException("Instantiate of " + original);
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var outer = Building;
            Building = Limbo;
            GameObject copy;
            try { copy = CopyTree(srcGo, map); }
            finally { Building = outer; }
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            copy.name = srcGo.name + "(Clone)";
            var t = copy.transform;
            if (parent == null)
            {
                t.localPosition = position ?? srcGo.transform.position;
                t.localRotation = rotation ?? srcGo.transform.rotation;
            }
            else if (position != null)
            {
                t.localPosition = parent.InverseTransformPoint(position.Value);
                t.localRotation = Quaternion.Inverse(parent.rotation) * rotation.Value;
            }
            copy._scene = Building ?? Active;
            if (parent != null) t.SetParent(parent, false);
            else SyncTree(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            go._activeSelf = src._activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if (st is RectTransform sr) ((RectTransform)t).sizeDelta = sr.sizeDelta;
            foreach (var c in src._components)
                if (!(c is Transform)) map[c] = go.AddComponent(c.GetType());
            foreach (var child in st._children)
                CopyTree(child.gameObject, map).transform.SetParent(t, false);
            return go;
        }

        static readonly object Skip = new object();

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
            for (var k = src.GetType(); k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component); k = k.BaseType)
            {
                bool engine = k.Namespace != null && k.Namespace.StartsWith("UnityEngine") && k.Assembly == typeof(Engine).Assembly;
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && (f.IsInitOnly || !(Serialized(f)))) continue;
                    var v = Copy(f.GetValue(src), map);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsPublic) return !f.IsDefined(typeof(NonSerializedAttribute), false);
            foreach (var a in f.GetCustomAttributes(false))
                if (a.GetType().Name == "SerializeField") return true;
            return false;
        }

        // Unity's serialisation: references into the copied tree point at the copies; arrays, lists and [Serializable] classes are deep-copied.
        static object Copy(object v, Dictionary<Object, Object> map)
        {
            // A null field stays null in the copy, where Unity's serialiser gives a null
            // serialised array, list or [Serializable] class field an empty or new instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            // The value's runtime type is copied, so a subclass instance stays a subclass; Unity
            // without [SerializeReference] serialises by the field's declared type.
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    var e = Copy(a.GetValue(i), map);
                    n.SetValue(e == Skip ? null : e, i);
                }
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v)
                {
                    var x = Copy(e, map);
                    n.Add(x == Skip ? null : x);
                }
                return n;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false) || v is Delegate || t.FullName.StartsWith("System.")) return Skip;
            var d = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            for (var k = t; k != null && k != typeof(object); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || !(Serialized(f))) continue;
                    var x = Copy(f.GetValue(v), map);
                    if (x != Skip) f.SetValue(d, x);
                }
            return d;
        }

        internal static void Reset()
        {
            foreach (var go in Objects)
            {
                go._dead = true;
                foreach (var c in go._components) c._dead = true;
            }
            Objects.Clear();
            Destroys.Clear();
            Coroutines.Clear();
            Registered.Clear();
            Loads.Clear();
            Active = new SceneData { Name = "", Loaded = true };
            Building = null;
            FrameCount = 0;
        }

        static Engine() => Reset();
    }
}
