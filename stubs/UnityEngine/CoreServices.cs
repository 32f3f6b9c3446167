// Stand-in for the Unity engine (Time, Debug, Input, KeyCode, Application, PlayerPrefs, Resources, TextAsset, Random, AsyncOperation).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; internal set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Log?.WriteLine(message);
        public static void LogWarning(object message) => Host.Log?.WriteLine("Warning: " + message);
        public static void LogError(object message) => Host.Log?.WriteLine("Error: " + message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        internal static readonly HashSet<string> Buttons = new HashSet<string>(), ButtonsDown = new HashSet<string>();
        internal static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        internal static readonly bool[] Mouse = new bool[3], MouseDown = new bool[3];

        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out var v) ? v : 0f;
        /// <summary>
        /// No smoothing in either call; Unity's GetAxis smooths keyboard and joystick input,
        /// GetAxisRaw does not.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool GetButton(string buttonName) => Buttons.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => ButtonsDown.Contains(buttonName);
        public static bool GetKey(KeyCode key) => Keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => MouseDown[button];

        internal static void Reset()
        {
            Keys.Clear();
            Buttons.Clear();
            ButtonsDown.Clear();
            Axes.Clear();
            Array.Clear(Mouse);
            Array.Clear(MouseDown);
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static string persistentDataPath => Host.PersistentDataPath;
        public static NetworkReachability internetReachability => Host.InternetReachability;
        public static bool isEditor => false;
        public static void OpenURL(string url) => Host.OpenedUrls.Add(url);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// The key is ignored and nothing saved is ever returned, unlike Unity, which returns the
        /// stored value.
        /// </summary>
        public static string GetString(string key) => "";
    }

    public class TextAsset : Object
    {
        internal TextAsset(byte[] bytes) => this.bytes = bytes;

        public byte[] bytes { get; }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            // Only text files ending in .txt or .json load; Unity loads any asset type and more
            // text extensions.
            if (typeof(T) != typeof(TextAsset)) return null;
            foreach (var ext in new[] { ".txt", ".json" })
            {
                var file = Path.Combine(Host.ResourcesPath, path + ext);
                if (File.Exists(file)) return (T)(Object)new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        /// <summary>Every live object of the type, active or not (no assets here).</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            Engine.Objects.Where(go => go.Live).SelectMany(go => go._components).OfType<T>().ToArray();
    }

    public static class Random
    {
        /// <summary>
        /// Seeded from Host.Seed, so runs repeat, where Unity seeds randomly; value and the float
        /// Range never reach the maximum here, while Unity's include it.
        /// </summary>
        internal static System.Random R = new System.Random(Host.Seed);

        public static float value => (float)R.NextDouble();
        public static int Range(int min, int max) => max > min ? R.Next(min, max) : min;
        public static float Range(float min, float max) => min + (float)R.NextDouble() * (max - min);
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }
}
