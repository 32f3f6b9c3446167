// Stand-in for the Unity engine (Object, Component, Behaviour, MonoBehaviour, Coroutine): objects, Unity ==, messages, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal string _name = "";
        internal bool _dead;

        public string name
        {
            get => this is Component c ? c.gameObject._name : _name;
            set { if (this is Component c) c.gameObject._name = value; else _name = value; }
        }

        static bool IsNull(Object o) => (object)o == null || o._dead;

        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().Name})";

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.Destroys.Add((obj, Time.time + t)); }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects.");
            else go._scene = Engine.DontDestroy;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in GameObject.LiveActive())
            {
                if (go is T g) return g;
                foreach (var c in go._components)
                    if (c is T t) return t;
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Instantiate(original, parent, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Engine.Instantiate(original, parent, position, rotation);
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awake, _on, _started;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public string tag => _gameObject.tag;

        public bool CompareTag(string tag) => _gameObject.CompareTag(tag);
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject._components)
                        if (c is T found) return found;
            return default;
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Engine.Sync(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            string method = routine.GetType().Name;
            int open = method.IndexOf('<'), close = method.IndexOf('>');
            var co = new Coroutine { Owner = this, Routine = routine, Method = open >= 0 && close > open ? method.Substring(open + 1, close - open - 1) : method };
            Engine.Coroutines.Add(co);
            Engine.Step(co);
            return co;
        }

        /// <summary>
        /// Matches the method name taken from the routine's type name, so coroutines started from
        /// an IEnumerator stop too; Unity's StopCoroutine(string) only stops coroutines started by
        /// name.
        /// </summary>
        public void StopCoroutine(string methodName)
        {
            foreach (var co in Engine.Coroutines)
                if (co.Owner == (object)this && co.Method == methodName) co.Done = true;
        }

        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal string Method;
        internal bool Done;
        internal int Frame;
    }
}
