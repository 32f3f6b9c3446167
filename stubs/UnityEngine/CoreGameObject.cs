// Stand-in for the Unity engine (GameObject): components, active state, tags, lookup.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal bool _activeSelf = true;
        internal SceneData _scene;
        internal readonly List<Component> _components = new List<Component>();

        public Transform transform { get; internal set; }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            _name = name;
            _scene = Engine.Building ?? Engine.Active;
            var rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            transform = rect ? new RectTransform() : new Transform();
            transform._gameObject = this;
            _components.Add(transform);
            Engine.Objects.Add(this);
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal bool Live => !_dead && transform.root.gameObject._scene.Loaded;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Engine.SyncTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            Engine.Sync(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components)
                if (c is T t) return t;
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go._components)
                if (c is T t) list.Add(t);
            foreach (var child in go.transform._children)
                Collect(child.gameObject, includeInactive, list);
        }

        internal static IEnumerable<GameObject> LiveActive()
        {
            foreach (var go in Engine.Objects.ToArray())
                if (go.Live && go.activeInHierarchy) yield return go;
        }

        /// <summary>
        /// Only the whole name is compared; Unity's GameObject.Find also accepts a path with '/'
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in LiveActive())
                if (go._name == name) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            var all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// A tag that was never defined just gives no matches here; Unity throws a UnityException
        /// for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in LiveActive())
                if (go.tag == tag) list.Add(go);
            return list.ToArray();
        }
    }
}
