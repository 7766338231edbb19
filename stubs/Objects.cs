// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform) and the components and assets the game reaches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BigGustave;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; } = "";

        // A destroyed object compares equal to null, as in Unity.
        static bool IsNull(Object o) { return o is null || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        /// <summary>
        /// Equals here is plain reference equality, so a destroyed object is not Equals to null,
        /// while Unity's Equals matches its == operator.
        /// </summary>
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        // A prefab template gives a fresh live copy built from its file; a Texture2D is copied.
        public static Object Instantiate(Object original)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject go && go.prefab != null)
            {
                return PrefabNode.Build(go.prefab, go.name + "(Clone)");
            }
            if (original is Texture2D tex)
            {
                return new Texture2D(tex) { name = tex.name + "(Clone)" };
            }
            // Any other object, including a live scene GameObject or a component, throws here,
            // while Unity copies any Object.
            throw new NotSupportedException("Instantiate of " + original);
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                Engine.pendingDestroy.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal PrefabNode prefab;
        // Live objects are in the scene; templates and copies being built are not.
        internal bool live;
        bool active = true;

        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws for a tag that is not defined.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool live)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            if (live)
            {
                this.live = true;
                Engine.roots.Add(this);
            }
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => live && !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is sent to the behaviours here, unlike Unity.
            if (active != value)
            {
                active = value;
                Engine.ActiveChanged(this);
            }
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        internal Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // Awake runs at once on an active live object.
        internal Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            if (c is Transform t)
            {
                // A RectTransform takes the place of the plain Transform.
                components[0] = t;
            }
            else
            {
                components.Add(c);
            }
            Engine.AwakeTree(this);
            return c;
        }

        // Active objects only; "a/b" names b under a.
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            return Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.transform.PathEndsWith(parts));
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }

        // Calls the method, whatever its access, on every component that has it.
        public void SendMessage(string methodName, object value = null)
        {
            bool any = false;
            foreach (Component c in components.ToArray())
            {
                var m = Engine.FindMethod(c.GetType(), methodName, null);
                if (m != null)
                {
                    any = true;
                    Engine.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
                }
            }
            if (!any)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
            }
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag: changing it sends no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine at once up to its first yield.
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.FindMethod(GetType(), methodName, Type.EmptyTypes);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
                return null;
            }
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTr;
        float localZ;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public int childCount => children.Count;
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Transform parent { get { return parentTr; } set { SetParent(value, true); } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTr))
            {
                return;
            }
            Vector3 pos = position, scale = lossyScale;
            float z = WorldZ;
            if (parentTr != null)
            {
                parentTr.children.Remove(this);
            }
            else
            {
                Engine.roots.Remove(gameObject);
            }
            parentTr = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            else if (gameObject.live)
            {
                Engine.roots.Add(gameObject);
            }
            if (worldPositionStays)
            {
                position = pos;
                eulerAngles = new Vector3(0, 0, z);
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.ActiveChanged(gameObject);
        }

        // Inactive children too.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        internal bool PathEndsWith(string[] parts)
        {
            Transform t = this;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parentTr)
            {
                if (t == null || t.name != parts[i])
                {
                    return false;
                }
            }
            return true;
        }

        float WorldZ => (parentTr == null ? 0 : parentTr.WorldZ) + localZ;

        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        static Vector3 Turn(Vector3 v, float degrees)
        {
            float r = degrees * Mathf.Deg2Rad, c = MathF.Cos(r), s = MathF.Sin(r);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 ps = parentTr == null ? Vector3.one : parentTr.lossyScale;
                return new Vector3(ps.x * localScale.x, ps.y * localScale.y, ps.z * localScale.z);
            }
        }

        public Vector3 position
        {
            get
            {
                if (parentTr == null)
                {
                    return localPosition;
                }
                Vector3 s = parentTr.lossyScale;
                var scaled = new Vector3(s.x * localPosition.x, s.y * localPosition.y, s.z * localPosition.z);
                return parentTr.position + Turn(scaled, parentTr.WorldZ);
            }
            set
            {
                if (parentTr == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 s = parentTr.lossyScale, v = Turn(value - parentTr.position, -parentTr.WorldZ);
                localPosition = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
            }
        }

        // Only z turns; read back within 0..360.
        public Vector3 eulerAngles
        {
            get
            {
                float z = WorldZ % 360;
                return new Vector3(0, 0, z < 0 ? z + 360 : z);
            }
            set { localZ = value.z - (parentTr == null ? 0 : parentTr.WorldZ); }
        }

        // Moves along the object's own axes, as Unity's Translate does by default.
        public void Translate(Vector3 v) { position += Turn(v, WorldZ); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
    }

    public class RectTransform : Transform { public Vector2 sizeDelta; }

    public class Material { public Color color = Color.white; }

    public class Renderer : Component
    {
        Material mat;

        public Material material
        {
            // With no material set, a new white Material is made, where Unity makes an instance
            // copy of the renderer's shared material.
            get { return mat ??= new Material(); }
            set { mat = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider { public Vector3 size = Vector3.one; }

    public class SphereCollider : Collider { }

    public class ParticleSystem : Component
    {
        public Color startColor { get; set; } = Color.white;
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor = Color.black;
        public float orthographicSize = 5;

        // The active camera tagged MainCamera.
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        // Orthographic, looking along +z.
        Vector2 HalfView => new Vector2(orthographicSize * Screen.width / Screen.height, orthographicSize);

        /// <summary>
        /// The camera's rotation is not read and every ray is parallel to +z, where Unity gives
        /// diverging rays for a perspective camera.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 c = transform.position;
            Vector2 h = HalfView;
            var o = new Vector3(c.x + (p.x / Screen.width * 2 - 1) * h.x, c.y + (p.y / Screen.height * 2 - 1) * h.y, c.z);
            return new Ray(o, new Vector3(0, 0, 1));
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            Vector2 h = HalfView;
            return new Vector3(((p.x - c.x) / h.x + 1) / 2 * Screen.width, ((p.y - c.y) / h.y + 1) / 2 * Screen.height, p.z - c.z);
        }
    }

    public class AudioClip : Object { }

    // No sound comes out: only the state is kept.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;

        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, even for a clip that does not loop, while Unity clears
        /// it when the clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// The texture, rect and pivot are ignored: the sprite returned is always blank.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(); }
    }

    // Pixels are kept with y = 0 at the bottom, as in Unity.
    public class Texture2D : Object
    {
        readonly Color[] pixels;
        readonly bool alpha;

        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored here, and every format but RGBA32 is treated as having no alpha.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            alpha = format == TextureFormat.RGBA32;
            pixels = new Color[width * height];
        }

        internal Texture2D(Texture2D t) : this(t.width, t.height, t.alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24, false)
        {
            t.pixels.CopyTo(pixels, 0);
        }

        internal static Texture2D FromPng(byte[] bytes)
        {
            Png png = Png.Open(bytes);
            var t = new Texture2D(png.Width, png.Height);
            for (int y = 0; y < png.Height; y++)
            {
                for (int x = 0; x < png.Width; x++)
                {
                    Pixel p = png.GetPixel(x, png.Height - 1 - y);
                    t.SetPixel(x, y, new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f));
                }
            }
            return t;
        }

        int Index(int x, int y) { return Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1); }

        public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color c) { pixels[Index(x, y)] = c; }

        // There is no renderer to read from: the pixels stay as they are.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        /// <summary>
        /// The pixels and format stay as they are here, while Unity converts the texture to a
        /// compressed format.
        /// </summary>
        public void Compress(bool highQuality) { }

        public byte[] EncodeToPNG()
        {
            var b = PngBuilder.Create(width, height, alpha);
            static byte B(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255); }
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color c = GetPixel(x, height - 1 - y);
                    b.SetPixel(new Pixel(B(c.r), B(c.g), B(c.b), B(c.a), false), x, y);
                }
            }
            using var ms = new MemoryStream();
            b.Save(ms);
            return ms.ToArray();
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done, endOfFrame;
        internal float resumeAt;
        internal Coroutine waitFor;
        internal int steppedFrame;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { public Color color = Color.white; }

    public class Text : Graphic { public string text = ""; }

    public class Image : Graphic { }
}
