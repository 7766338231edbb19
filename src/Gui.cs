using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Gui : MonoBehaviour
{
    public static Gui instance;

    public GameObject mainMenu;

    // Set by Game.tapTile when the how-to tile is tapped.
    public bool tapHelp;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The how-to board with a circle on tile "1", then the main menu once that tile is tapped.
    /// </summary>
    public IEnumerator showHowTo()
    {
        Game game = Game.instance;
        tapHelp = false;
        float t = game.helpTile();
        Transform cir = GameObject.Find("helpCir").transform;
        Vector3 pt = game.tile_par.transform.Find("1").position;
        cir.position = new Vector3(pt.x, pt.y, cir.position.z);
        Tool.spriteFade(cir, 0f, 1f, t);
        Tool.textFade(GameObject.Find("helpStr").transform, 1f, t);
        while (!tapHelp)
        {
            yield return null;
        }
        // Lets the tapped run clear before the board goes.
        yield return new WaitForSeconds(2f);
        game.clearScreen();
        InputManager.lockScreen(0f);
        showMainMenu();
    }

    public void showMainMenu()
    {
        Game.state = Game.States.mainMenu;
        mainMenu.SetActive(true);
        mainMenu.transform.Find("bestScore").GetComponent<TextMesh>().text = PlayerPrefs.GetInt("best", 0).ToString();
    }

    public void showEndMenu()
    {
        Game game = Game.instance;
        Transform end = game.endBc.transform;
        end.Find("score").GetComponent<TextMesh>().text = game.passNo.ToString();
        game.textMesh_aph(end.Find("score"), 1f);
        end.Find("best").GetComponent<TextMesh>().text = PlayerPrefs.GetInt("best", 0).ToString();
        end.Find("rate").GetComponent<TextMesh>().text = game.getRate();
        game.showEndItem(true);
        game.newRecord_an();
    }

    /// <summary>
    /// 1 starts a new game, with the continue panel offered again; 2 continues this one.
    /// </summary>
    public void hideEndInfo(int type)
    {
        if (type == 1)
        {
            Game.instance.endBc.transform.Find("passMenu/cont").gameObject.SetActive(true);
        }
        Game.instance.hideEndBc(type);
    }

    /// <summary>
    /// The end menu's score fades out.
    /// </summary>
    public void hideScoreObj(float t, Ease ease)
    {
        Game.instance.endBc.transform.Find("score").GetComponent<Renderer>().material.DOFade(0f, t).SetEase(ease);
    }

    public void movRot(Transform tr, Vector2 pt, float ang, float t, Ease ease, float de)
    {
        tr.DOMove(new Vector3(pt.x, pt.y, tr.position.z), t).SetEase(ease).SetDelay(de);
        tr.DORotate(new Vector3(0f, 0f, ang), t).SetEase(ease).SetDelay(de);
    }

    /// <summary>
    /// The item's name is the number of its theme.
    /// </summary>
    public void setColor(Transform item)
    {
        Game.instance.setTheme_col(int.Parse(item.name));
    }

    public void showTipBc()
    {
        Game.instance.cav.Find("pauseMask").gameObject.SetActive(true);
    }

    /// <summary>
    /// Started by name after a watched video: a quote, then play goes on.
    /// </summary>
    public IEnumerator showTips_an()
    {
        Game game = Game.instance;
        float t = 4f;
        game.showEmoji();
        InputManager.lockScreen(t);
        yield return new WaitForSeconds(t);
        game.showEmoji(false);
        game.cav.Find("pauseMask").gameObject.SetActive(false);
        game.continueGame();
    }
}
