// Stand-in for the Unity engine: value types (Vector2, Vector3, Color, Rect, Ray), Mathf, Random,
// Debug, Time, Application, Screen, LayerMask and the enums the game uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y);

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
        public static Vector2 operator *(Vector2 a, float f) { return new Vector2(a.x * f, a.y * f); }
        public static Vector2 operator *(float f, Vector2 a) { return new Vector2(a.x * f, a.y * f); }
        public static Vector2 operator /(Vector2 a, float f) { return new Vector2(a.x / f, a.y / f); }
        // As in Unity, == allows a tiny difference; Equals is exact (Hashtable keys).
        public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).magnitude < 1e-5f; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        public override bool Equals(object o) { return o is Vector2 v && x.Equals(v.x) && y.Equals(v.y); }
        public override int GetHashCode() { return HashCode.Combine(x, y); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
        public static Vector3 operator *(float f, Vector3 a) { return new Vector3(a.x * f, a.y * f, a.z * f); }
        public static Vector3 operator /(Vector3 a, float f) { return new Vector3(a.x / f, a.y / f, a.z / f); }
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals(object o) { return o is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b) : this(r, g, b, 1) { }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white => new Color(1, 1, 1, 1);
        public static Color black => new Color(0, 0, 0, 1);

        /// <summary>
        /// Colours compare exactly here, while Unity's Color == allows the same tiny difference as
        /// its vector ==.
        /// </summary>
        public static bool operator ==(Color p, Color q) { return p.Equals(q); }
        public static bool operator !=(Color p, Color q) { return !p.Equals(q); }

        public override bool Equals(object o) { return o is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a); }
        public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Transform transform => collider == null ? null : collider.transform;
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Deg2Rad = MathF.PI / 180f;

        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Sin(float f) { return MathF.Sin(f); }
        public static float Cos(float f) { return MathF.Cos(f); }
        // Halves go to the even number, as Unity's do.
        public static float Round(float f) { return MathF.Round(f); }
        public static int RoundToInt(float f) { return (int)MathF.Round(f); }
        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
        public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
        public static float Clamp01(float v) { return Clamp(v, 0, 1); }
    }

    public static class Random
    {
        static System.Random rnd = new System.Random();

        public static void InitState(int seed) { rnd = new System.Random(seed); }

        // max is excluded; an empty range gives min.
        public static int Range(int min, int max) { return max <= min ? min : rnd.Next(min, max); }

        // Both ends included.
        public static float Range(float min, float max) { return min + (max - min) * (float)rnd.NextDouble(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Time
    {
        internal static int frameCount;

        /// <summary>
        /// deltaTime is a fixed 0.02 and time grows only with frameCount, so both follow engine
        /// frames; in Unity they follow the real clock.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => frameCount * 0.02f;
    }

    public enum SystemLanguage { English, Chinese, ChineseSimplified, ChineseTraditional }

    public enum RuntimePlatform { OSXEditor, IPhonePlayer, Android, LinuxPlayer }

    public enum TextureFormat { RGB24, RGBA32 }

    public enum KeyCode
    {
        Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public static class Application
    {
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "tilegame");

        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Language and platform are fixed here, while Unity reports the running device's.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        // Made on first use, so the game can write files into it at once.
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            internal set { dataPath = value; }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1080 by 1920 screen, while Unity gives the real window or display size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default" };

        public int value;

        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

        // Layers are numbered by name on first use.
        public static int NameToLayer(string name)
        {
            // An unknown name is added as the next layer here, while Unity's NameToLayer gives -1
            // for a name not set up in the project.
            if (!names.Contains(name))
            {
                names.Add(name);
            }
            return names.IndexOf(name);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                mask |= 1 << NameToLayer(n);
            }
            return mask;
        }
    }
}
