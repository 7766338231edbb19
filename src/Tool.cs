using UnityEngine;
using DG.Tweening;

/// <summary>
/// Static helpers for effects, fades and loading, shared by the game's scripts.
/// </summary>
public class Tool
{
    // The long opening animations take this long.
    public static float anLong_t = 1f;

    public static Ease fadeOutEase = Ease.OutQuad;
    public static Ease outEase = Ease.OutSine;

    /// <summary>
    /// Instantiates the resource and keeps its name, without "(Clone)", so it can be found by name.
    /// </summary>
    public static Transform loadTrans(string name)
    {
        Transform tr = Game.instance.loadObj(name, Vector2.zero);
        tr.name = name;
        return tr;
    }

    public static Color getColor(Color col, float a)
    {
        return new Color(col.r, col.g, col.b, a);
    }

    public static void setZ(Transform tr, float z)
    {
        Game.instance.setZ(tr, z);
    }

    /// <summary>
    /// Nudges the camera up and back, then puts it back in place.
    /// </summary>
    public static void shakeScreen()
    {
        Transform cam = Camera.main.transform;
        cam.DOMoveY(0.1f, 0.05f).SetRelative().SetLoops(2, LoopType.Yoyo).OnComplete(() =>
        {
            cam.position = new Vector3(0f, 0f, cam.position.z);
        });
    }

    public static void bcFlash(float t)
    {
        Game.instance.camFlash();
    }

    /// <summary>
    /// Fades the background "bc" to alpha a.
    /// </summary>
    public static void bcFade(float a, float t)
    {
        GameObject.Find("bc").GetComponent<SpriteRenderer>().DOFade(a, t);
    }

    /// <summary>
    /// A w x h bar at pt that shrinks away. Returns how long it shows.
    /// </summary>
    public static float barEffect(Vector3 pt, float w, float h)
    {
        float t = 0.3f;
        Transform bar = loadTrans("point");
        bar.position = pt;
        bar.localScale = new Vector3(w * 100f, h * 100f, 1f);
        bar.DOScale(0f, t).SetEase(Ease.InSine).OnComplete(() =>
        {
            Object.Destroy(bar.gameObject);
        });
        return t;
    }

    /// <summary>
    /// A ring at the tap: type picks the ring, big doubles its size.
    /// </summary>
    public static void tapEffect(Vector3 pt, int type, bool big = false)
    {
        float sca = big ? 2f : 1f;
        pulse(pt, "cir1024_" + type, Color.white, 0f, sca, 0.4f);
    }

    /// <summary>
    /// A "+n" label that rises from pt and is gone after a second.
    /// </summary>
    public static void showUpScore(int score, Vector3 pt)
    {
        Transform lab = loadTrans("help_str");
        lab.position = pt;
        lab.GetComponent<TextMesh>().text = "+" + score;
        lab.DOMoveY(2f, 1f).SetRelative().SetEase(Ease.OutSine).OnComplete(() =>
        {
            Object.Destroy(lab.gameObject);
        });
    }

    /// <summary>
    /// Loads the sprite name at pt in col and grows it from scale from to scale to while it fades
    /// out over t.
    /// </summary>
    public static void pulse(Vector3 pt, string name, Color col, float from, float to, float t)
    {
        Transform tr = loadTrans(name);
        tr.position = pt;
        tr.localScale = new Vector3(from, from, 1f);
        tr.DOScale(new Vector3(to, to, 1f), t).SetEase(Ease.OutSine);
        tr.GetComponent<SpriteRenderer>().color = col;
        tr.GetComponent<SpriteRenderer>().DOFade(0f, t).OnComplete(() =>
        {
            Object.Destroy(tr.gameObject);
        });
    }

    /// <summary>
    /// Scales a mask to sca: 0 hides it.
    /// </summary>
    public static void showMaskObj(Transform mask, float sca, float t)
    {
        mask.DOScale(sca, t).SetEase(Ease.OutSine);
    }

    public static void showShadow(Transform shadow, bool show, float a)
    {
        spriteFade(shadow, -1, show ? a : 0f, 0.2f);
    }

    /// <summary>
    /// from -1 starts at the current alpha.
    /// </summary>
    public static void spriteFade(Transform tr, float from, float to, float t)
    {
        SpriteRenderer sp = tr.GetComponent<SpriteRenderer>();
        if (from != -1)
        {
            sp.color = getColor(sp.color, from);
        }
        sp.DOFade(to, t);
    }

    public static void textFade(Transform tr, float to, float t)
    {
        tr.GetComponent<Renderer>().material.DOFade(to, t);
    }

    /// <summary>
    /// Fades every child's sprite to a; removed destroys each child after its fade.
    /// </summary>
    public static void fadeChild(Transform par, float a, float t, bool removed, Ease ease)
    {
        foreach (Transform tr in par)
        {
            tr.GetComponent<SpriteRenderer>().DOFade(a, t).SetEase(ease).OnComplete(() =>
            {
                if (removed)
                {
                    Object.Destroy(tr.gameObject);
                }
            });
        }
    }

    /// <summary>
    /// Scales a sprite to cover the visible screen; unit is the sprite's scale per world unit.
    /// </summary>
    public static void fillScreen(Transform tr, float unit)
    {
        float h = InputManager.getBound_h();
        tr.localScale = new Vector3(h * Screen.width / Screen.height * unit, h * unit, 1f);
    }

    /// <summary>
    /// The point at distance r and angle ang in degrees from the origin.
    /// </summary>
    public static Vector3 getPoint(float r, float ang, float z)
    {
        float rad = ang * Mathf.Deg2Rad;
        return new Vector3(r * Mathf.Cos(rad), r * Mathf.Sin(rad), z);
    }

    public static void pop_an(Transform tr, float t)
    {
        tr.DOScale(0.2f, t / 2f).SetRelative().SetLoops(2, LoopType.Yoyo);
    }

    /// <summary>
    /// Makes a UI object tappable: a collider the size of its rect.
    /// </summary>
    public static void addButtonDo(Transform tr)
    {
        tr.gameObject.AddComponent<BoxCollider>().size = tr.GetComponent<RectTransform>().sizeDelta;
    }

    /// <summary>
    /// Hides the tiles; Game.continueGame shows them again.
    /// </summary>
    public static void closeAllTile()
    {
        Game.instance.showTiles(0.5f, 0f);
    }

    public static void saveVideoTag(int no)
    {
        PlayerPrefs.SetInt("video_" + no, 1);
    }
}
