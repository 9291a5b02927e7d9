// Stand-in for the game engine's plain values and simple components (UnityEngine, UnityEngine.AI):
// vectors, rotations, colours, bounds, random numbers, and the components that hold state only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's value types, random numbers and components that only hold state.
    /// </summary>
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).ToNumerics().Length(); }
        internal System.Numerics.Vector3 ToNumerics() { return new System.Numerics.Vector3(x, y, z); }
        internal static Vector3 FromNumerics(System.Numerics.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        internal Quaternion(System.Numerics.Quaternion q) { x = q.X; y = q.Y; z = q.Z; w = q.W; }
        public static Quaternion identity { get { return new Quaternion(System.Numerics.Quaternion.Identity); } }
        internal System.Numerics.Quaternion ToNumerics() { return new System.Numerics.Quaternion(x, y, z, w); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0); } }
        /// <summary>
        /// Unity formats each channel with three decimals, such as 1.000; this stub prints the
        /// plain float values.
        /// </summary>
        public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 min { get { return new Vector3(center.x - size.x / 2, center.y - size.y / 2, center.z - size.z / 2); } }
        public Vector3 max { get { return new Vector3(center.x + size.x / 2, center.y + size.y / 2, center.z + size.z / 2); } }
        public bool Contains(Vector3 p) { return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z; }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) { return random.Next(min, max); }
        /// <summary>
        /// NextDouble stays below 1, so max is never returned here, while Unity's float Range
        /// includes max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public class Camera : Behaviour { }

    public class Texture : Object { }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            textures = new Dictionary<string, Texture>(source.textures);
            keywords = new HashSet<string>(source.keywords);
        }

        public void SetTexture(string name, Texture texture) { textures[name] = texture; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// Each renderer gets its own Material here, and reading it returns that object itself;
        /// Unity's material property creates an instance of the shared material on first access.
        /// </summary>
        public Material material = new Material();
    }

    // plays a clip at once: the clip played last is the one playing
    public class Animation : Behaviour
    {
        string playing;
        /// <summary>
        /// Unlike Unity, this stub also writes a log line for every clip it plays.
        /// </summary>
        public bool Play(string animation) { playing = animation; Debug.Log("Animation " + animation + " on " + gameObject.name); return true; }
        public bool IsPlaying(string name) { return playing == name; }
    }

    public class BoxCollider : Component
    {
        public Vector3 center, size = new Vector3(1, 1, 1);
        public Bounds bounds { get { return new Bounds(transform.position + center, size); } }
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public Vector3 destination;
    }
}
