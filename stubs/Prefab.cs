// Stand-in for the Unity engine: Resources.Load and the plain prefab format that takes the place of
// Unity's prefab files: one object a line, children indented two spaces under their parent, each line
// `name Component ... key=value key="value with spaces"`, a key being tag, layer, active or a member.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal class PrefabNode
    {
        public string file, name;
        public int line;
        public readonly List<Type> types = new List<Type>();
        public readonly List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
        public readonly List<PrefabNode> children = new List<PrefabNode>();

        Exception Error(string message) { return new InvalidDataException(file + ":" + line + ": " + message); }

        public static PrefabNode Parse(string file)
        {
            var stack = new List<PrefabNode>();
            PrefabNode root = null;
            string[] lines = File.ReadAllLines(file);
            for (int i = 0; i < lines.Length; i++)
            {
                string text = lines[i];
                if (text.Trim().Length == 0)
                {
                    continue;
                }
                int indent = text.Length - text.TrimStart(' ').Length;
                var node = new PrefabNode { file = file, line = i + 1 };
                int depth = indent / 2;
                if (indent % 2 != 0 || depth > stack.Count || (depth == 0 && root != null))
                {
                    throw node.Error("bad indentation");
                }
                List<string> tokens = Split(text.Trim(), node);
                node.name = tokens[0].Trim('"');
                foreach (string token in tokens.Skip(1))
                {
                    int eq = token.IndexOf('=');
                    if (eq > 0)
                    {
                        node.values.Add(new KeyValuePair<string, string>(token.Substring(0, eq), token.Substring(eq + 1).Trim('"')));
                    }
                    else
                    {
                        node.types.Add(FindType(token) ?? throw node.Error("unknown component " + token));
                    }
                }
                stack.RemoveRange(depth, stack.Count - depth);
                if (depth == 0)
                {
                    root = node;
                }
                else
                {
                    stack[depth - 1].children.Add(node);
                }
                stack.Add(node);
            }
            return root ?? throw new InvalidDataException(file + ": empty prefab");
        }

        // Splits on spaces outside double quotes; the quotes stay (they are trimmed by the caller).
        static List<string> Split(string text, PrefabNode node)
        {
            var tokens = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false;
            foreach (char ch in text + " ")
            {
                if (ch == '"')
                {
                    quoted = !quoted;
                }
                if (ch == ' ' && !quoted)
                {
                    if (sb.Length > 0)
                    {
                        tokens.Add(sb.ToString());
                    }
                    sb.Clear();
                }
                else
                {
                    sb.Append(ch);
                }
            }
            if (quoted)
            {
                throw node.Error("unclosed quote");
            }
            return tokens;
        }

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        // UnityEngine, UnityEngine.UI or the global namespace; the game's assembly may still have to
        // be loaded from the program's folder.
        static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out Type type))
            {
                return type;
            }
            type = Search(name);
            if (type == null)
            {
                foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    try
                    {
                        Assembly.LoadFrom(dll);
                    }
                    catch (Exception)
                    {
                        // Not a .NET assembly, or not loadable here: it cannot hold the type.
                    }
                }
                type = Search(name);
            }
            if (type != null)
            {
                typeCache[name] = type;
            }
            return type;
        }

        static Type Search(string name)
        {
            foreach (string full in new[] { "UnityEngine." + name, "UnityEngine.UI." + name, name })
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type t = a.GetType(full);
                    if (t != null && typeof(Component).IsAssignableFrom(t))
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        // Builds the objects outside the scene, sets the values (paths resolved from the root), then
        // puts the copy in the scene, where its active objects get Awake.
        public static GameObject Build(PrefabNode root, string rootName)
        {
            var made = new List<KeyValuePair<PrefabNode, GameObject>>();
            GameObject go = Make(root, null, made);
            go.name = rootName;
            foreach (var pair in made)
            {
                foreach (var kv in pair.Key.values)
                {
                    pair.Key.Apply(pair.Value, go.transform, kv.Key, kv.Value);
                }
            }
            foreach (var pair in made)
            {
                pair.Value.live = true;
            }
            Engine.roots.Add(go);
            Engine.AwakeTree(go);
            return go;
        }

        static GameObject Make(PrefabNode node, Transform parent, List<KeyValuePair<PrefabNode, GameObject>> made)
        {
            var go = new GameObject(node.name, false);
            made.Add(new KeyValuePair<PrefabNode, GameObject>(node, go));
            foreach (Type t in node.types)
            {
                go.AddComponent(t);
            }
            go.transform.SetParent(parent, false);
            foreach (PrefabNode child in node.children)
            {
                Make(child, go.transform, made);
            }
            return go;
        }

        void Apply(GameObject go, Transform root, string key, string value)
        {
            switch (key)
            {
                case "tag":
                    go.tag = value;
                    return;
                case "layer":
                    go.layer = LayerMask.NameToLayer(value);
                    return;
                case "active":
                    go.SetActive(bool.Parse(value));
                    return;
            }
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            foreach (Component c in go.components)
            {
                FieldInfo f = c.GetType().GetField(key, flags);
                PropertyInfo p = c.GetType().GetProperty(key, flags);
                if (f != null)
                {
                    f.SetValue(c, Parse(f.FieldType, value, root));
                    return;
                }
                if (p != null && p.CanWrite)
                {
                    p.SetValue(c, Parse(p.PropertyType, value, root));
                    return;
                }
            }
            throw Error("no component of " + go.name + " has a member " + key);
        }

        object Parse(Type type, string value, Transform root)
        {
            var inv = CultureInfo.InvariantCulture;
            float[] n = type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color)
                ? value.Split(',').Select(s => float.Parse(s, inv)).ToArray() : null;
            if (type == typeof(string)) return value;
            if (type == typeof(int)) return int.Parse(value, inv);
            if (type == typeof(float)) return float.Parse(value, inv);
            if (type == typeof(bool)) return bool.Parse(value);
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
            if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
            if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
            if (type.IsArray)
            {
                string[] parts = value.Split(',');
                Array a = Array.CreateInstance(type.GetElementType(), parts.Length);
                for (int i = 0; i < parts.Length; i++)
                {
                    a.SetValue(Parse(type.GetElementType(), parts[i], root), i);
                }
                return a;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Transform t = root.Find(value) ?? throw Error("no object at path " + value);
                if (type == typeof(GameObject)) return t.gameObject;
                return t.gameObject.GetComponent(type) ?? throw Error(value + " has no " + type.Name);
            }
            throw Error("cannot set a member of type " + type.Name);
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        // path + .prefab (a template outside the scene), .png, .txt or .wav under Resources/ next to
        // the program; null when there is none.
        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out Object o) && o)
            {
                return o;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string name = Path.GetFileName(path);
            if (File.Exists(file + ".prefab"))
            {
                o = new GameObject(name, false) { prefab = PrefabNode.Parse(file + ".prefab") };
            }
            else if (File.Exists(file + ".png"))
            {
                o = Texture2D.FromPng(File.ReadAllBytes(file + ".png"));
            }
            else if (File.Exists(file + ".txt"))
            {
                o = new TextAsset(File.ReadAllText(file + ".txt"));
            }
            else if (File.Exists(file + ".wav"))
            {
                // The .wav file's contents are not read here, so the clip holds no sound, while
                // Unity's Resources.Load gives a clip with the imported audio.
                o = new AudioClip();
            }
            else
            {
                return null;
            }
            o.name = name;
            cache[path] = o;
            return o;
        }
    }
}
