using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the scene as the start does, with fresh PlayerPrefs and a seeded Random, and touches it
/// through the stand-in's frame loop.
/// </summary>
static class Scene
{
    public static Game launch(bool firstLaunch = false)
    {
        freshData();
        if (!firstLaunch)
        {
            PlayerPrefs.SetInt("help", 1);
        }
        return relaunch();
    }

    public static void freshData()
    {
        Engine.UseDataFolder(Path.Combine(Path.GetTempPath(), "tilegame-tests", Guid.NewGuid().ToString()));
    }

    /// <summary>
    /// Starts the game again on the same saved data.
    /// </summary>
    public static Game relaunch()
    {
        Engine.Reset();
        UnityEngine.Random.InitState(7);
        Object.Instantiate(Resources.Load("main"));
        Engine.Run(0.5f);
        return Game.instance;
    }

    public static Game play()
    {
        Game game = launch();
        tap("play");
        Engine.Run(3f);
        return game;
    }

    public static void tap(string name)
    {
        tap(GameObject.Find(name).transform);
    }

    public static void tap(Transform tr)
    {
        Engine.Touch(Camera.main.WorldToScreenPoint(tr.position));
    }

    public static void tap(int c, int r)
    {
        tap(tile(c, r).transform);
    }

    public static Tile[] tiles()
    {
        Tile[] all = Game.instance.tile_par.transform.Cast<Transform>().Select(t => t.GetComponent<Tile>()).ToArray();
        foreach (Tile t in all)
        {
            t.setPtId();
        }
        return all.Where(t => t.type != -1 && t.gameObject.activeSelf).ToArray();
    }

    public static Tile tile(int c, int r)
    {
        return tiles().Single(t => t.ptId == new Vector2(c, r));
    }

    /// <summary>
    /// The board from the top row down in columns 1 to 4: '-' horizontal, '|' vertical, '.' empty.
    /// </summary>
    public static string[] board()
    {
        Tile[] all = tiles();
        int top = all.Length == 0 ? -1 : (int)all.Max(t => t.ptId.y);
        return Enumerable.Range(0, top + 1).Reverse().Select(r => string.Concat(Enumerable.Range(1, 4).Select(c =>
        {
            Tile t = all.FirstOrDefault(o => o.ptId == new Vector2(c, r));
            return t == null ? '.' : t.type == 0 ? '-' : '|';
        }))).ToArray();
    }

    /// <summary>
    /// Replaces the board with the rows given from the top down, as the game lays tiles.
    /// </summary>
    public static void lay(params string[] rows)
    {
        Game game = Game.instance;
        Transform par = game.tile_par.transform;
        for (int i = par.childCount - 1; i >= 0; i--)
        {
            Object.DestroyImmediate(par.GetChild(i).gameObject);
        }
        for (int r = 0; r < rows.Length; r++)
        {
            for (int c = 1; c <= 4; c++)
            {
                char ch = rows[rows.Length - 1 - r][c - 1];
                if (ch == '.')
                {
                    continue;
                }
                Transform tr = ((GameObject)Object.Instantiate(Resources.Load("tile"))).transform;
                tr.GetComponent<Tile>().type = ch == '|' ? 1 : 0;
                tr.eulerAngles = new Vector3(0, 0, ch == '|' ? 90 : 0);
                tr.parent = par;
                tr.localPosition = new Vector3(c * Game.tile_w + Game.tile_w / 2, r * Game.tile_w + Game.tile_w / 2, 0);
            }
        }
        game.flushTable();
    }

    /// <summary>
    /// n rows where no two neighbours share a type, so nothing clears by itself.
    /// </summary>
    public static string[] stack(int n)
    {
        return Enumerable.Range(0, n).Select(i => i % 2 == 0 ? "-|-|" : "|-|-").ToArray();
    }

    /// <summary>
    /// Stacks the board up to the end line and taps: the game offers its continue.
    /// </summary>
    public static void toContinueOffer()
    {
        lay(stack(11));
        tap(1, 0);
        Engine.Run(3.5f);
    }

    public static int[] ranking()
    {
        return Enumerable.Range(1, 5).Select(i => PlayerPrefs.GetInt("score" + i)).ToArray();
    }

    public static Prop prop(int i)
    {
        return Game.instance.props.GetChild(i).GetComponent<Prop>();
    }

    public static string text(string path)
    {
        return Game.instance.endBc.transform.Find(path).GetComponent<TextMesh>().text;
    }
}
