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
        case "tap" when w.Length == 3:
            Tile tile = tiles().FirstOrDefault(t => t.ptId == new Vector2(int.Parse(w[1]), int.Parse(w[2])));
            if (tile == null)
            {
                Console.WriteLine("no tile there");
                break;
            }
            touch(tile.transform);
            break;
        case "tap":
            GameObject obj = GameObject.Find(w[1]);
            if (obj == null)
            {
                Console.WriteLine("no active object " + w[1]);
                break;
            }
            touch(obj.transform);
            break;
        case "key":
            Engine.Press(Enum.Parse<KeyCode>(w[1], true));
            break;
        case "wait":
            Engine.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
            break;
        case "send":
            object arg = null;
            if (w.Length > 3)
            {
                arg = int.TryParse(w[3], out int i) ? i : float.TryParse(w[3], CultureInfo.InvariantCulture, out float f) ? f : w[3];
            }
            GameObject.Find(w[1]).SendMessage(w[2], arg);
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
        .Select(b => b.gameObject.name).ToArray();
    Console.WriteLine("tap: " + string.Join(", ", names) + (InputManager.isLocked() ? " (locked)" : ""));
}
