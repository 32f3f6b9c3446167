// Stand-in for the Unity engine (the player loop): the host program's handle on scenes, frames, input and device events.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Host
    {
        internal const int Seed = 12345;
        static float _fixedTime;

        public static TextWriter Log { get; set; }
        public static string PersistentDataPath { get; set; } = Path.GetTempPath();
        // Not a device's: the folder where the outside services' stand-ins (ghost server, saved games) keep what they hold.
        public static string ServerPath { get; set; } = Path.GetTempPath();
        public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string ResourcesPath { get; set; } = AppContext.BaseDirectory + "/Resources";
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static List<Exception> Errors { get; } = new List<Exception>();

        public static GameObject[] Roots =>
            Engine.Objects.FindAll(go => go.transform.parent == null && go.Live).ToArray();

        public static void RegisterScene(int buildIndex, string name, Action build) =>
            Engine.Registered.Add(new SceneData { Index = buildIndex, Name = name, Build = build });

        // A load the first scene asks for in Awake is done before the first frame's Start, as in the player.
        public static void Start(int buildIndex)
        {
            Engine.LoadNow(Engine.Registered.Find(s => s.Index == buildIndex), false);
            Engine.ProcessLoads();
        }

        public static GameObject CreateAsset(string name)
        {
            var go = new GameObject(name);
            go._scene = Engine.Limbo;
            return go;
        }

        public static void Frame(float dt)
        {
            Engine.FrameCount++;
            Time.unscaledDeltaTime = dt;
            float scaled = dt * Time.timeScale;
            _fixedTime += scaled;
            // No catch-up cap here: every fixed step the scaled time covers is run, while Unity
            // limits them by Time.maximumDeltaTime.
            while (_fixedTime >= Time.fixedDeltaTime - 1e-6f)
            {
                _fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Engine.StartPending();
                Engine.Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = scaled;
            Time.time += scaled;
            Engine.StartPending();
            Engine.Broadcast("Update");
            Engine.RunCoroutines();
            Engine.Broadcast("LateUpdate");
            Input.ButtonsDown.Clear();
            Array.Clear(Input.MouseDown);
            Engine.ProcessLoads();
            Engine.ProcessDestroys();
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) Input.Keys.Add(key);
            else Input.Keys.Remove(key);
        }

        public static void SetButton(string name, bool down)
        {
            if (down && Input.Buttons.Add(name)) Input.ButtonsDown.Add(name);
            else if (!down) Input.Buttons.Remove(name);
        }

        public static void SetAxis(string name, float value) => Input.Axes[name] = value;

        public static void SetMouseButton(int button, bool down)
        {
            if (down && !Input.Mouse[button]) Input.MouseDown[button] = true;
            Input.Mouse[button] = down;
        }

        public static void SendMessage(string objectName, string method, string arg)
        {
            var go = GameObject.Find(objectName);
            if (go == null) return;
            foreach (var c in go._components.ToArray()) Engine.Send(c, method, arg);
        }

        public static void ApplicationPause(bool paused) => Engine.SendToActive("OnApplicationPause", paused);
        // Unity then tears the scenes down: OnDisable on every object, then OnDestroy.
        public static void ApplicationQuit()
        {
            Engine.SendToActive("OnApplicationQuit");
            foreach (var root in Roots) root.SetActive(false);
            foreach (var root in Roots) Engine.DestroyNow(root);
        }

        public static void Collide(GameObject target, Collider other, Vector3 relativeVelocity, Vector3 point)
        {
            var collision = new Collision
            {
                collider = other,
                relativeVelocity = relativeVelocity,
                contacts = new[] { new ContactPoint { point = point } }
            };
            // Only the target's components get OnCollisionEnter; Unity also informs the other
            // collider's object.
            foreach (var c in target._components.ToArray()) Engine.Send(c, "OnCollisionEnter", collision);
        }

        public static void DrawGizmos(GameObject go)
        {
            foreach (var c in go.GetComponentsInChildren<Component>())
            {
                Gizmos.matrix = Matrix4x4.identity;
                Engine.Send(c, "OnDrawGizmos");
            }
        }

        public static void Reset()
        {
            Engine.Reset();
            Physics.Reset();
            Input.Reset();
            OpenedUrls.Clear();
            Errors.Clear();
            Random.R = new System.Random(Seed);
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = _fixedTime = 0;
            Time.timeScale = 1;
            Gizmos.Drawn.Clear();
            AndroidJavaObject.Calls.Clear();
            UnityEngine.Audio.AudioMixerSnapshot.Current = null;
            UnityEngine.EventSystems.EventSystem.current = null;
            TapticPlugin.TapticManager.Calls.Clear();
            UnityEngine.Analytics.Analytics.Events.Clear();
        }
    }
}
