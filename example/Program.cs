// The start: does the engine player's part and no more. It loads the scene ("main"), then reads
// commands from standard input, runs the game for a moment after each, and prints the screen.
//   tap NAME | tap C R | key K | wait S | send OBJECT METHOD [ARG] | quit
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

UnityEngine.Object.Instantiate(Resources.Load("main"));
Engine.Run(0.1f);
show();
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (w.Length == 0)
    {
        continue;
    }
    Console.WriteLine("> " + line);
    switch (w[0])
    {
        case "quit":
            return;
        case "tap" when w.Length == 3 && int.TryParse(w[1], out int c) && int.TryParse(w[2], out int r):
            Tile tile = tiles().FirstOrDefault(t => t.ptId == new Vector2(c, r));
            if (tile == null)
            {
                Console.WriteLine("no tile there");
                break;
            }
            touch(tile.transform);
            break;
        case "tap" when w.Length == 2:
            GameObject obj = GameObject.Find(w[1]);
            if (obj == null)
            {
                Console.WriteLine("no active object " + w[1]);
                break;
            }
            touch(obj.transform);
            break;
        case "key" when w.Length == 2 && Enum.TryParse(w[1], true, out KeyCode key):
            Engine.Press(key);
            break;
        case "wait" when w.Length == 2 && float.TryParse(w[1], CultureInfo.InvariantCulture, out float seconds):
            Engine.Run(seconds);
            break;
        case "send" when w.Length > 2 && GameObject.Find(w[1]) is GameObject target:
            object arg = null;
            if (w.Length > 3)
            {
                arg = int.TryParse(w[3], out int i) ? i : float.TryParse(w[3], CultureInfo.InvariantCulture, out float f) ? f : w[3];
            }
            target.SendMessage(w[2], arg);
            break;
        default:
            Console.WriteLine("commands: tap NAME | tap C R | key K | wait S | send OBJECT METHOD [ARG] | quit");
            break;
    }
    Engine.Run(0.1f);
    show();
}

static void touch(Transform tr)
{
    Engine.Touch(Camera.main.WorldToScreenPoint(tr.position));
}

// The tiles in play, with their cells worked out from where they stand now.
static Tile[] tiles()
{
    Tile[] all = Game.instance.tile_par.transform.Cast<Transform>().Select(tr => tr.GetComponent<Tile>()).ToArray();
    foreach (Tile t in all)
    {
        t.setPtId();
    }
    return all.Where(t => t.type != -1 && t.gameObject.activeSelf).ToArray();
}

static void show()
{
    Game game = Game.instance;
    Console.WriteLine("state: " + Game.state + "  score: " + game.passNo);
    Tile[] all = tiles();
    if (all.Length > 0)
    {
        int left = Math.Min(1, (int)all.Min(t => t.ptId.x)), right = Math.Max(4, (int)all.Max(t => t.ptId.x));
        for (int r = (int)all.Max(t => t.ptId.y); r >= Math.Min(0, (int)all.Min(t => t.ptId.y)); r--)
        {
            string row = "";
            for (int c = left; c <= right; c++)
            {
                Tile t = all.FirstOrDefault(o => o.ptId == new Vector2(c, r));
                row += t == null ? "." : t.type == 0 ? "-" : "|";
            }
            Console.WriteLine(row);
        }
    }
    string[] names = UnityEngine.Object.FindObjectsOfType<BoxCollider>()
        .Where(b => b.enabled && b.gameObject.tag != "dot" && (InputManager.layerMask & (1 << b.gameObject.layer)) != 0)
        .Select(b => reach(b.transform)).ToArray();
    Console.WriteLine("tap: " + string.Join(", ", names) + (InputManager.isLocked() ? " (locked)" : ""));
    // What the screen shows: texts on active objects that are not faded out.
    string[] texts = UnityEngine.Object.FindObjectsOfType<TextMesh>()
        .Where(t => t.color.a > 0 && (t.GetComponent<Renderer>() == null || t.GetComponent<Renderer>().material.color.a > 0))
        .Select(t => t.text)
        .Concat(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Where(t => t.color.a > 0).Select(t => t.text))
        .Where(t => t != "").ToArray();
    Console.WriteLine("text: " + string.Join(" | ", texts));
}

// The shortest path from the object up that "tap NAME" reaches it by. A number alone also names
// tiles, which come and go, so it gets its parent's name too (props/0).
static string reach(Transform tr)
{
    string path = tr.name;
    for (Transform p = tr.parent; p != null && (GameObject.Find(path) != tr.gameObject || int.TryParse(path, out _)); p = p.parent)
    {
        path = p.name + "/" + path;
    }
    return path;
}
