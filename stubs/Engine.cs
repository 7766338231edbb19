// Stand-in for the Unity engine: the player's frame loop (Awake, Start, FixedUpdate, Update,
// coroutines, tweens, deferred destroys), its host-side API, and Input, Physics, PlayerPrefs and
// ScreenCapture.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using BigGustave;

namespace UnityEngine
{
    public static class Engine
    {
        internal const float FrameTime = 0.02f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static bool focusSent, inFrame;

        // An empty scene: objects, coroutines, pending Starts and destroys, tweens and input are
        // dropped, and Time.time is 0 again. PlayerPrefs stay.
        public static void Reset()
        {
            foreach (GameObject go in LiveObjects().ToList())
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            roots.Clear();
            pendingDestroy.Clear();
            pendingStart.Clear();
            coroutines.ForEach(c => c.done = true);
            coroutines.Clear();
            DG.Tweening.TweenRunner.Clear();
            Input.Clear();
            Input.mousePosition = Vector3.zero;
            Time.frameCount = 0;
            focusSent = inFrame = false;
        }

        // Sets Application.persistentDataPath (made if missing) and reads PlayerPrefs from there.
        public static void UseDataFolder(string path)
        {
            Directory.CreateDirectory(path);
            Application.persistentDataPath = path;
            PlayerPrefs.Load();
        }

        // One frame of 0.02 s.
        public static void Frame()
        {
            inFrame = true;
            bool anyStarted = false;
            for (int round = 0; round < 100; round++)
            {
                List<Component> ready = pendingStart.Where(CanRun).ToList();
                if (ready.Count == 0)
                {
                    break;
                }
                var set = new HashSet<Component>(ready);
                pendingStart.RemoveAll(set.Contains);
                foreach (Component c in ready)
                {
                    // One made inactive by an earlier Start waits for its activation.
                    if (!CanRun(c))
                    {
                        if (!c.destroyed)
                        {
                            pendingStart.Add(c);
                        }
                        continue;
                    }
                    c.started = true;
                    anyStarted = true;
                    MethodInfo m = FindMethod(c.GetType(), "Start", Type.EmptyTypes);
                    object result = m == null ? null : Call(c, m, null);
                    if (result is IEnumerator routine)
                    {
                        StartCoroutine((MonoBehaviour)c, routine, null);
                    }
                }
            }
            // Only one OnApplicationFocus(true) is ever sent, after the first Starts; Unity also
            // sends false when focus is lost.
            if (anyStarted && !focusSent)
            {
                focusSent = true;
                Send("OnApplicationFocus", new[] { typeof(bool) }, new object[] { true });
            }
            // FixedUpdate runs exactly once per frame here, before Update, while Unity runs it as
            // many times as the elapsed time needs, which may be zero or several.
            Send("FixedUpdate", Type.EmptyTypes, null);
            Send("Update", Type.EmptyTypes, null);
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && !co.endOfFrame && co.steppedFrame != Time.frameCount
                    && (co.waitFor == null ? Time.time + 1e-4f >= co.resumeAt : co.waitFor.done))
                {
                    Step(co);
                }
            }
            DG.Tweening.TweenRunner.Update(FrameTime);
            foreach (Coroutine co in coroutines.Where(c => c.endOfFrame).ToArray())
            {
                if (!co.done)
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (Object o in pendingDestroy.ToArray())
            {
                DestroyNow(o);
            }
            pendingDestroy.Clear();
            Input.Clear();
            Time.frameCount++;
            inFrame = false;
        }

        public static void Run(float seconds)
        {
            int n = Mathf.RoundToInt(seconds / FrameTime);
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        // Mouse button 0 goes down at the screen point for one frame, which is run.
        public static void Touch(Vector2 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input.mouseDown = true;
            Frame();
        }

        public static void Press(KeyCode key)
        {
            Input.keysDown.Add(key);
            Frame();
        }

        // Scene order: depth first over the roots in creation order.
        internal static IEnumerable<GameObject> LiveObjects()
        {
            var stack = new Stack<Transform>(roots.Select(g => g.transform).Reverse());
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.children[i]);
                }
            }
        }

        static bool CanRun(Component c)
        {
            return !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        // Calls a Unity message on the started, enabled behaviours of active objects.
        static void Send(string message, Type[] args, object[] values)
        {
            foreach (MonoBehaviour mb in LiveObjects().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
            {
                MethodInfo m = FindMethod(mb.GetType(), message, args);
                if (m != null && mb.started && CanRun(mb))
                {
                    Call(mb, m, values);
                }
            }
        }

        // Any access level, declared on the type or a base; args null takes any parameter list.
        internal static MethodInfo FindMethod(Type type, string name, Type[] args)
        {
            var key = (type, name, args == null ? -1 : args.Length);
            if (methods.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(flags).FirstOrDefault(m => m.Name == name
                    && (args == null ? m.GetParameters().Length <= 1 : m.GetParameters().Select(p => p.ParameterType).SequenceEqual(args)));
            }
            return methods[key] = found;
        }

        // As in Unity, an exception in a script is logged and the frame goes on.
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        // Awake, once, for the components of the active live objects of a tree.
        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour && !c.awoken && !c.destroyed && go.activeInHierarchy)
                {
                    c.awoken = true;
                    pendingStart.Add(c);
                    MethodInfo m = FindMethod(c.GetType(), "Awake", Type.EmptyTypes);
                    if (m != null)
                    {
                        Call(c, m, null);
                    }
                }
            }
            foreach (Transform child in go.transform)
            {
                AwakeTree(child.gameObject);
            }
        }

        // An object that became active is awoken; coroutines of objects no longer active stop.
        internal static void ActiveChanged(GameObject go)
        {
            AwakeTree(go);
            foreach (Coroutine co in coroutines)
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                }
            }
        }

        /// <summary>
        /// No OnDisable or OnDestroy message reaches the destroyed behaviours here, though Unity
        /// sends both.
        /// </summary>
        internal static void DestroyNow(Object o)
        {
            if (o == null)
            {
                return;
            }
            // A Transform falls through every branch below and nothing happens, without the error
            // Unity logs when a Transform is destroyed.
            if (o is GameObject go)
            {
                Transform t = go.transform;
                if (t.parent != null)
                {
                    t.parent.children.Remove(t);
                }
                roots.Remove(go);
                MarkDestroyed(t);
                ActiveChanged(go);
            }
            else if (o is Component c && !(o is Transform))
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                ActiveChanged(c.gameObject);
            }
            else if (!(o is Component))
            {
                o.destroyed = true;
            }
        }

        static void MarkDestroyed(Transform t)
        {
            t.gameObject.destroyed = true;
            t.gameObject.components.ForEach(c => c.destroyed = true);
            t.children.ForEach(MarkDestroyed);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = name };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == owner && co.methodName == name)
                {
                    co.done = true;
                }
            }
        }

        // Runs the routine to its next yield and reads what it waits for.
        static void Step(Coroutine co)
        {
            // Started by the host between frames, it may go on in the next frame.
            co.steppedFrame = inFrame ? Time.frameCount : -1;
            co.endOfFrame = false;
            co.waitFor = null;
            co.resumeAt = 0;
            while (true)
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    return;
                }
                bool more;
                try
                {
                    more = co.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    more = false;
                }
                if (!more)
                {
                    co.done = true;
                    // Whoever waits on it goes on in the same frame.
                    foreach (Coroutine w in coroutines.Where(w => w.waitFor == co && !w.done).ToArray())
                    {
                        Step(w);
                    }
                    return;
                }
                object y = co.routine.Current;
                if (y is IEnumerator inner)
                {
                    y = StartCoroutine(co.owner, inner, null);
                }
                if (y is Coroutine other)
                {
                    if (other.done)
                    {
                        continue;
                    }
                    co.waitFor = other;
                }
                else if (y is WaitForSeconds w)
                {
                    co.resumeAt = Time.time + w.seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    co.endOfFrame = true;
                }
                return;
            }
        }
    }

    // Fed by the host through Engine.Touch and Engine.Press.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool mouseDown;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// Buttons other than 0 always read false here, while Unity reports the right and middle
        /// buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

        internal static void Clear()
        {
            keysDown.Clear();
            mouseDown = false;
        }
    }

    public static class Physics
    {
        // An orthographic ray along +z: the nearest enabled BoxCollider whose box (x and y) holds it.
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            // ray.direction is never read, so any ray counts as pointing along +z, and only the
            // box's z turn is used; SphereColliders and other shapes are never hit, unlike Unity,
            // which casts in any direction against every collider type.
            hit = default;
            float best = float.PositiveInfinity;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                Transform t = box.transform;
                Vector3 p = t.position, s = t.lossyScale;
                float dist = p.z - ray.origin.z;
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0 || dist < 0 || dist > maxDistance || p.z >= best)
                {
                    continue;
                }
                float r = -t.eulerAngles.z * Mathf.Deg2Rad, dx = ray.origin.x - p.x, dy = ray.origin.y - p.y;
                float lx = dx * MathF.Cos(r) - dy * MathF.Sin(r), ly = dx * MathF.Sin(r) + dy * MathF.Cos(r);
                if (Math.Abs(lx) <= Math.Abs(box.size.x * s.x) / 2 && Math.Abs(ly) <= Math.Abs(box.size.y * s.y) / 2)
                {
                    best = p.z;
                    hit = new RaycastHit { collider = box, point = new Vector3(ray.origin.x, ray.origin.y, p.z) };
                }
            }
            return hit.collider != null;
        }
    }

    // Kept in one file under Application.persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        class Data
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Data data;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Data D
        {
            get
            {
                if (data == null)
                {
                    Load();
                }
                return data;
            }
        }

        internal static void Load()
        {
            data = File.Exists(FilePath) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(FilePath)) : new Data();
        }

        public static int GetInt(string key, int defaultValue = 0) { return D.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return D.strings.TryGetValue(key, out string v) ? v : defaultValue; }

        /// <summary>
        /// Each set writes the whole file at once, while Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            D.strings.Remove(key);
            D.ints[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            D.ints.Remove(key);
            D.strings[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            data = new Data();
            Save();
        }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(D)); }
    }

    public static class ScreenCapture
    {
        // No renderer: a blank PNG of the screen's size times superSize. A relative path goes under
        // Application.persistentDataPath, as on phones.
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            // The file is written at once here, while Unity writes it at the end of the frame.
            var png = PngBuilder.Create(Screen.width * superSize, Screen.height * superSize, false);
            using var ms = new MemoryStream();
            png.Save(ms);
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), ms.ToArray());
        }
    }
}
