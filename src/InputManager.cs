using UnityEngine;
using System.Collections;
using System.IO;

public class InputManager : MonoBehaviour
{
    public static InputManager instance;

    // A screen taller than 1.5 times its width is a phone; shorter ones get the iPad layout.
    public static bool isIpad;

    // Taps reach only colliders on this layer.
    public static int layerMask;

    // Taps are ignored until Time.time reaches this.
    private static float unlock_time;

    void Awake()
    {
        instance = this;
        unlock_time = 0f;
        isIpad = (float)Screen.height / Screen.width < 1.5f;
    }

    public static void setLayerMask(string name)
    {
        layerMask = LayerMask.GetMask(name);
    }

    /// <summary>
    /// Ignores taps for t seconds from now; 0 unlocks at once.
    /// </summary>
    public static void lockScreen(float t)
    {
        unlock_time = Time.time + t;
    }

    public static bool isLocked()
    {
        return Time.time < unlock_time;
    }

    /// <summary>
    /// v is -1 to 1 of the visible half-width and half-height: (1, 1) is the top right corner.
    /// </summary>
    public static Vector2 getBoundPt(Vector2 v)
    {
        Camera cam = Camera.main;
        float h = cam.orthographicSize;
        float w = h * Screen.width / Screen.height;
        return new Vector2(cam.transform.position.x + v.x * w, cam.transform.position.y + v.y * h);
    }

    public static float getBound_h()
    {
        return Camera.main.orthographicSize * 2f;
    }

    /// <summary>
    /// Hides that panel of the end menu, found even while the screenshot has its menu hidden.
    /// </summary>
    public void hideMyAd(string name)
    {
        Game.instance.endBc.transform.Find("passMenu/" + name).gameObject.SetActive(false);
    }

    /// <summary>
    /// Hands a tap on to what it touched on the current layer.
    /// </summary>
    void Update()
    {
        RaycastHit hit;
        if (!Input.GetMouseButtonDown(0) || isLocked()
            || !Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100f, layerMask))
        {
            return;
        }
        GameObject obj = hit.collider.gameObject;
        Game game = Game.instance;
        Prop prop = obj.GetComponent<Prop>();
        if (obj.tag == "dot")
        {
            game.tapTile(obj);
        }
        else if (prop != null)
        {
            int i = int.Parse(obj.name);
            if (i == 1)
            {
                game.prop1();
            }
            else
            {
                game.tapProp[i] = true;
                game.prop0Sign(true);
                game.hideProp(i);
            }
        }
        else if (obj == game.passNo_label.gameObject)
        {
            game.scoreToProp(obj.transform);
        }
        else
        {
            tapButton(obj.name, game);
        }
    }

    void tapButton(string name, Game game)
    {
        switch (name)
        {
            case "play":
                Gui.instance.mainMenu.SetActive(false);
                game.game_start();
                break;
            case "redo":
                Gui.instance.hideEndInfo(1);
                break;
            case "rec":
                game.hideContinue(0);
                break;
            case "noContinus":
                game.hideContinue(1);
                break;
            case "buy":
                game.isBuy = true;
                lockScreen(1000f);
                Store.Buy();
                break;
            case "share":
                StartCoroutine(share(game));
                break;
            case "sound":
                Sound.isSounded = !Sound.isSounded;
                int on = Sound.isSounded ? 1 : 0;
                PlayerPrefs.SetInt("sound", on);
                PlayerPrefs.SetInt("music", on);
                Sound.instance.playSoundBc(Sound.isSounded);
                break;
        }
    }

    /// <summary>
    /// Shares the screenshot once ScreenShot has written it; the game goes on when the share is
    /// recorded (Game.Update).
    /// </summary>
    IEnumerator share(Game game)
    {
        File.Delete(game.shot_path);
        game.ScreenShot();
        while (!File.Exists(game.shot_path))
        {
            yield return null;
        }
        game.isShare = true;
        Share.ShareImage(game.shot_path);
    }
}
