// Stand-in for the Unity engine (Color, Gizmos, Camera, renderers, Material, Mesh, Texture, Sprite, Font, TextMesh, Gradient, ParticleSystem): holds values, records gizmo draws, no output.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color blue => new Color(0, 0, 1, 1);
        public static Color red => new Color(1, 0, 0, 1);
        public static Color white => new Color(1, 1, 1, 1);
        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f, 1);

        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static List<string> Drawn { get; } = new List<string>();

        public static void DrawCube(Vector3 center, Vector3 size) => Record("Cube", center, "size " + size);
        public static void DrawWireCube(Vector3 center, Vector3 size) => Record("WireCube", center, "size " + size);
        public static void DrawSphere(Vector3 center, float radius) => Record("Sphere", center, $"radius {radius:F2}");
        public static void DrawMesh(Mesh mesh) => Record("Mesh", Vector3.zero, mesh == null ? "null" : mesh.name);

        /// <summary>
        /// Draws are only kept as text in Drawn, with the local point moved through matrix and the
        /// current color appended; Unity renders gizmos in the Scene view and has no such list.
        /// </summary>
        static void Record(string shape, Vector3 local, string detail) =>
            Drawn.Add($"{shape} at {matrix.MultiplyPoint(local)} {detail} {color}");
    }

    public class Camera : Behaviour
    {
        public float aspect { get; set; } = 16f / 9f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                // With no enabled camera tagged MainCamera, this stub falls back to any Camera,
                // while Unity returns null.
                return FindObjectOfType<Camera>();
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public Gradient colorGradient { get; set; }

        /// <summary>
        /// Empty in this stub, while Unity's Clear removes the trail's points.
        /// </summary>
        public void Clear() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) => _colors[name] = value;
        public Color GetColor(string name) => _colors.TryGetValue(name, out Color c) ? c : default;
    }

    public class Mesh : Object { }

    public class Texture : Object { }

    public class Sprite : Object { }

    public class Font : Object { }

    public class Gradient { }

    public class TextMesh : Component
    {
        public string text { get; set; }
        public Font font { get; set; }
    }

    public class ParticleSystem : Component
    {
        public float RateOverTimeMultiplier = 1f;
        public int MaxParticles = 1000;
        public bool IsPlaying { get; private set; }

        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);

        public void Clear() { }
        public void Play() => IsPlaying = true;

        public struct EmissionModule
        {
            readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }
            public float rateOverTimeMultiplier { get => _system.RateOverTimeMultiplier; set => _system.RateOverTimeMultiplier = value; }
        }

        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public int maxParticles { get => _system.MaxParticles; set => _system.MaxParticles = value; }
        }
    }
}
