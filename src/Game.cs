/*
 * Runs a tile puzzle game. Tiles are either horizontal (type 0) or vertical (type 1, turned 90°);
 * they are children of tile_par and are looked up by grid id in tiles_table, which flushTable
 * rebuilds before each lookup. Start applies theme colours, seeds the ranking, sizes the camera
 * and sets up ads, then shows the help or the main menu. A tap goes through tapTile: armed props
 * are checked first, then the straight same-type segment is removed and scored, tilesDown closes
 * the gaps, and nextPopTile clears runs of four or more until none are left, when newLine pushes a
 * fresh row and checks the end line. Steps are chained with delay_do tweens and
 * InputManager.lockScreen, and progress, scores and flags are kept in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using System;
using System.Text;
using admob;
using System.IO;
using UnityEngine.Advertisements;

public class Game : MonoBehaviour
{

    /// <summary>
    /// Backing field for instance. It is assigned only in Start, so Game.instance is null until
    /// this component has started.
    /// </summary>
    private static Game game;
    public static Game instance
    {
        get { return game; }
    }

    /// <summary>
    /// The current state lives in the static field state, so every script sees one shared value.
    /// tapTile ignores taps unless the state is playing or help.
    /// </summary>
    public enum States
    {
        mainMenu,
        playing,
        end,
        reStart,
        pause,
        help,
    };

    public static float button_aph = 0.15f;
    public static float sd_aph = 0.2f;

    /// <summary>
    /// Offset from the tile background's position to its shadow. tileRec adds it on every pass once
    /// the shadow's first glide has finished.
    /// </summary>
    public static Vector3 sd_inv = new Vector3(0, -0.17f, 0.1f);

    public static float buttonText_aph = 0.9f;

    public static float buttonIcon_aph = 0.7f;

    /// <summary>
    /// setTheme_col fills these colour pairs from pixels of the theme texture. recCol[1] is the
    /// tile line colour used by getTile and by most effects.
    /// </summary>
    public static Color[] bgCol = new Color[2];
    public static Color[] buttonCol = new Color[2];

    public static Color[] recCol = new Color[2];

    public static Color[] itemCol = new Color[2];

    public static int ok_type = 0;
    public static char open_type = ' ';
    /// <summary>
    /// Selects the PlayerPrefs keys "levelNo_", "openNo_" plus this value, and the branch taken in
    /// upLevelNo.
    /// </summary>
    public static int gameMode = 0;



    public static States state = States.mainMenu;

    /// <summary>
    /// Grid spacing in world units. A cell's centre is placed at index * tile_w + tile_w / 2, so
    /// tiles sit half a cell inside the grid origin.
    /// </summary>
    public static float tile_w = 1.28f;
    /// <summary>
    /// Thickness of the run lines drawn by initTileAn. Sprite scales in this class are written as
    /// world size times 100.
    /// </summary>
    public static float tile_h = 0.02f;

    private float prop_h = 2f;

    private int soundStart_index = 10;

    private int type_no = 7;

    private int color_len = 30;

    private int totalLevelNo = 10;

    private int leftNo = 5;

    public float gravity;

    public float up_speed;

    /// <summary>
    /// Maps Tile.ptId (a Vector2 grid id) to the tile GameObject. It goes stale after any tile
    /// moves and must be rebuilt with flushTable. Neighbour lookups depend on the Hashtable indexer
    /// returning null for a missing key.
    /// </summary>
    public Hashtable tiles_table = new Hashtable();

    public bool showHelp;

    public bool showTips;

    public int passNo;

    public bool Test;

    private GameObject noBc;
    public GameObject oneNoSign;
    public GameObject bc_up;
    public GameObject time_bar;
    public GameObject endBc;
    public GameObject tile_par;
    public TextMesh passNo_label;

    /// <summary>
    /// Filled by getEndTile with the tiles on the end row (endTileId) and the warning row just
    /// below it. Both lists are emptied once they have been animated.
    /// </summary>
    public ArrayList endTiles = new ArrayList();
    public ArrayList warnTiles = new ArrayList();

    public bool clearRms;

    /// <summary>
    /// Each entry moves by the same amount as passNo in setPassNo.
    /// </summary>
    private int[] prop_score = new int[3];

    /// <summary>
    /// 1-based slot that saveScoreList inserted the last score into, or -1 when the score did not
    /// rank.
    /// </summary>
    public int rankNo = -1;

    public int rank_count = 5;

    /// <summary>
    /// Parallel arrays in descending order. initRankData uses the scores to seed the high-score
    /// list, and getRate uses them as thresholds for the matching label.
    /// </summary>
    private int[] rankScore = { 5000, 3000, 2000, 1000, 500 };
    private string[] rankRate = { "Martian", "genius", "great", "good", "do well" };

    private float prop_dis = 0.8f;

    /// <summary>
    /// Used by getSaidTime_single. Each dialogue line lasts its letter count times
    /// singleLetterTime, plus one fade in and one fade out of dialogShowTime.
    /// </summary>
    private float dialogShowTime = 0.5f;
    private float singleLetterTime = 0.2f;

    public Transform cav;

    public GameObject tapSign;
    public GameObject help_sign;
    public GameObject pix_sign;

    public GameObject flash_obj;

    public GameObject[] selectColor_sign;

    public float noSign_w;

    private float up_inv = 0.1f;

    private int ad_a = 0;

    /// <summary>
    /// Arm flags for props 0 to 2. prop0 and prop2 run only when their flag is set, and clear it so
    /// the effect is used once.
    /// </summary>
    public bool[] tapProp = new bool[3];

    /// <summary>
    /// Alpha of the warning bands. warn_an0 creates them at this value and showWarn fades them back
    /// to it.
    /// </summary>
    private float warn_a = 0.15f;

    public bool bestUp;

    public static SystemLanguage language;

    public static Color starCol;

    public static Color handCol;

    [HideInInspector]
    public Color scoreObjCol;

    [HideInInspector]
    public Color propCol;

    public Transform tilesBc;


    public Transform scoreBar;



    private int aaa;

    /// <summary>
    /// Row index of the end line, set in Start as round(2 * y / tile_w) from the end_line object's
    /// y. For example, y = 3.2 gives round(5.0) = 5. getEndTile compares tile ptId.y with it.
    /// </summary>
    public static float endTileId;
    public static float mid_y;

    /// <summary>
    /// Countdown consumed by timeCount, which lowers it by one per call and scales time_bar from
    /// it.
    /// </summary>
    public float time_a;

    private ArrayList dots_list;
    private ArrayList color_list;
    /// <summary>
    /// dots_table maps a colour to the list of objects painted with it. dots_list keeps each
    /// distinct colour in the order setTex first met it, and selectColor indexes it.
    /// </summary>
    private Hashtable dots_table;

    private float timeBar_disInv;


    private int level_a;

    private GameObject pre_pix;
    public TextMesh leftNo_lab;

    private int tile_top;

    /// <summary>
    /// Moves by every change to passNo, the same as each prop_score entry.
    /// </summary>
    private int addType_score;

    public GameObject[] theme_objs;
    public GameObject[] themeSigns;

    public GameObject tile_sign;

    public GameObject mid_bc;

    public GameObject getScore_lab;

    public GameObject onSign;


    public GameObject[] tiles;



    public GameObject sound_sign;


    [HideInInspector]
    public bool isBuy;

    public bool isShare;

    private TextAsset emoji_asset;
    private string[] emoji;


    public Transform props;

    /// <summary>
    /// initTile_ saves tile_par's position and angle here before laying out the grid, and
    /// endHideTile moves tile_par back to them.
    /// </summary>
    private Vector3 initTile_pt;
    private float initTile_ang;

    /// <summary>
    /// Makes the continue offer appear at most once per game. end_an sets it and initData clears
    /// it.
    /// </summary>
    private bool continueShown;

    /// <summary>
    /// Set to true to stop the running tileRec loop. tileRec clears it when it starts.
    /// </summary>
    public bool stopTileRec;

    /// <summary>
    /// Screen bottom in world units. jumpToProp computes it the first time it is needed, using 0 to
    /// mean not yet computed.
    /// </summary>
    private float bottom_y;

    /// <summary>
    /// Number of cascade steps run since the last tap. tapTile resets it and nextPopTile stops
    /// recursing once it passes 10.
    /// </summary>
    private int nextPopNo = 0;

    /// <summary>
    /// Centre of the last run cleared by bar_an1. nextPopTile shows the type-2 bonus score here.
    /// </summary>
    private Vector3 pop_pt;

    /// <summary>
    /// Target of a colour reward. HandleShowResult and showVideoAd parse its name as an int, so the
    /// name must be numeric.
    /// </summary>
    public Transform color_item;

    public string shot_path;

    void Start()
    {
        // Set first so that calls made during the rest of Start, and by other scripts, can reach
        // Game.instance.
        game = this;
        DOTween.Init(true, null, null);
        Application.targetFrameRate = 50;
        if (clearRms)
        {
            // Runs before any PlayerPrefs read below, so every saved value then falls back to its
            // default.
            PlayerPrefs.DeleteAll();
        }
        language = Application.systemLanguage;
        // -1 loads the saved theme. It must run before bgCol is used on the next line, because it
        // fills bgCol.
        setTheme_col(-1);
        initRankData();
        Camera.main.backgroundColor = bgCol[0];

        setLeftNo(leftNo);

        setUI();
        // Converts the end line's world y into the grid row index that getEndTile compares
        // against; see endTileId.
        endTileId = Mathf.Round(2 * GameObject.Find("end_line").transform.position.y / tile_w);

        InputManager.setLayerMask("playing");

        if (showHelp)
        {

            StartCoroutine(Gui.instance.showHowTo());
        }
        else
        {
            // Test mode unlocks mode 1 and opens every level of it (getModeLevelNo is 44).
            if (Test)
            {
                openMode(1);
                gameMode = 1;
                setOpenNo(getModeLevelNo());
            }
            // The "help" flag makes the how-to play only on the first run; later runs go to the
            // main menu.
            if (PlayerPrefs.GetInt("help", 0) == 0)
            {
                PlayerPrefs.SetInt("help", 1);
                StartCoroutine(Gui.instance.showHowTo());
            }
            else
            {
                Gui.instance.showMainMenu();
            }
        }

        Sound.isSounded = PlayerPrefs.GetInt("sound", 1) == 1;

        shot_path = Application.persistentDataPath + "/screenShot.png";
        autoRunGame(0, 2f);
        initAd();

        delay_do(() =>
        {
        }, 10f);
    }




    /// <summary>
    /// Number of levels per mode. setNext stops raising openNo at this value and sets the mode-1
    /// flag instead.
    /// </summary>
    public static int getModeLevelNo()
    {
        return 44;
    }

    /// <summary>
    /// Level progress is stored per gameMode, so switching modes reads a separate counter.
    /// getLevelNo and getOpenNo default to 1.
    /// </summary>
    public static void setLevelNo(int no)
    {
        PlayerPrefs.SetInt("levelNo_" + gameMode, no);
    }


    public static void addLevelNo(int no=1)
    {
        int levelNo = getLevelNo() + no;
        PlayerPrefs.SetInt("levelNo_" + gameMode, levelNo);
    }

    public static int getLevelNo()
    {
      return   PlayerPrefs.GetInt("levelNo_" + gameMode, 1);
    }

    public static int getOpenNo()
    {
       return   PlayerPrefs.GetInt("openNo_"+gameMode,1);
    }

    public static void setOpenNo(int no)
    {
        PlayerPrefs.SetInt("openNo_" + gameMode, no);
    }

    /// <summary>
    /// Mode unlock flags are stored as "mode" + number = 1. isOpenMode treats a missing key as
    /// locked.
    /// </summary>
    public static void openMode(int no=1)
    {
        PlayerPrefs.SetInt("mode" + no, 1);
    }

    public static bool isOpenMode(int no=1)
    {
        int open = PlayerPrefs.GetInt("mode" + no, 0);
        if (open == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Opens a new level only when the player is on the highest open level. Example: levelNo =
    /// openNo = 5 gives openNo 6. At openNo 44 it sets the mode-1 flag instead. Replaying an older
    /// level changes nothing.
    /// </summary>
    public void setNext()
    {
        int levelNo = getLevelNo();
        int openNo = getOpenNo();
        Debug.Log("levelno=" + levelNo);
        Debug.Log("openlevelno=" + openNo);
        if (levelNo == openNo)
        {
            if (openNo < getModeLevelNo())
            {
                openNo++;
                setOpenNo(openNo);
            }
            else
            {
                //mode1
                openMode(1);
                Debug.Log("open mode1");
            }
        }
    }

    public bool isChina()
    {
        if (language == SystemLanguage.Chinese || language == SystemLanguage.ChineseSimplified || language == SystemLanguage.ChineseTraditional)
        {
            return true;
        }
        return false;
    }

    void setBgColor(Color col)
    {

    }



    /// <summary>
    /// Sets the orthographic half-height so the visible width is always 12.8 world units. Example:
    /// on a 1080x1920 screen, ratio = 1.778 and size = 11.38, which makes the width 2 * 11.38 /
    /// 1.778 = 12.8.
    /// </summary>
    private void setUI()
    {
        float ratio = (float)Screen.height / Screen.width;
        Debug.Log("ratio=" + ratio);
        Camera.main.orthographicSize = 12.8f * ratio / 2f;
    }

    /// <summary>
    /// Fades each tile's "line" child to alpha a over t seconds and locks input for the same time,
    /// so taps can't land during the fade.
    /// </summary>
    public void showTiles(float t, float a = 1)
    {
        Transform par = tile_par.transform;
        int len = par.childCount;
        for (int i = 0; i < len; i++)
        {
            Transform tr = par.GetChild(i);
            tr.Find("line")
                .GetComponent<SpriteRenderer>().DOFade(a, t)
            .SetEase(Tool.fadeOutEase);
        }
        InputManager.lockScreen(t);
    }

    /// <summary>
    /// True once "shared" holds anything other than "0". Update polls it while isShare is set.
    /// </summary>
    public bool isShared()
    {
        if (PlayerPrefs.GetString("shared", "0") == "0")
        {
            return false;
        }
        return true;
    }


    void setLeftNo(int no)
    {

    }

    void addToPassNo(int no)
    {
        setPassNo(passNo + no);
    }

    /// <summary>
    /// dValue spreads the change to the per-prop counters before passNo is overwritten. With am,
    /// the label fades out for 0.15 s, the text changes inside the callback, then it fades back in,
    /// so the new number only shows after the fade-out.
    /// </summary>
    public void setPassNo(int no, bool am = false)
    {
        int dValue = no - passNo;
        for (int i = 0; i < 3; i++)
        {
            prop_score[i] += dValue;
        }
        addType_score += dValue;
        passNo = no;
        if (am)
        {
            passNo_label.GetComponent<Renderer>().material.DOFade(0f, 0.15f).OnComplete(() =>
            {
                passNo_label.text = no.ToString();
                passNo_label.GetComponent<Renderer>().material.DOFade(1f, 0.15f);
            });
        }
        else
        {
            passNo_label.text = no.ToString();
        }
    }

    /// <summary>
    /// Returns the triangular number 1 + 2 + ... + no, times ratio. Example: no = 4 gives 10. no =
    /// 1 gives 1, and 0 or a negative no gives 0.
    /// </summary>
    int getScore(int no, int ratio = 1)
    {
        int score = 0;
        int len = no + 1;
        for (int i = 1; i < len; i++)
        {
            score += i;
        }
        return score * ratio;
    }


    private void initRankData()
    {
        // Seeds the five defaults only when "score1" is missing (read as -1), so saved scores are
        // never overwritten.
        if (PlayerPrefs.GetInt("score1", -1) == -1)
        {
            for (int i = 1; i <= rank_count; i++)
            {
                PlayerPrefs.SetInt("score" + i, rankScore[i - 1]);
            }
        }
    }

    /// <summary>
    /// Inserts s at the first slot it strictly beats. Example: list 5000/3000/2000/1000/500 and s =
    /// 2500. Slot 3 is the first hit, so slots 5 to 3 shift down one (500 goes to score6), 2500
    /// lands in score3 and rankNo = 3. A tie does not insert.
    /// </summary>
    private void saveScoreList(int s)
    {
        rankNo = -1;
        for (int i = 1; i <= rank_count; i++)
        {
            string key = "score" + i;
            int value = PlayerPrefs.GetInt(key, 0);
            if (s > value)
            {
                for (int j = rank_count; j >= i; j--)
                {
                    PlayerPrefs.SetInt("score" + (j + 1), PlayerPrefs.GetInt("score" + j, 0));
                }
                PlayerPrefs.SetInt(key, s);
                rankNo = i;
                Debug.Log("rankNo=" + rankNo);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the first label whose threshold passNo strictly exceeds. Example: 2500 skips 5000
    /// and 3000 and matches 2000, giving "great". A score of exactly 500 or less gets "play up".
    /// </summary>
    public string getRate()
    {
        for (int i = 0; i < rankScore.Length; i++)
        {
            int v = rankScore[i];
            if (passNo > v)
            {
                return rankRate[i];
            }
        }
        return "play up";
    }

    /// <summary>
    /// Resets per-game state before a new game. setPassNo(0) also moves prop_score and
    /// addType_score by -passNo.
    /// </summary>
    private void initData()
    {
        level_a = 0;
        tile_top = 2;

        isShare = false;
        setPassNo(0);

        initProps();
        endTiles.Clear();
        warnTiles.Clear();
        bestUp = false;
        continueShown = false;
    }




    /// <summary>
    /// Returns to play after a continue: tiles fade back in over 0.5 s and the input layer goes
    /// back to "playing".
    /// </summary>
    public void continueGame()
    {
        state = States.playing;
        showTiles(0.5f, 1f);
        for (int i = 0; i < 3; i++)
        {
            showProp(i);
        }
        InputManager.setLayerMask("playing");
    }

    /// <summary>
    /// Shrinks each tile to zero width over t and fades its line. With removed, each fade's
    /// callback destroys its own tile; tr is declared inside the loop, so every closure keeps its
    /// own tile.
    /// </summary>
    public void hideTiles(float t, bool removed = true)
    {
        Transform par = tile_par.transform;
        int len = par.childCount;
        for (int i = 0; i < len; i++)
        {
            Transform tr = par.GetChild(i);
            SpriteRenderer line = tr.Find("line")
                .GetComponent<SpriteRenderer>();
            tr.DOScaleX(0f, t)
            .SetEase(Ease.OutSine);
            if (removed)
            {
                line.DOFade(0f, t)
                .SetEase(Tool.outEase)
                .OnComplete(() =>
                {
                    Destroy(tr.gameObject);
                });
            }
            else
            {
                line.DOFade(0f, t)
                .SetEase(Tool.outEase);
            }

        }
    }

    public void initProps()
    {
        for (int i = 0; i < 3; i++)
        {
            props.GetChild(i).GetComponent<Prop>().init();
        }
    }
    /// <summary>
    /// Resets the props and, with t = 0, hides and destroys the tiles at once.
    /// </summary>
    public void clearScreen()
    {
        initProps();
        hideTiles(0f, true);
    }


    /// <summary>
    /// Instantiates the "tile" prefab with the given type; a vertical tile (type 1) is turned 90°.
    /// The line is tinted recCol[1] at alpha a, and initTile passes 0 so the reveal can fade tiles
    /// in.
    /// </summary>
    GameObject getTile(int type, float a = 1f)
    {
        GameObject tile0
        = Instantiate(Resources.Load("tile")) as GameObject;
        tile0.GetComponent<Tile>().type = type;
        if (type == 1)
        {
            tile0.transform.eulerAngles = new Vector3(0, 0, 90);
        }

        setTileCol(tile0, recCol[1], a);
        return tile0;
    }

    /// <summary>
    /// Walks backwards because DestroyImmediate removes a child at once and shifts the later
    /// indices; going from the end keeps each remaining index valid.
    /// </summary>
    void clearTiles()
    {
        Transform par = tile_par.transform;
        int len = par.childCount;
        len -= 1;
        for (int i = len; i >= 0; i--)
        {
            DestroyImmediate(par.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Adds the score one point per 0.05 s so the label counts up. The best-score bar stretches
    /// only when it is at rest (scale 1), so overlapping calls don't compound. Example: nob = 10
    /// stretches the bar to 1.5 over 0.5 s.
    /// </summary>
    IEnumerator score_an(int nob)
    {
        if (state == States.help)
        {
            yield break;
        }
        float t = 0.05f;
        Transform bc = Gui.instance.mainMenu.transform.Find("bestScore/bc");
        if (bc.localScale.x == 1f)
        {
            bc
                .DOScaleX(1f + nob * 0.05f, nob * t)
                .SetEase(Ease.OutSine).OnComplete(() =>
                {
                    bc.DOScaleX(1f, 0.1f);
                });
        }
        while (nob > 0)
        {
            addToPassNo(1);
            nob--;
            yield return new WaitForSeconds(t);
        }
    }


    IEnumerator initTile_an()
    {
        Vector2 pt = new Vector2(0, 0);
        float dis = 0.92f;
        while (true)
        {
            for (int i = 0; i < 10; i++)
            {
                pt.x += dis;
                pt.y += dis;
            }
        }
    }


    /// <summary>
    /// Keeps the colour's RGB and replaces its alpha with a.
    /// </summary>
    void setTileCol(GameObject obj, Color col, float a)
    {

        obj.transform.Find("line").GetComponent<SpriteRenderer>().color
            = new Color(col.r, col.g, col.b, a);
    }

    /// <summary>
    /// Builds the 4x4 starting grid with tile_par turned back to 0°, so local positions are
    /// axis-aligned, then restores the angle. Tiles are named in row-major order: row i, column j
    /// gives i * 4 + (j - 1), which the reveal order below depends on.
    /// </summary>
    float initTile_()
    {
        Debug.Log("initTile");
        initTile_ang = tile_par.transform.eulerAngles.z;
        initTile_pt = tile_par.transform.position;
        tile_par.transform.eulerAngles = new Vector3(0, 0, 0);

        clearTiles();
        float permin = tile_w / 2f;
        int wholeTid = 0;
        int h = 4;
        float down_dis = 1f;
        float inv = 0f * tile_w;
        int startTid = 1, right = 5;
        for (int i = 0; i < h; i++)
        {
            int[] types = getTileTypes(startTid, right);
            for (int j = startTid; j < right; j++)
            {
                int type = types[j];
                GameObject tile0 = getTile(type);
                tile0.transform.parent = tile_par.transform;
                tile0.name = wholeTid.ToString();
                Vector2 pt0 = new Vector2(j * tile_w + permin, i * tile_w + permin + inv);
                tile0.transform.localPosition = pt0;
                wholeTid++;

            }

        }

        tile_par.transform.eulerAngles = new Vector3(0, 0, initTile_ang);
        Vector2 bound0 = InputManager.getBoundPt(Vector2.zero);
        Debug.Log("endid=" + (endTileId + 1));
        // Places the grid relative to the screen-bound point. Example: with endTileId = 5 the
        // offset is 6 * 0.64 - 2.56 = 1.28 units above bound0.y.
        Vector2 upPt = new Vector2(bound0.x, bound0.y + (endTileId + 1) * tile_w / 2f - 2 * tile_w);
        float t0 = 0f;
        Gui.instance.movRot(tile_par.transform, upPt, 0, down_dis, Ease.OutExpo, 0f);

        delay_do(() =>
        {
            // Each string lists the tile names on one anti-diagonal, starting with 12 (top row,
            // first column), so the tiles reveal in a diagonal sweep. Each group starts 0.2 s
            // after the previous one, beginning 1.6 s after this outer callback.
            string[] idss = { "12", "13,8", "14,9,4", "15,10,5,0", "11,6,1", "7,2", "3" };

            for (int i = 0; i < idss.Length; i++)
            {
                string[] ids = idss[i].Split(',');
                for (int j = 0; j < ids.Length; j++)
                {
                    Transform tr = tile_par.transform.Find(ids[j]);
                    t0 = i * 0.2f;
                    delay_do(() =>
                    {
                        tr.GetComponent<Tile>().init_an();
                    }, 1.5f + t0 + 0.1f);
                }
            }
        }, 1f);

        // Input stays locked for the 1 s drop plus 3 s of reveal, and the end line fades in when
        // the lock ends.
        float t = down_dis + 3f;

        InputManager.lockScreen(t);
        delay_do(() =>
        {
            showEndLine();
        }, t);
        StartCoroutine(tileRec());
        autoRunGame(1, 1f);

        return t0;
    }



    /// <summary>
    /// Moves tile_par back to the pose initTile_ saved and hides the score panel over the same 1 s.
    /// </summary>
    public void endHideTile()
    {
        float down = 1f;
        Gui.instance.hideScoreObj(down, Ease.InExpo);
        Gui.instance.movRot(tile_par.transform, initTile_pt, initTile_ang,
        down, Ease.InSine, 0f);

    }





    /// <summary>
    /// Builds the start grid with invisible tiles: 4 rows, or 3 on iPad, in columns 1 to 4.
    /// tile_par is centred vertically, so 4 rows give y = -2.56. initTileAn then draws run lines
    /// and shows the tiles. Returns a delay slightly shorter than Tool.anLong_t.
    /// </summary>
    public float initTile()
    {
        InputManager.lockScreen(0f);
        clearTiles();
        float permin = tile_w / 2f;
        int wholeTid = 0;
        int h = 4;
        if (InputManager.isIpad)
        {
            h = 3;
        }
        float inv = 0f * tile_w;
        int startTid = 1, right = 5;
        for (int i = 0; i < h; i++)
        {
            int[] types = getTileTypes(startTid, right);
            for (int j = startTid; j < right; j++)
            {
                int type = types[j];
                GameObject tile0 = getTile(type, 0f);
                tile0.transform.parent = tile_par.transform;
                tile0.name = wholeTid.ToString();
                Vector2 pt0 = new Vector2(j * tile_w + permin, i * tile_w + permin + inv);
                tile0.transform.localPosition = pt0;

                wholeTid++;

            }

        }

        float t = Tool.anLong_t - 0.2f;
        tile_par.transform.position = new Vector3(-2.7f, -tile_w * h / 2f, -1f);
        StartCoroutine(tileRec());
        initTileAn();
        autoRunGame(1, 1f);
        return t;
    }

    /// <summary>
    /// Builds the fixed tutorial layout. types1 is indexed [column, row] with columns 1 to 4, so
    /// its first row is never read. Example: column 1 reads {0, 1, 1, 0} for rows 0 to 3. state is
    /// set to help first, so tileRec makes one pass and exits.
    /// </summary>
    public float helpTile()
    {
        state = States.help;
        InputManager.lockScreen(0f);
        InputManager.setLayerMask("playing");
        clearTiles();
        float permin = tile_w / 2f;
        int wholeTid = 0;

        float inv = 0f * tile_w;


        int[,] types1 = {
            { 0, 0, 0,0 },
            { 0, 1, 1,0 },
            { 1, 1, 0,1 },
            { 0, 0, 1,0 },
            { 1, 1, 0,1 }
        };


        for (int i = 0; i < 4; i++)
        {
            for (int j = 1; j < 5; j++)
            {
                GameObject tile0 = getTile(types1[j, i], 0f);
                tile0.transform.parent = tile_par.transform;
                tile0.name = wholeTid.ToString();
                Vector2 pt0 = new Vector2(j * tile_w + permin, i * tile_w + permin + inv);
                tile0.transform.localPosition = pt0;

                wholeTid++;

            }

        }
        float t = 0.5f;
        tile_par.transform.position = new Vector3(-2.7f, -0.8f, -1f);

        showTiles(t, 0.2f);

        // In help state tileRec sizes the background once and then stops, because the help grid
        // does not move.
        StartCoroutine(tileRec());

        InputManager.lockScreen(2.5f);
        autoRunGame(1, 1f);
        return t;
    }





    /// <summary>
    /// An alpha of exactly 1 activates the object and exactly 0 deactivates it. In every case the
    /// material alpha is then set.
    /// </summary>
    public void setAph(GameObject obj, float aph)
    {
        if (aph == 1)
        {
            obj.SetActive(true);
        }
        else if (aph == 0)
        {
            obj.SetActive(false);
        }

        Color col0 = obj.GetComponent<Renderer>().material.color;
        obj.GetComponent<Renderer>().material.color = new Color(col0.r, col0.g, col0.b, aph);
    }

    public Color getColorAph(GameObject obj, float aph)
    {
        Color col0 = obj.GetComponent<Renderer>().material.color;
        return new Color(col0.r, col0.g, col0.b, aph);
    }

    /// <summary>
    /// -1 loads the saved theme; any other value is saved as the new theme. Colours come from fixed
    /// pixels of "themeCol_" + no on row 0: pixels 0 and 1 are the backgrounds, 2 and 3 the tile
    /// rects, 4 the item, 6 and 7 the buttons, 8 the star and 9 the hand.
    /// </summary>
    public void setTheme_col(int no)
    {
        if (no == -1)
        {
            no = PlayerPrefs.GetInt("theme", 0);
        }
        else
        {
            PlayerPrefs.SetInt("theme", no);
        }

        Texture2D tex = Instantiate(Resources.Load("themeCol_" + no)) as Texture2D;
        bgCol[0] = tex.GetPixel(0, 0);
        bgCol[1] = tex.GetPixel(1, 0);

        itemCol[0] = tex.GetPixel(4, 0);
        itemCol[1] = new Color(1, 1, 1, 0.8f);

        buttonCol[0] = tex.GetPixel(6, 0);
        buttonCol[1] = tex.GetPixel(7, 0);

        handCol = tex.GetPixel(9, 0);
        starCol = tex.GetPixel(8, 0);
        recCol[0] = tex.GetPixel(2, 0);
        recCol[1] = tex.GetPixel(3, 0);
        Camera.main.backgroundColor = bgCol[0];

    }

    /// <summary>
    /// Resets the text to transparent white, then fades it to opaque over 1 s.
    /// </summary>
    public void textMesh_aph(Transform text, float a)
    {
        text.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0f);
        text.GetComponent<Renderer>().material.DOFade(1f, 1f);

    }



    private void prop_an(int type, bool show)
    {

    }



    public void showProp(int type)
    {

    }

    /// <summary>
    /// Turns off the collider at once so the prop can't be tapped during the 0.3 s shrink. Props 0
    /// and 2 re-init from each point's fade callback, so init runs once per point. Prop 1 re-inits
    /// after 2 s. Returns the shrink time.
    /// </summary>
    public float hideProp(int type, bool istap = true)
    {



        float t = 0.3f;

        Transform prop = props.GetChild(type);
        Transform points = prop.Find("points");

        prop.Find("bc").DOScaleY(0f, t)
        .SetEase(Ease.InSine).OnComplete(() =>
        {
        });

        prop.GetComponent<BoxCollider>().enabled = false;

        switch (type)
        {
            case 0:
                for (int i = 0; i < points.childCount; i++)
                {
                    points.GetChild(i).GetComponent<SpriteRenderer>().DOFade(0f, 0.2f)
                    .OnComplete(() =>
                    {
                        prop.GetComponent<Prop>().init();
                    });
                }

                break;
            case 2:

                for (int i = 0; i < points.childCount; i++)
                {
                    points.GetChild(i).GetComponent<SpriteRenderer>().DOFade(0f, 0.2f)
                    .OnComplete(() =>
                    {
                        prop.GetComponent<Prop>().init();
                    });
                }

                break;


            case 1:
                delay_do(() =>
                {
                    prop.GetComponent<Prop>().init();
                }, 2f);
                break;
        }




        return t;

    }

    /// <summary>
    /// Replaces the tile background with a "point_sd" copy of the same scale and colour. The copy
    /// fades and shrinks over 0.3 s while hideTiles removes the tiles.
    /// </summary>
    public void hideTilePar()
    {
        Transform shadow = Tool.loadTrans("point_sd");
        float sd_w = tilesBc.localScale.x;
        float sd_h = tilesBc.localScale.y;
        shadow.localScale = tilesBc.localScale;
        shadow.position = new Vector2(tilesBc.position.x + sd_w / 2f, tilesBc.position.y + sd_h / 2f);
        shadow.GetComponent<SpriteRenderer>().color = tilesBc.GetComponent<SpriteRenderer>().color;
        Tool.showShadow(shadow, true, 0.2f);
        tilesBc.gameObject.SetActive(false);
        float t = 0.3f;
        shadow.GetComponent<SpriteRenderer>().DOFade(0f, t).SetEase(Tool.outEase);
        shadow.DOScale(0f, t).SetEase(Tool.outEase);
        hideTiles(t);
    }

    /// <summary>
    /// Adds up the durations of the first len dialogue children; -1 means all children.
    /// </summary>
    public float getSaidTime(Transform said_par, int len = -1)
    {
        float all_said_time = 0f;
        if (len == -1) len = said_par.childCount;
        for (int i = 0; i < len; i++)
        {
            Transform tr = said_par.GetChild(i);
            all_said_time += getSaidTime_single(tr);
        }
        return all_said_time;
    }

    /// <summary>
    /// Example: a 10-letter line lasts 10 * 0.2 + 0.5 * 2 = 3 s. The text is read from the first
    /// child's TextMesh.
    /// </summary>
    float getSaidTime_single(Transform tr)
    {
        int says_len = tr.GetChild(0).GetComponent<TextMesh>().text.Length;
        float say_time0 = says_len * singleLetterTime;
        return say_time0 + dialogShowTime * 2f;
    }

    /// <summary>
    /// The shown-once key is the object's name plus "_". isSaid forces a replay. Input stays locked
    /// for the whole dialogue.
    /// </summary>
    public bool showSaid(Transform obj, bool isSaid = false)
    {
        string key = obj.name + "_";
        if (!isSaid)
        {
            if (PlayerPrefs.GetInt(key, 0) == 1)
            {
                return false;
            }
        }

        PlayerPrefs.SetInt(key, 1);
        StartCoroutine(showSaid_1(obj));
        float say_time0 = getSaidTime(obj, -1);
        InputManager.lockScreen(say_time0);
        return true;
    }

    /// <summary>
    /// Shows each child in turn: it fades in over dialogShowTime, holds for keep_time, then fades
    /// out. The loop waits the full said time before the next line, and the parent is destroyed
    /// after the last one.
    /// </summary>
    IEnumerator showSaid_1(Transform said_par)
    {
        int index = 0;
        int len = said_par.childCount;
        while (index < len)
        {
            Transform tr = said_par.GetChild(index);
            tr.gameObject.SetActive(true);
            float said_time = getSaidTime_single(tr);
            // keep_time is the letter-based part only. Example: said_time 3 s minus two 0.5 s
            // fades leaves 2 s.
            float keep_time = said_time - 2 * dialogShowTime;


            Transform tex_tr = tr.GetChild(0);
            tex_tr.Translate(0f, 0f, -0.4f);
            tex_tr.localScale = new Vector2(0.13f, 0.13f);
            tr.GetChild(1).Translate(0f, 0f, -0.2f);


            foreach (Transform ch in tr)
            {
                ch.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0);
                ch.GetComponent<Renderer>().material.DOFade(1f, dialogShowTime);
                ch.GetComponent<Renderer>().material.DOFade(0f, dialogShowTime).SetDelay(keep_time + dialogShowTime);

            }
            index++;
            yield return new WaitForSeconds(said_time);
        }


        Destroy(said_par.gameObject);
    }

    /// <summary>
    /// Animates every tile in obj's column (same ptId.x). Type 0 blinks the lines with 8 yoyo
    /// loops; type 1 drops each tile one cell and bounces it back, and only the first tile found
    /// shakes the screen. A warning band drops and bounces with them, then hides.
    /// </summary>
    public void flashEndLine(GameObject obj, int type = 0)
    {
        Vector2 id0 = obj.GetComponent<Tile>().ptId;
        IDictionaryEnumerator e = tiles_table.GetEnumerator();
        int i = 0;
        float t0 = 0.2f;
        GameObject point = warn_an0(obj, t0);
        delay_do(() =>
        {
            while (e.MoveNext())
            {
                if (((Vector2)e.Key).x == id0.x)
                {
                    GameObject o = e.Value as GameObject;
                    // n is a per-tile copy of the counter, so the bounce callback sees this tile's
                    // order and not the final count.
                    int n = i++;
                    if (type == 0)
                    {
                        o.transform.Find("line").GetComponent<SpriteRenderer>()
                        .DOFade(0.2f, 0.2f).SetLoops(8, LoopType.Yoyo);
                    }
                    else
                    {
                        Vector2 pt0 = o.transform.position;
                        o.transform.DOMoveY(pt0.y - tile_w, t0).OnComplete(() =>
                          {
                              if (n == 0) Tool.shakeScreen();
                              o.transform.DOMoveY(pt0.y, 0.5f).SetEase(Ease.OutBounce);
                          });

                    }

                }
            }

            Vector2 pt1 = point.transform.position;
            point.transform.DOMoveY(pt1.y - tile_w, t0).OnComplete(() =>
            {
                point.transform.DOMoveY(pt1.y, 0.5f).SetEase(Ease.OutBounce).OnComplete(() =>
                   {
                       delay_do(() =>
                       {
                           hideWarn(0.2f);
                       }, 0.2f);
                   });
            });

        }, t0 + 0.3f);


        // Locks input for 1000 s. The end sequence that follows (showContinue or end) sets its own
        // lock.
        InputManager.lockScreen(1000);
    }

    /// <summary>
    /// Rebuilds the table from tile_par's children. Tiles marked type -1 (removed) are destroyed
    /// and left out. Hashtable.Add throws on a duplicate key, so two live tiles must never share a
    /// ptId.
    /// </summary>
    public void flushTable()
    {
        tiles_table.Clear();
        Transform par = tile_par.transform;
        int len = par.childCount;
        for (int i = 0; i < len; i++)
        {
            Transform tr = par.GetChild(i);
            Tile tile = tr.GetComponent<Tile>();
            if (tile.type != -1)
            {
                tile.setPtId();
                tiles_table.Add(tile.ptId, tr.gameObject);
            }
            else
            {
                Destroy(tr.gameObject);
            }

        }
    }

    int getStartNo()
    {
        return 1;
    }

    /// <summary>
    /// Collects tiles on the end row and on the row just below it. Reaching the end row wins, so
    /// warnings are dropped when any end tile exists.
    /// </summary>
    void getEndTile()
    {
        flushTable();
        float y0 = endTileId - 1;
        IDictionaryEnumerator e = tiles_table.GetEnumerator();

        while (e.MoveNext())
        {
            Vector2 id = (Vector2)e.Key;
            if (id.y == y0)
            {
                warnTiles.Add(e.Value);
            }

            if (id.y == endTileId)
            {
                endTiles.Add(e.Value);
            }
        }

        if (endTiles.Count > 0)
        {
            warnTiles.Clear();
        }

    }


    /// <summary>
    /// Buys the first prop that isn't ready. The cost is 300, 400 or 500 for props 0 to 2. Example:
    /// passNo 350 with prop 1 first unready costs 400, so only the failure sound plays. On success
    /// the cost is subtracted and a number flies to the prop, whose okAn runs on landing.
    /// </summary>
    public void scoreToProp(Transform score)
    {
        score.DOScale(0.02f, 0.1f).SetRelative().OnComplete(() =>
        {
            score.DOScale(-0.02f, 0.5f).SetRelative().SetEase(Ease.OutElastic);
        });

        int type = -1;
        for (int i = 0; i < 3; i++)
        {
            Transform prop = props.GetChild(i);
            if (!prop.GetComponent<Prop>().isok)
            {
                type = i;
                break;
            }
        }

        if (type >= 0)
        {
            int ns = 300 + type * 100;
            if (passNo >= ns)
            {
                float t = 1f;
                addToPassNo(-ns);
                Transform dialog_score0 = Tool.loadTrans("help_str");
                dialog_score0.localScale = new Vector3(0.08f, 0.08f, 0.1f);
                dialog_score0.position = score.position;
                dialog_score0.GetComponent<TextMesh>().text = ns.ToString();
                dialog_score0.GetComponent<TextMesh>().color = score.GetComponent<TextMesh>().color;
                Transform prop = props.GetChild(type);
                dialog_score0.DOJump(prop.position, 5f, 1, t)
                .OnComplete(() =>
                {
                    Destroy(dialog_score0.gameObject);
                    prop.GetComponent<Prop>().okAn();

                });
                Sound.instance.soundAt(31, 0.5f, 1);
                InputManager.lockScreen(t);
                return;
            }
        }
        Sound.instance.soundAt(32, 0.5f, 1);
    }


    /// <summary>
    /// Shows 6 down to 0, one per second, then calls hideContinue(1) as soon as the count drops
    /// below 0. That is seven values over 6 s.
    /// </summary>
    IEnumerator continueCount()
    {
        int continue_time = 6;
        UnityEngine.UI.Text t = cav.Find("videoMask/icon/Text").GetComponent<UnityEngine.UI.Text>();

        while (true)
        {
            t.text = continue_time.ToString();
            continue_time -= 1;
            if (continue_time < 0)
            {
                hideContinue(1);
                yield break;
            }

            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Type 1 slides the offer up and ends the game. Any other type collapses the mask and then
    /// plays the rewarded video as type 1. Both objects are destroyed 0.05 s after the animation.
    /// </summary>
    public void hideContinue(int type)
    {
        // Stopping by name only works because showContinue starts this coroutine by its string
        // name.
        StopCoroutine("continueCount");
        float t = 0.3f;
        GameObject bc = GameObject.Find("noContinus");
        Transform mask = cav.Find("videoMask");
        bc.GetComponent<SpriteRenderer>().DOFade(0f, t);
        if (type == 1)
        {
            mask.DOMoveY(7f, t).OnComplete(() =>
            {
                end();
            });
        }
        else
        {
            Tool.showMaskObj(mask, 0f, t);
            delay_do(() =>
            {
                showVideoAd(1);
            }, t);
        }

        delay_do(() =>
        {
            Destroy(bc);
            Destroy(mask.gameObject);
        }, t + 0.05f);

        InputManager.lockScreen(t);
    }

    /// <summary>
    /// Switches input to the "end" layer and slides the video offer in from below. The countdown
    /// starts only when the slide finishes. It is started by name so that hideContinue can stop it
    /// by name.
    /// </summary>
    void showContinue()
    {
        InputManager.setLayerMask("end");
        float t = 0.4f;
        Transform bc = Tool.loadTrans("noContinus");
        bc.SetParent(cav);
        Tool.addButtonDo(bc);
        bc.GetComponent<UnityEngine.UI.Image>().DOFade(0.5f, t);
        Transform mask = Tool.loadTrans("videoMask");
        Transform icon = mask.Find("icon");
        Transform str = mask.Find("Text");
        mask.SetParent(cav);
        mask.gameObject.SetActive(true);
        mask.position = new Vector3(0f, -6f, -4);
        Transform rec = mask.Find("rec");
        Tool.addButtonDo(rec);
        float w0 = 1.28f;
        mask.GetComponent<RectTransform>().sizeDelta = new Vector2(w0, w0);
        Tool.showMaskObj(mask, 5.12f / w0, t);
        mask.DOMoveY(0f, t).SetEase(Ease.OutSine).OnComplete(() =>
        {
            StartCoroutine("continueCount");
        });

        Ease ease0 = Ease.OutSine;
        rec.GetComponent<UnityEngine.UI.Image>().DOFade(1f, t)
        .SetEase(ease0);
        icon.GetComponent<UnityEngine.UI.Image>().DOFade(1f, t)
         .SetEase(ease0);
        str.GetComponent<UnityEngine.UI.Text>().DOFade(1f, t)
         .SetEase(ease0);

        delay_do(() =>
        {
            Sound.instance.soundAt(30, 0.5f, 1);
        }, 0.1f);

        InputManager.lockScreen(t + 0.1f);
    }

    /// <summary>
    /// Returns true when any tile has reached the end row. Each such column drops and bounces.
    /// After 1.5 s the continue offer appears once per game if a Unity Ads video is ready;
    /// otherwise the game ends.
    /// </summary>
    bool end_an()
    {
        int len = endTiles.Count;
        if (len > 0)
        {
            flushTable();
            for (int i = 0; i < len; i++)
            {
                flashEndLine(endTiles[i] as GameObject, 1);
            }
            endTiles.Clear();
            float t = 1.5f;
            delay_do(() =>
            {
                if (!continueShown && Advertisement.IsReady())
                {
                    continueShown = true;
                    showContinue();
                }
                else
                {
                    end();
                }

            }, t);
            InputManager.lockScreen(t);
            Sound.instance.soundAt(3, 0.5f);
            return true;
        }
        return false;
    }


    /// <summary>
    /// Draws a white band across obj's row that widens to the background's width, then fades out
    /// and is destroyed.
    /// </summary>
    void upLevel_an(GameObject obj)
    {
        GameObject point = Instantiate(Resources.Load("point")) as GameObject;
        point.transform.position = new Vector2(0f, obj.transform.position.y);
        point.transform.localScale = new Vector2(0f, tile_w * 100);
        point.GetComponent<SpriteRenderer>().color = Tool.getColor(Color.white, 0.4f);
        float w1 = tilesBc.localScale.x;

        point.transform.DOScaleX(w1, 0.3f).OnComplete(() =>
        {
            point.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).OnComplete(() =>
            {
                Destroy(point);
            });

        });
    }

    /// <summary>
    /// Draws a vertical dark band at obj's x, tagged "warn" so that hideWarn and showWarn can find
    /// it later. It grows to the background's height over t.
    /// </summary>
    GameObject warn_an0(GameObject obj, float t = 0.3f)
    {
        GameObject point = Instantiate(Resources.Load("point")) as GameObject;
        point.tag = "warn";
        point.transform.position = new Vector2(obj.transform.position.x, 0f);
        point.transform.localScale = new Vector2(tile_w * 100, 0);
        point.GetComponent<SpriteRenderer>().color = Tool.getColor(Color.black, warn_a);
        float h1 = tilesBc.localScale.y;
        Tool.bcFlash(t);
        point.transform.DOScaleY(h1, t).OnComplete(() =>
         {

         });
        return point;
    }

    /// <summary>
    /// Adds one band per warning tile and plays the warning sound once, then clears the list so the
    /// bands are not drawn again.
    /// </summary>
    void warn_an()
    {
        if (warnTiles.Count > 0)
        {
            int len = warnTiles.Count;
            for (int i = 0; i < len; i++)
            {
                warn_an0(warnTiles[i] as GameObject);
            }
            Sound.instance.soundAt(7, 0.5f);
            warnTiles.Clear();
        }
    }




    public void autoRunGame(int type, float de_time)
    {

    }

    /// <summary>
    /// Every 0.02 s, fits the tile background and the tap mask to the tile centres' bounding box,
    /// widened by half a tile on each side; the scale is the size times 100. Example: centres from
    /// x 0.64 to 4.48 give a width of 5.12 and scale.x 512. The shadow glides into place over 0.3
    /// s, then follows the background.
    /// </summary>
    IEnumerator tileRec()
    {
        float de = 0.02f;
        Vector2 ld = new Vector2(100f, 100f), ru = new Vector2(-100f, -100f);
        Transform par_tr = tile_par.transform;
        float inv = tile_w / 2f;

        Transform rec = tilesBc;
        Transform sd = rec.Find("sd");

        sd.GetComponent<SpriteRenderer>().DOFade(sd_aph, 0f);

        sd.localPosition = new Vector3(0, 0, sd.localPosition.z);
        rec.GetComponent<SpriteRenderer>().color = recCol[0];
        Transform maskBc = cav.Find("tapMask/bc");

        bool sd_ok = false;

        bool isStart = true;

        stopTileRec = false;

        while (true)
        {
            if (stopTileRec)
            {
                yield break;
            }
            // The corners reset to opposite extremes each pass, so any real tile position replaces
            // them.
            ld.x = 100f; ld.y = 100f; ru.x = -100f; ru.y = -100f;
            for (int i = 0; i < par_tr.childCount; i++)
            {
                Vector2 pt0 = par_tr.GetChild(i).position;
                if (pt0.x < ld.x)
                {
                    ld.x = pt0.x;
                }
                if (pt0.y < ld.y)
                {
                    ld.y = pt0.y;
                }
                if (pt0.x > ru.x)
                {
                    ru.x = pt0.x;
                }
                if (pt0.y > ru.y)
                {
                    ru.y = pt0.y;
                }

            }
            Vector2 ld1 = new Vector2(ld.x - inv, ld.y - inv);
            Vector2 ru1 = new Vector2(ru.x + inv, ru.y + inv);

            Transform[] recs = { rec, maskBc };
            for (int i = 0; i < recs.Length; i++)
            {
                recs[i].position = ld1;
                recs[i].localScale = (ru1 - ld1) * 100;
            }





            if (!sd_ok)
            {
                if (isStart)
                {
                    isStart = false;
                    sd.DOMove(rec.position + sd_inv, 0.3f).OnComplete(() =>
                      {
                          sd_ok = true;
                      });
                }
            }
            else
            {
                sd.position = rec.position + sd_inv;
            }




            // The help grid doesn't move, so in help state one pass is enough.
            if (state == States.help)
            {
                yield break;
            }
            yield return new WaitForSeconds(de);
        }
    }


    /// <summary>
    /// After de seconds, shifts tile_par relative to itself by minus the background's far corner,
    /// read as scale / 100 back in world units. Input is locked until 0.3 s after the start of the
    /// 0.2 s move.
    /// </summary>
    void tilePar_down(float de)
    {
        delay_do(() =>
        {
            float w0 = tilesBc.localScale.x / 100f;
            float h0 = tilesBc.localScale.y / 100f;
            Vector2 bc_pt0 = tilesBc.position;
            tile_par.transform.DOMove(new Vector2(-(bc_pt0.x + w0 / 2), -(bc_pt0.y + h0 / 2)), 0.2f).SetRelative()
            .SetEase(Ease.InSine);
        }, de);

        InputManager.lockScreen(de + 0.3f);
    }

    /// <summary>
    /// Draws a line along each run of horizontal tiles in a row, and along each run of vertical
    /// tiles in a column. A line starts at the edge of the run's first tile and its length is the
    /// run length in tiles. The lines grow from zero and fade in; after that the tiles are shown
    /// and the temporary parent is destroyed.
    /// </summary>
    void initTileAn()
    {
        flushTable();
        int b = 0;
        GameObject par = new GameObject();
        Transform par_tr = par.transform;

        GameObject line = null;
        for (int r = 0; r < 4; r++)
        {
            b = 0;
            for (int c = 1; c < 5; c++)
            {
                Vector2 id = new Vector2(c, r);
                GameObject tile = tiles_table[id] as GameObject;
                if (tile == null)
                {
                    break;
                }
                if (tile.GetComponent<Tile>().type == 0)
                {
                    // b counts the current run. The first tile of a run creates a new line and
                    // each further tile lengthens it. Example: three horizontal tiles in a row
                    // give one line of scale 3 * 1.28 * 100 = 384.
                    b++;
                    if (b == 1)
                    {
                        line = Instantiate(Resources.Load("lm_point")) as GameObject;
                        line.transform.SetParent(par_tr);
                        line.GetComponent<SpriteRenderer>().color = recCol[1];
                        Vector3 pt0 = tile.transform.position;

                        line.transform.position = new Vector3(pt0.x - tile_w / 2f, pt0.y, -2f);


                    }
                    line.transform.localScale
                    = new Vector3(tile_w * b * 100, tile_h * 100, 1);
                }
                else
                {
                    b = 0;
                }
            }
        }


        for (int c = 1; c < 5; c++)
        {
            b = 0;
            for (int r = 0; r < 4; r++)
            {
                Vector2 id = new Vector2(c, r);
                GameObject tile = tiles_table[id] as GameObject;
                if (tile == null)
                {
                    break;
                }
                if (tile.GetComponent<Tile>().type == 1)
                {
                    b++;
                    if (b == 1)
                    {
                        line = Instantiate(Resources.Load("lm_point")) as GameObject;
                        line.transform.SetParent(par_tr);
                        line.GetComponent<SpriteRenderer>().color = recCol[1];
                        line.transform.eulerAngles = new Vector3(0, 0, 90);
                        Vector3 pt0 = tile.transform.position;
                        line.transform.position = new Vector3(pt0.x, pt0.y - tile_w / 2f, -2f);
                    }
                    line.transform.localScale
                     = new Vector3(tile_w * b * 100, tile_h * 100, 1f);
                }
                else
                {
                    b = 0;
                }
            }
        }


        float t = Tool.anLong_t;
        Tool.fadeChild(par_tr, 1f, t, false, Ease.OutSine);
        for (int i = par_tr.childCount - 1; i >= 0; i--)
        {
            Transform tem = par_tr.GetChild(i);
            float w = tem.localScale.x;
            tem.localScale = new Vector3(0, tile_h*100, 1);
            tem.DOScaleX(w, t).SetEase(Ease.OutSine);
        }
        delay_do(() =>
        {
            showTiles(0f);
            delay_do(() =>
            {
                Destroy(par);
            }, 0.1f);
        }, t);



    }

    /// <summary>
    /// Returns types for indexes start to end-1; lower indexes are left unset. A column whose rows
    /// 0 to 2 are all vertical is forced horizontal. Four horizontals in a row flip the newest
    /// non-forced one of them to vertical. If no vertical is left, one random index becomes
    /// vertical.
    /// </summary>
    int[] getTileTypes(int start, int end)
    {
        bool[] noRands = new bool[end];
        int[] types = new int[end];//0left 1 up
        int up_num = 0;
        int left_num = 0;
        for (int i = start; i < end; i++)
        {
            up_num = 0;

            for (int j = 0; j < 3; j++)
            {
                Vector2 id = new Vector2(i, j);
                GameObject lastTile = tiles_table[id] as GameObject;
                if (lastTile != null && lastTile.GetComponent<Tile>().type == 1)
                {
                    up_num++;
                }
            }
            if (up_num == 3)
            {
                types[i] = 0;
                noRands[i] = true;
            }
            else
            {



                types[i] = UnityEngine.Random.Range(0, 2);

                if (types[i] == 1)
                {
                    up_num++;
                }

                noRands[i] = false;
            }
        }

        for (int i = start; i < end; i++)
        {
            if (types[i] == 0)
            {
                left_num++;
            }
            else
            {
                left_num = 0;
            }
            // Example: 0, 0, 0, 0 with nothing forced reaches left_num 4 at the last index, and
            // that tile becomes vertical.
            if (left_num >= 4)
            {
                for (int j = i; j >= i - (4 - 1); j--)
                {
                    if (!noRands[j])
                    {
                        types[j] = 1;
                        left_num = 0;
                        break;
                    }
                }
            }
        }



        bool isAll = true;
        for (int i = start; i < end; i++)
        {
            if (types[i] == 1)
            {
                isAll = false;
                break;
            }
        }

        if (isAll)
        {
            Debug.Log("fixed all line-------");
            int no = UnityEngine.Random.Range(start, end);
            types[no] = 1;
        }
        return types;
    }

    /// <summary>
    /// Checks the end line before adding anything, so a losing state adds no row. Otherwise a new
    /// row is placed one cell below row 0, each tile's upLine is called, the grid slides after 0.3
    /// s, and the level band and warnings show at 0.55 s.
    /// </summary>
    void newLine()
    {
        getEndTile();
        if (end_an())
        {
            return;
        }

        bool up = upLevelNo();
        float permin = tile_w / 2;

        int startTid = getStartNo();
        int right = startTid + 4;
        int[] types = getTileTypes(startTid, right);
        GameObject first_obj = null;

        for (int i = startTid; i < right; i++)
        {
            int type = types[i];

            GameObject tile0 = getTile(type);

            if (i == startTid)
            {
                first_obj = tile0;
            }
            tile0.tag = "dot";
            tile0.transform.parent = tile_par.transform;
            Vector2 pt0 = new Vector2(i * tile_w + permin, -tile_w + permin);
            tile0.transform.localPosition = pt0;
            Tool.spriteFade(tile0.transform.Find("line"), 0, 1, 0.2f);

        }

        Transform par = tile_par.transform;
        int len = par.childCount;
        for (int i = 0; i < len; i++)
        {
            Tile t0 = par.GetChild(i).GetComponent<Tile>();

            t0.upLine();
        }


        tilePar_down(0.3f);
        Sound.instance.soundAt(14, 0.5f);
        delay_do(() =>
        {
            if (up)
            {
                upLevel_an(first_obj);
            }
            warn_an();
        }, 0.55f);

        autoRunGame(1, 1f);
    }

    /// <summary>
    /// Every removed tile (type -1) adds one to down_dis of each tile stacked directly above it, up
    /// to 14 cells, and stops at the first gap. Example: two removed tiles under a tile give it
    /// down_dis 2. Then every tile's down runs with the delay. The table must be flushed before
    /// tiles are marked -1, or the removed ones would be missing.
    /// </summary>
    void tilesDown(float de_time)
    {
        IDictionaryEnumerator e = tiles_table.GetEnumerator();

        while (e.MoveNext())
        {
            GameObject o = e.Value as GameObject;
            if (o.GetComponent<Tile>().type == -1)
            {
                Vector2 id0 = o.GetComponent<Tile>().ptId;
                for (int i = 1; i < 15; i++)
                {
                    Vector2 id1 = new Vector2(id0.x, id0.y + i);
                    GameObject o1 = tiles_table[id1] as GameObject;
                    if (o1 != null)
                    {
                        o1.GetComponent<Tile>().down_dis++;
                        o1.GetComponent<Tile>().move = true;
                    }
                    else
                    {
                        break;
                    }
                }

            }
        }

        e = tiles_table.GetEnumerator();

        while (e.MoveNext())
        {
            GameObject o = e.Value as GameObject;
            o.GetComponent<Tile>().down(de_time);
        }

    }







    /// <summary>
    /// Shrinks every tile over 1 s and fades its line. The type picks the sign of the z value in
    /// the scale target.
    /// </summary>
    public void end_hide()
    {
        Transform par = tile_par.transform;
        int len = par.childCount;
        float t0 = 1f;
        for (int i = 0; i < len; i++)
        {
            Transform tr = par.GetChild(i);
            int dir = tr.GetComponent<Tile>().type == 0 ? 1 : -1;
            tr.DOScale(new Vector3(0, 0, dir * 360 * 5), 1f).SetEase(Ease.InBack);
            tr.Find("line").GetComponent<SpriteRenderer>()
            .DOFade(0f, t0);
        }
    }

    public void otherTile_an(float de = 0)
    {

    }


    public void setZ(Transform tr, float z)
    {
        tr.position = new Vector3(tr.position.x, tr.position.y, z);
    }

    /// <summary>
    /// Darkens the background colour by 0.12 per channel over 0.5 s and yoyos back once.
    /// </summary>
    public void camFlash()
    {
        Color col = bgCol[0];

        Camera.main.DOColor(
            new Color(col.r - 0.12f, col.g - 0.12f, col.b - 0.12f, 1f)
            , 0.5f).SetLoops(2, LoopType.Yoyo);
    }

    public void camAn(int type, int inv)
    {
        otherTile_an(0);
    }

    public Transform loadObj(string name, Vector2 pt)
    {
        GameObject point = Instantiate(Resources.Load(name)) as GameObject;
        point.transform.position = pt;
        return point.transform;
    }

    /// <summary>
    /// Schedules camAn after 0.25 s and returns 0.25 as the removal time that tapTile waits on.
    /// </summary>
    public float scaSmall_1(GameObject tile, int nob)
    {



        float t = 0.25f;

        delay_do(() =>
        {
            camAn(tile.GetComponent<Tile>().type, nob);
        }, t);

        return t;
    }

    /// <summary>
    /// Each child named "0" to len bounces up and back. The stagger 0.03 * (len - i) starts with
    /// the highest-numbered child. Each child is destroyed after its bounce, and "prop_" + index is
    /// shown after 0.3 s.
    /// </summary>
    void propOk_an(int index)
    {
        Transform props0 = props.Find(index.ToString());

        float t = 0.3f;
        int len = props0.childCount;
        len -= 1;
        for (int i = len; i >= 0; i--)
        {
            Transform tran = props0.Find(i.ToString());
            tran.DOMoveY(1f, t).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutSine).SetDelay(0.03f * (len - i)).OnComplete(() =>
            {
                Destroy(tran.gameObject);
            });
        }

        delay_do(() =>
        {
            props.Find("prop_" + index).gameObject.SetActive(true);
        }, t);
    }

    /// <summary>
    /// Returns the first of the three props that isn't ready, or null when all three are ready.
    /// </summary>
    Transform getProp_notOk()
    {
        for (int i = 0; i < 3; i++)
        {
            Transform tem = props.GetChild(i);
            if (!tem.GetComponent<Prop>().isok)
            {
                return tem;
            }
        }
        return null;
    }

    float jumpTo(Transform bar)
    {
        Transform prop = getProp_notOk();

        return jumpToProp(bar, prop);
    }

    /// <summary>
    /// Marks the tile removed, turns off its collider and detaches it from tile_par after 0.1 s.
    /// The extra spin makes both kinds land flat: 0 + 360 stays horizontal, and 90 + 450 = 540 ends
    /// at 180. With no prop it jumps past the right screen edge and is destroyed.
    /// </summary>
    float jumpToProp(Transform tr, Transform prop)
    {
        float t = 1f;
        tr.GetComponent<Tile>().type = -1;
        delay_do(() =>
                    {
                        tr.SetParent(null);
                    }, 0.1f);
        tr.GetComponent<BoxCollider>().enabled = false;

        float scaz = tr.eulerAngles.z == 0 ? 360 : 450;
        if (prop == null)
        {
            tr.DORotate(
               new Vector3(0f, 0f, scaz), t, RotateMode.LocalAxisAdd
           );

            tr.DOJump(
               InputManager.getBoundPt(new Vector2(1f, 0f)), 3f, 1, t
           ).SetEase(Ease.OutSine);
            tr.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0.5f, t)
            .SetEase(Ease.OutQuad);
            tr.DOScaleX(0.71f, t)
            .SetEase(Ease.OutSine).OnComplete(() =>
            {
                Destroy(tr.gameObject);
            });

            return t;
        }
        Prop prop_info = prop.GetComponent<Prop>();
        if (bottom_y == 0f)
        {
            bottom_y = -InputManager.getBound_h() / 2f;
        }
        // Lands the tile just on top of the prop's background, 0.01 above its height over the
        // screen bottom. upInv runs on arrival.
        float y0 = bottom_y + prop_info.getBc_h() + 0.01f;
        float x1 = prop.position.x;
        tr.DORotate(
             new Vector3(0f, 0f, scaz), t, RotateMode.LocalAxisAdd
         );
        tr.DOJump(
           new Vector2(x1, y0), 3f, 1, t
       ).SetEase(Ease.OutSine);
        tr.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0.5f, t)
        .SetEase(Ease.OutQuad);
        tr.DOScaleX(0.71f, t)
        .SetEase(Ease.OutSine).OnComplete(() =>
        {
            prop_info.upInv();
            Destroy(tr.gameObject);
        });

        return t;
    }


    /// <summary>
    /// an_type 0 marks the tile removed and shrinks it in place over t. Any other value sends it to
    /// the first unready prop and returns 0.25 s while the 1 s jump carries on.
    /// </summary>
    public float scaSmall(GameObject o, int an_type, float t = 0.2f)
    {
        o.GetComponent<BoxCollider>().enabled = false;
        if (an_type == 0)
        {
            o.GetComponent<Tile>().type = -1;
            o.transform.DOScaleX(0f, t).SetEase(Ease.InSine).OnComplete(() =>
              {

              });
            return t;
        }


        jumpTo(o.transform);

        return 0.25f;
    }

    /// <summary>
    /// Marks the tile removed, slides it to pt after de_time and destroys it. Returns the delay
    /// plus the 0.25 s slide.
    /// </summary>
    public float moveTo(GameObject o, Vector3 pt, float de_time)
    {
        o.GetComponent<BoxCollider>().enabled = false;
        o.GetComponent<Tile>().type = -1;
        float t = 0.25f;


        o.transform.DOMove(
           pt, t
       ).SetDelay(de_time).SetEase(Tool.fadeOutEase).OnComplete(() =>
       {
           Destroy(o);
       });
        return t + de_time;
    }

    /// <summary>
    /// str must be non-empty because str[0] is read. Chinese text breaks after each full-width
    /// comma and tracks the longest segment; other languages break when the index is a multiple of
    /// 25. Two newlines follow, then the author is padded to the right. Example: a 60-character
    /// English line gives a 25-character row, so a 10-character author gets 15 spaces.
    /// </summary>
    string lineStr(string str, string author_str)
    {
        int len = str.Length;
        print("line strLen=" + len);
        int max_len = 0;
        int sub_len = 0;
        int resol = 25;
        string str1 = str[0] + "";
        for (int i = 1; i < len; i++)
        {
            str1 += str[i];
            sub_len++;
            if (isChina())
            {
                if (str[i] == '，')
                {
                    if (sub_len > max_len)
                    {
                        max_len = sub_len;
                    }
                    sub_len = 0;
                    str1 += '\n';
                }
            }
            else
            {
                if (i % resol == 0)
                {
                    str1 += '\n';
                }
            }
        }
        str1 += '\n'; str1 += '\n';
        int inv0 = 0;
        if (isChina())
        {
            inv0 = max_len - (author_str.Length - 2);
            for (int i = 0; i < inv0; i++)
            {
                str1 += " ";
            }
        }
        else
        {
            int row_len = Mathf.Min(resol, len);
            inv0 = row_len - author_str.Length;
            for (int i = 0; i < inv0; i++)
            {
                str1 += " ";
            }
        }
        str1 += author_str;
        return str1;


    }

    /// <summary>
    /// Hiding does nothing when the first text is already inactive. Showing reads "emoji_e" once
    /// and treats its lines as pairs: the even line is the text, the odd line the attribution. The
    /// "tea" index moves through the pairs in order; for example 6 lines give 3 pairs, shown 0, 1,
    /// 2 and then 0 again.
    /// </summary>
    public void showEmoji(bool show = true)
    {
        GameObject say0 = cav.Find("pauseMask/Text").gameObject;
        GameObject say1 = cav.Find("pauseMask/Text1").gameObject;
        GameObject[] says = { say0, say1 };

        Ease ease = Ease.InOutSine;
        float time = 0.5f;
        if (!show)
        {
            if (!say0.activeSelf)
            {
                return;
            }
            for (int i = 0; i < 2; i++)
            {
                GameObject tex = says[i];
                tex.GetComponent<UnityEngine.UI.Text>().DOFade(0f, time).SetEase(ease).OnComplete(() =>
                  {
                      tex.SetActive(false);
                  });
            }
            return;
        }

        if (emoji == null)
        {
            emoji_asset = Resources.Load("emoji_e") as TextAsset;
            emoji = emoji_asset.text.Split('\n');
        }

        int no0 = PlayerPrefs.GetInt("tea", 0);

        string say_end_str1 = "--" + emoji[no0 * 2 + 1] + "--";

        string[] say_strs = { emoji[no0 * 2], say_end_str1 };

        for (int i = 0; i < 2; i++)
        {
            says[i].SetActive(true);
            says[i].GetComponent<UnityEngine.UI.Text>().color = Tool.getColor(recCol[1], 0f);
            says[i].GetComponent<UnityEngine.UI.Text>().text = say_strs[i];
            says[i].GetComponent<UnityEngine.UI.Text>().DOFade(1f, time).SetEase(ease);
        }

        no0++;
        if (no0 < emoji.Length / 2)
        {
            PlayerPrefs.SetInt("tea", no0);
        }
        else
        {
            PlayerPrefs.SetInt("tea", 0);
        }
    }

    public void showEndLine()
    {
        GameObject line = GameObject.Find("end_line");
        // Fades the end line to a fixed alpha of 110/255 over 1 s.
        float aph = 110f / 255f;
        line.GetComponent<SpriteRenderer>().DOFade(aph, 1f);
    }

    public void hideEndLine()
    {

    }


    /// <summary>
    /// Clears every run of four or more. Type 1 sends the tiles to props; type 0 and type 2 each
    /// play a bar effect, and type 2 adds a bonus of 20 + (nos - 4) * 10 (30 for five tiles). Each
    /// step scores getScore(nos) and recurses after 1.25 s while runs remain, at most 11 steps.
    /// When none remain it adds a row, or slides the grid when called from a prop.
    /// </summary>
    public void nextPopTile(int type, bool new_line = true)
    {
        flushTable();
        bool noCon = true;
        int nos = 0;
        float up_time = 0f;
        ArrayList conLists = getConnectLists();
        if (conLists != null)
        {
            noCon = false;
            for (int i = 0; i < conLists.Count; i++)
            {
                GameObject[] list = (GameObject[])conLists[i];
                nos += list.Length;
                // nos adds up every run found in this pass. Example: runs of 4 and 5 give nos 9,
                // for a base score of 45.
                up_time = bar_an1(list, type);
            }
        }


        if (!noCon && nextPopNo <= 10)
        {
            nextPopNo++;
            int score = getScore(nos, 1);
            if (type == 2)
            {
                int aScore = 20 + (nos - 4) * 10;
                Tool.showUpScore(aScore, pop_pt);
                score += aScore;
            }
            StartCoroutine(score_an(score));
            delay_do(() =>
            {
                tilesDown(0);
                delay_do(() =>
                {
                    nextPopTile(type, new_line);
                }, 1f);
            }, 0.25f);

        }
        else
        {
            if (nextPopNo > 6)
            {
                PriErr(false, "nextPopNo=" + nextPopNo);
            }
            if (new_line)
            {
                newLine();

            }
            else if (state != States.help)
            {
                tilePar_down(0.3f);
            }
        }
    }


    /// <summary>
    /// Grows a tile's "bc" child to 0.7 scale and fades it to 0.3 alpha of the tile colour.
    /// hideTileBc reverses this.
    /// </summary>
    void showTileBc(Transform tr)
    {
        float t = 0.3f;
        Transform bc = tr.Find("bc");
        bc.DOScale(0.7f, t).SetEase(Ease.OutSine);
        SpriteRenderer sp = bc.GetComponent<SpriteRenderer>();
        sp.color = Tool.getColor(recCol[1], 0f);
        sp.DOFade(0.3f, t).SetEase(Ease.OutSine);
    }

    void hideTileBc(Transform tr)
    {
        float t = 0.3f;
        Transform bc = tr.Find("bc");
        bc.DOScale(0f, t).SetEase(Ease.OutSine);
        bc.GetComponent<SpriteRenderer>().DOFade(0, t).SetEase(Ease.OutSine);
    }

    /// <summary>
    /// Restarts background music when focus returns, but only while "gameMenu" exists and the
    /// "music" pref is on.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            if (GameObject.Find("gameMenu") && PlayerPrefs.GetInt("music", 1) == 1)
            {
                Sound.instance.playSoundBc(true);
            }
        }
    }

    public void prop0Sign(bool show = true)
    {
        Transform par = tile_par.transform;
        int len = par.childCount;

        for (int i = 0; i < len; i++)
        {
            Transform tr = par.GetChild(i);
            if (show)
            {
                showTileBc(tr);
            }
            else
            {
                hideTileBc(tr);
            }
        }
    }

    /// <summary>
    /// Uses prop 0 once when it is armed: the tapped tile turns 90° and its type flips. After the
    /// 0.5 s turn a cascade runs without adding a row. Returns false when the prop isn't armed, so
    /// tapTile goes on normally.
    /// </summary>
    bool prop0(GameObject tap_obj)
    {
        if (tapProp[0])
        {
            tapProp[0] = false;
            float t = 0.5f;
            tap_obj.transform.DORotate(new Vector3(0, 0, 90), t).SetRelative().SetEase(Ease.OutExpo);
            tap_obj.GetComponent<Tile>().cir0_an(t);
            int type = tap_obj.GetComponent<Tile>().type == 0 ? 1 : 0;
            tap_obj.GetComponent<Tile>().type = type;

            Sound.instance.soundAt(10, 0.5f);
            prop0Sign(false);
            delay_do(() =>
            {
                nextPopTile(0, false);
            }, t);
            hideWarn(0.2f);
            Tool.bcFlash(t);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes up to 4 random tiles. The table is flushed first, and the chosen tiles are marked -1
    /// at once, so tilesDown can work out the falls now and apply them after the 1 s jumps plus 0.1
    /// s. ArrayList.Remove compares Vector2 values, so each picked id is removed exactly once. The
    /// cascade runs at 1.3 s.
    /// </summary>
    public void prop1()
    {

        Transform points = props.GetChild(1).GetComponent<Prop>().points;
        ArrayList tileIds = new ArrayList(50);
        flushTable();
        IDictionaryEnumerator e = tiles_table.GetEnumerator();
        while (e.MoveNext())
        {
            tileIds.Add(e.Key);
        }
        float t = 1f;
        int no = Mathf.Min(tileIds.Count, 4);
        Tool.bcFade(0, t);
        for (int i = 0; i < no; i++)
        {
            Vector2 id = (Vector2)tileIds[UnityEngine.Random.Range(0, tileIds.Count)];
            tileIds.Remove(id);
            GameObject obj = tiles_table[id] as GameObject;
            obj.GetComponent<Tile>().type = -1;
            Transform per_tr = points.GetChild(i);
            per_tr.DOJump(obj.transform.position, 3f, 1, t).OnComplete(() =>
            {
                Tool.tapEffect(obj.transform.position, 1, true);
                per_tr.GetComponent<SpriteRenderer>().DOFade(0f, 0.2f);
                obj.transform.DOScaleX(0, 0.2f).OnComplete(() =>
                {
                    Destroy(obj);
                });
                Tool.bcFade(1, 0.3f);
                Tool.shakeScreen();
                Sound.instance.soundAt(18, 0.5f, 1);
            });
        }

        hideProp(1);
        Sound.instance.soundAt(11, 0.5f);
        tilesDown(t + 0.1f);
        delay_do(() =>
        {
            nextPopTile(0, false);
        }, t + 0.3f);

        hideWarn(0.2f);
        InputManager.lockScreen(t);
    }

    /// <summary>
    /// Clears a box 13 columns wide and 3 rows high centred on the tapped tile. Example: tapped
    /// (2,3) covers x from -4 to 8 and y from 2 to 4. The highlight fits the hit tiles' world
    /// bounding box. Removal starts after 0.7 s, the fall 1 s later and the cascade 0.1 s after
    /// that.
    /// </summary>
    public bool prop2(GameObject obj)
    {
        if (tapProp[2])
        {
            tapProp[2] = false;
            Vector2 pt0 = obj.transform.position;
            int half_w = 6;
            int half_h = 1;
            flushTable();

            Vector2 mid_id = obj.GetComponent<Tile>().ptId;

            Vector2 ld_id = new Vector2(mid_id.x - half_w, mid_id.y - half_h);
            Vector2 ru_id = new Vector2(mid_id.x + half_w, mid_id.y + half_h);

            int nos = 0;
            float t = 0.5f;
            ArrayList objs = new ArrayList(25);

            Vector2 ld = new Vector2(100, 100);
            Vector2 ru = new Vector2(-100, -100);
            IDictionaryEnumerator e = tiles_table.GetEnumerator();

            while (e.MoveNext())
            {
                Vector2 id = (Vector2)e.Key;
                if (id.x >= ld_id.x && id.x <= ru_id.x && id.y >= ld_id.y && id.y <= ru_id.y)
                {
                    GameObject o = e.Value as GameObject;
                    Vector2 pt1 = o.transform.position;
                    if (pt1.x < ld.x)
                    {
                        ld.x = pt1.x;
                    }
                    if (pt1.y < ld.y)
                    {
                        ld.y = pt1.y;
                    }
                    if (pt1.y > ru.y)
                    {
                        ru.y = pt1.y;
                    }
                    if (pt1.x > ru.x)
                    {
                        ru.x = pt1.x;
                    }
                    objs.Add(o);
                    nos++;
                }
            }

            Vector2 mid_pt = (ru + ld) / 2f;
            Vector2 bc_sca = new Vector2(ru.x - ld.x + tile_w, ru.y - ld.y + tile_w);


            Transform pointMask = cav.Find("pointMask");
            pointMask.gameObject.SetActive(true);
            pointMask.position = obj.transform.position;
            Transform bc = pointMask.GetChild(0);
            bc.position = mid_pt;

            bc.GetComponent<RectTransform>().sizeDelta = bc_sca;
            bc.GetComponent<UnityEngine.UI.Image>().color = Tool.getColor(recCol[1], 1f);
            bc.GetComponent<UnityEngine.UI.Image>().DOFade(0f, t + 0.2f);
            pointMask.GetComponent<RectTransform>().sizeDelta = new Vector2(512f / 1000f, 512f / 1000f);
            Tool.showMaskObj(pointMask, 20, t);

            Tool.pulse(new Vector3(pt0.x, pt0.y, 0.1f), "point512", Tool.getColor(recCol[1], 0.5f), 0.4f, 2f, t);

            Tool.bcFlash(t);

            prop0Sign(false);
            GameObject dieObjs = new GameObject();
            delay_do(() =>
            {

                for (int i = 0; i < objs.Count; i++)
                {
                    GameObject sp = (GameObject)objs[i];
                    scaSmall(sp, 0, 0.2f);
                    GameObject par = Instantiate(Resources.Load("diePar")) as GameObject;
                    par.transform.SetParent(dieObjs.transform);
                    par.transform.position = sp.transform.position;
                    par.GetComponent<ParticleSystem>().startColor = recCol[1];
                    Sound.instance.soundAt(22, 0.5f, 1);
                }
                Tool.shakeScreen();

                delay_do(() =>
                {
                    tilesDown(0);
                    delay_do(() =>
                    {
                        nextPopTile(0, false);
                    }, 0.1f);
                }, 1f);
                delay_do(() =>
                {

                    // Particle objects share one parent, so a single Destroy after 3 s cleans up
                    // all of them.
                    Destroy(dieObjs);
                }, 3f);

            }, t + 0.2f);
            InputManager.lockScreen(t + 0.5f);
            Sound.instance.soundAt(12, 0.5f);

            hideWarn(0.2f);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 0 hides the first child of every tile and of prop_0; any other value shows them.
    /// </summary>
    public void setMode(int t)
    {
        bool show = t != 0;
        foreach (Transform tr in tile_par.transform)
        {
            tr.GetChild(0).gameObject.SetActive(show);
        }

        GameObject p0 = GameObject.Find("prop_0");
        if (p0 != null)
        {
            p0.transform.GetChild(0).gameObject.SetActive(show);
        }


    }

    public void point256_an(GameObject tile)
    {
        GameObject point = Instantiate(Resources.Load("point256")) as GameObject;
        point.transform.position = tile.transform.position;
        Ease ease = Ease.OutCubic;
        float t = 0.8f;
        point.transform.DOScale(new Vector3(0, 0, 1f), t).SetEase(ease);
        point.GetComponent<SpriteRenderer>().color = tile.GetComponent<Tile>().getColor(0f);
        point.GetComponent<SpriteRenderer>().DOFade(0.3f, t).SetEase(ease)
         .OnComplete(() =>
         {
             Destroy(point);
         });

    }
    /// <summary>
    /// The burst grows with the run length: 0.7 + (nob - 2) * 0.7, so 4 tiles give 2.1. It fades
    /// out over 1 s, starting after de.
    /// </summary>
    public void point256_an1(GameObject tile, int nob, float de = 0f)
    {
        float t = 1f;
        Ease ease = Ease.OutCubic;
        GameObject point = Instantiate(Resources.Load("point256")) as GameObject;
        point.transform.position = tile.transform.position;
        point.transform.localScale = Vector2.zero;
        point.GetComponent<SpriteRenderer>().color = tile.GetComponent<Tile>().getColor(1f);
        delay_do(() =>
                    {
                        float sca = 0.7f + (nob - 2) * 0.7f;
                        point.transform.DOScale(new Vector3(sca, sca, 1f), t).SetEase(ease);
                        point.GetComponent<SpriteRenderer>().DOFade(0f, t).SetEase(ease)
                     .OnComplete(() =>
                     {
                         Destroy(point);
                     });
                    }, de);
    }




    /// <summary>
    /// A ring starts at the prefab's scale and at alpha 0.1, shrinks to zero while fading in, and
    /// is destroyed at the end.
    /// </summary>
    public void cir1024_an0(string name, Vector2 pt, Color col, float t, float de = 0f)
    {
        delay_do(() =>
                  {
                      Ease ease = Ease.Linear;
                      Transform cir = loadObj(name, pt);
                      cir.GetComponent<SpriteRenderer>().color = new Color(col.r, col.g, col.b, 0.1f);
                      cir.GetComponent<SpriteRenderer>().DOFade(1f, t).SetEase(ease).OnComplete(() =>
                        {
                            Destroy(cir.gameObject);
                        });
                      cir.DOScale(Vector3.zero, t).SetEase(ease);
                  }, de);
    }




    /// <summary>
    /// Grows from zero to 0.7 + 0.5 * (len - 4) (1.7 for 6 tiles) while spinning 720 * time
    /// degrees. It then fades out over 10 s and is destroyed.
    /// </summary>
    public void cir1024_an(string name,
    Vector2 pt, Color col, float len, Ease ease,
     float time, float de = 0f)
    {
        delay_do(() =>
                  {
                      Transform point512 = loadObj(name, pt);
                      point512.localScale = Vector2.zero;
                      point512.GetComponent<SpriteRenderer>().DOFade(0.3f, time).SetEase(ease).OnComplete(() =>
                        {
                            point512.GetComponent<SpriteRenderer>().DOFade(0f, 10f).SetEase(ease).OnComplete(() =>
                            {
                                Destroy(point512.gameObject);
                            });
                        });
                      point512.DORotate(new Vector3(0f, 0f, 360 * 2 * time), time, RotateMode.LocalAxisAdd).SetEase(ease);
                      float sca = 0.7f + 0.5f * (len - 4);
                      point512.DOScale(sca, time).SetEase(ease);
                      point512.GetComponent<SpriteRenderer>().color = col;
                  }, de);
    }

    /// <summary>
    /// list[0] sets the bar's angle and colour. Type 1 sends every tile to a prop and returns the
    /// last jump time. Otherwise each tile is marked removed and hidden (the next flushTable
    /// destroys it), the run's centroid is saved in pop_pt, and two bars are drawn there, the first
    /// 80 units shorter.
    /// </summary>
    public float bar_an1(GameObject[] list, int an_type)
    {
        int len0 = list.Length;
        GameObject obj0 = list[0];

        float ang = obj0.transform.eulerAngles.z;
        Color col = obj0.GetComponent<Tile>().getColor(1f);
        Vector3 mid_pt = new Vector3(0f, 0f, 0f);
        float t0 = 0;

        if (an_type == 1)
        {
            for (int i = 0; i < len0; i++)
            {
                GameObject tem_obj = list[i];
                t0 = jumpTo(tem_obj.transform);
            }

            Sound.instance.soundAt(0, 0.5f);
            return t0;
        }


        for (int i = 0; i < len0; i++)
        {
            GameObject tem_obj = list[i];
            tem_obj.GetComponent<Tile>().type = -1;
            tem_obj.SetActive(false);
            mid_pt += tem_obj.transform.position;
        }
        mid_pt /= len0;
        pop_pt = mid_pt;
        GameObject[] bars = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            bars[i] = Instantiate(Resources.Load("point")) as GameObject;
            bars[i].transform.eulerAngles = new Vector3(0, 0, ang);

            bars[i].transform.position = mid_pt;
            if (i == 0)
            {
                bars[i].transform.localScale = new Vector2(len0 * tile_w * 100 - 80, 2);
            }
            else
            {
                bars[i].transform.localScale = new Vector2(len0 * tile_w * 100, 2);
            }

            bars[i].GetComponent<SpriteRenderer>().color = col;
        }
        GameObject bar = bars[0];
        Tool.setZ(bar.transform, 0.1f);
        bar.GetComponent<SpriteRenderer>().color = Tool.getColor(col, 0);
        Tool.shakeScreen();

        if (an_type == 0)
        {
            float len = len0 * tile_w;
            // An angle under 1° means a horizontal run, so the effect is long in x; otherwise it
            // is long in y.
            if (ang < 1f)
            {
                t0 = Tool.barEffect(bars[1].transform.position, len, 0.02f);
            }
            else
            {
                t0 = Tool.barEffect(bars[1].transform.position, 0.02f, len);
            }

            bars[1].GetComponent<SpriteRenderer>().DOFade(0f, 0.25f).OnComplete(() =>
             {
                 Destroy(bars[1]);
             });

            Sound.instance.soundAt(16, 0.5f);

            return t0;
        }
        else
        {
            float ln = 12f;
            Ease ease = Ease.OutSine;
            bar.transform
            .DORotate(new Vector3(0, 0, 45f), 0f).SetRelative();

            bar.GetComponent<SpriteRenderer>().color = Tool.getColor(col, 0.3f);

            bar.transform
             .DOScaleY(100 * 24, 0.4f).SetEase(Ease.OutSine);

            bar.GetComponent<SpriteRenderer>().DOFade(0, 25f)
            .SetEase(Ease.Linear).OnComplete(() =>
             {
                 Destroy(bar);
             });

            t0 = 1.5f;
            // The second bar flies 12 units diagonally upward: right for vertical runs, left for
            // horizontal ones.
            int dir = ang == 90f ? 1 : -1;
            bars[1].transform.DOMove(new Vector3(dir * ln, ln, 0.1f), t0)
            .SetRelative().SetDelay(0.1f).SetEase(ease).OnComplete(() =>
             {
                 Destroy(bars[1]);
             });
            Sound.instance.soundAt(15, 0.5f, 1);
        }
        return t0;
    }


    /// <summary>
    /// Marks the run removed and hides it. It then plays ring effects at the centroid, and after
    /// 1.5 s a 45° sweep bar and camAn. Bar length is len0 * 92 + 8. Returns 1.8 s.
    /// </summary>
    public float bar_an(ArrayList list)
    {



        int len0 = list.Count;
        GameObject obj0 = list[0] as GameObject;

        float ang = obj0.transform.eulerAngles.z;
        Color col = obj0.GetComponent<Tile>().getColor(1f);
        int _type = obj0.GetComponent<Tile>().type;
        Vector3 mid_pt = new Vector3(0f, 0f, 0f);
        for (int i = 0; i < len0; i++)
        {
            GameObject tem_obj = list[i] as GameObject;
            tem_obj.GetComponent<Tile>().type = -1;
            tem_obj.SetActive(false);
            mid_pt += tem_obj.transform.position;
        }
        mid_pt /= len0;

        int type = ang == 90f ? 1 : 0;


        GameObject[] bars = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            bars[i] = Instantiate(Resources.Load("point")) as GameObject;
            bars[i].transform.eulerAngles = new Vector3(0, 0, ang);

            bars[i].transform.position = mid_pt;
            bars[i].transform.localScale = new Vector2(len0 * 92 + 8, 2);


            bars[i].GetComponent<SpriteRenderer>().color = col;
        }
        GameObject bar = bars[0];
        bar.GetComponent<SpriteRenderer>().color = new Color(col.r, col.g, col.b, 0);


        float t2 = 1.5f;
        int dis = 12;
        Ease ease1 = Ease.OutSine;

        delay_do(() =>
        {
            cir1024_an0("cir1024_" + type, mid_pt, col, t2, 0f);
            cir1024_an("cir1024_" + type, mid_pt, col, len0, ease1, t2, t2 / 2f);
            delay_do(() =>
            {
                bar.transform
                .DORotate(new Vector3(0, 0, 45f), 0f).SetRelative();

                bar.GetComponent<SpriteRenderer>().color = new Color(col.r, col.g, col.b, 0.3f);
                bar.transform
                .DOScaleY(100 * 24, 0.5f).SetEase(Ease.InCubic);

                bar.GetComponent<SpriteRenderer>().DOFade(0, 25f)
                .OnComplete(() =>
                {
                    Destroy(bar);
                });

                camAn(_type, len0);
            }, t2);

            bars[1].transform.DORotate(new Vector3(0f, 0f, 3 * 360f), t2 / 2f, RotateMode.LocalAxisAdd)
            .SetEase(ease1).SetLoops(2, LoopType.Yoyo)
            .OnComplete(() =>
            {
                int dir = ang == 90f ? 1 : -1;
                bars[1].transform.DOMove(new Vector3(dir * dis, dis, 0f), 2.5f)
                 .SetRelative().SetEase(ease1).SetDelay(0.3f)
                .OnComplete(() =>
                {
                    Destroy(bars[1]);

                });


            });
        }, 0f);
        return t2 + 0.3f;
    }



    /// <summary>
    /// Flips the tile's type and copies the root sprite from a temporary tile of the new type,
    /// which is destroyed right away.
    /// </summary>
    bool toOtherTile(GameObject tap_obj)
    {
        int nextType = tap_obj.GetComponent<Tile>().type == 0 ? 1 : 0;
        GameObject tempObj = getTile(nextType);
        tap_obj.GetComponent<SpriteRenderer>().sprite = tempObj.GetComponent<SpriteRenderer>().sprite;
        tap_obj.GetComponent<Tile>().type = nextType;

        Destroy(tempObj);
        return true;
    }

    /// <summary>
    /// Works on every object tagged "warn" in the scene. With removed false the bands only fade
    /// out, so showWarn can bring them back.
    /// </summary>
    public void hideWarn(float t = 0.2f, bool removed = true)
    {
        GameObject[] warns = GameObject.FindGameObjectsWithTag("warn");
        if (warns.Length > 0)
        {
            for (int i = 0; i < warns.Length; i++)
            {
                GameObject warn = warns[i];
                warn.GetComponent<SpriteRenderer>().DOFade(0f, t).OnComplete(() =>
                  {
                      if (removed)
                      {
                          Destroy(warn);
                      }
                  });
            }
        }
    }

    public void showWarn(float t = 0.2f)
    {
        GameObject[] warns = GameObject.FindGameObjectsWithTag("warn");
        if (warns.Length > 0)
        {
            for (int i = 0; i < warns.Length; i++)
            {
                GameObject warn = warns[i];
                warn.GetComponent<SpriteRenderer>().DOFade(warn_a, t);
            }
        }
    }
    /// <summary>
    /// Locks input for the whole resolution, and prop 0 or prop 2 can take the tap first.
    /// getConnectTiles returns the tapped tile first. With more than one tile, the others slide
    /// into the tapped one. A lone tile flies to the first unready prop, or shrinks in place when
    /// none is left or in help. The score is getScore(count): 1 for one tile, 6 for three.
    /// </summary>
    public void tapTile(GameObject obj)
    {
        if (state != States.playing && state != States.help)
        {
            return;
        }

        if (state == States.help)
        {
            // Help-mode taps fade out the help circle and text and flag the tap for the tutorial.
            int index = int.Parse(obj.name);
            Tool.spriteFade(GameObject.Find("helpCir").transform, -1, 0f, 0.5f);
            Tool.textFade(GameObject.Find("helpStr").transform, 0f, 0.5f);

            Gui.instance.tapHelp = true;
            InputManager.lockScreen(1000f);
        }


        InputManager.lockScreen(1000f);
        hideWarn(0.2f);


        if (prop0(obj))
        {
            return;
        }

        if (prop2(obj))
        {
            return;
        }

        Tool.tapEffect(obj.transform.position, 0);

        // ptIds must be current before getConnectTiles and tilesDown read the table.
        flushTable();
        Transform par = tile_par.transform;
        int len = par.childCount;
        for (int i = 0; i < len; i++)
        {
            par.GetChild(i).GetComponent<Tile>().move = false;
        }

        Transform prop = getProp_notOk();

        ArrayList tiles = getConnectTiles(obj);


        int nobj = tiles.Count;

        float remove_t = 0f;
        int startTid = 1;
        float dis_t = 0f;
        if (nobj > startTid)
        {
            if (showHelp_2(tiles, 2))
            {
                dis_t = 6f;
            }
            for (int i = startTid; i < tiles.Count; i++)
            {
                GameObject o = tiles[i] as GameObject;
                moveTo(o, obj.transform.position, dis_t);
            }
            remove_t = scaSmall_1(obj, nobj);
        }
        else
        {
            int minScoreNo = 1;
            if (prop == null || state == States.help)
            {
                minScoreNo = 0;
            }
            remove_t = scaSmall(obj, minScoreNo, 0.2f);
        }

        StartCoroutine(score_an(getScore(nobj, 1)));

        tilesDown(remove_t);
        // The cascade check waits for the fall: remove_t is the removal time and the extra 1 s
        // covers the drop.
        delay_do(() =>
        {
            nextPopNo = 0;
            if (state == States.help)
            {

            }
            else if (prop == null)
            {
                nextPopTile(2);
            }
            else
            {
                nextPopTile(1);
            }
        }, 1f + remove_t);
    }

    void nextLevel()
    {
    }

    /// <summary>
    /// As written, only gameMode 4 with passNo of at least 500 returns true. newLine uses the
    /// result to show the level band.
    /// </summary>
    bool upLevelNo()
    {
        int singleNo = 1;
        switch (gameMode)
        {

            case 4:
                if (passNo >= 500 / singleNo)
                {
                    nextLevel();
                    return true;
                }
                else
                {
                    return false;
                }


            case 5:
                if (passNo >= 1000 / singleNo)
                {
                    nextLevel();
                }
                else
                {
                    return false;
                }
                break;

            case 6:
                if (passNo >= 2000 / singleNo)
                {
                    nextLevel();

                }
                else
                {
                    return false;
                }
                break;

            default:
                return false;
        }
        return false;
    }



    bool isThree_con(ArrayList list)
    {
        if (list.Count >= 4)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Scans rows 0 to 14 over columns 0 to 9 for runs of four or more horizontal tiles, then
    /// columns 0 to 7 over rows 0 to 14 for vertical runs. A missing cell ends that row or column
    /// scan. Each run is rebuilt backwards from its last id in pt0. Returns null when no run is
    /// found. No tile can be in both kinds of run, since each scan counts only one type.
    /// </summary>
    ArrayList getConnectLists()
    {
        ArrayList allLs = null;
        int nob = 0;
        Vector2 pt0 = Vector2.zero;
        for (int j = 0; j < 15; j++)
        {
            nob = 0;
            for (int i = 0; i < 10; i++)
            {

                Vector2 id = new Vector2(i, j);
                GameObject o = tiles_table[id] as GameObject;
                if (o == null)
                {
                    // Column 0 is skipped when empty because grids are laid out from column 1.
                    if (i == 0)
                    {
                        continue;
                    }
                    if (nob >= 4)
                    {
                        if (allLs == null)
                        {
                            allLs = new ArrayList();
                        }
                        GameObject[] ls = new GameObject[nob];
                        for (int _n = 0; _n < nob; _n++)
                        {
                            // Example: a run ending at pt0 = (4,2) with nob 4 collects (4,2),
                            // (3,2), (2,2) and (1,2).
                            Vector2 pos0 = new Vector2(pt0.x - _n, pt0.y);
                            GameObject o0 = tiles_table[pos0] as GameObject;
                            ls[_n] = o0;
                        }
                        allLs.Add(ls);
                    }
                    break;
                }
                int type = o.GetComponent<Tile>().type;
                if (type == 0)
                {
                    nob++;
                    pt0 = id;
                }
                else
                {
                    if (nob >= 4)
                    {
                        if (allLs == null)
                        {
                            allLs = new ArrayList();
                        }
                        GameObject[] ls = new GameObject[nob];
                        for (int _n = 0; _n < nob; _n++)
                        {
                            Vector2 pos0 = new Vector2(pt0.x - _n, pt0.y);
                            GameObject o0 = tiles_table[pos0] as GameObject;
                            ls[_n] = o0;
                        }
                        allLs.Add(ls);
                    }
                    nob = 0;
                }
            }
        }

        for (int i = 0; i < 8; i++)
        {
            nob = 0;
            for (int j = 0; j < 15; j++)
            {
                Vector2 id = new Vector2(i, j);
                GameObject o = tiles_table[id] as GameObject;
                if (o == null)
                {
                    if (nob >= 4)
                    {
                        if (allLs == null)
                        {
                            allLs = new ArrayList();
                        }
                        GameObject[] ls = new GameObject[nob];
                        for (int _n = 0; _n < nob; _n++)
                        {
                            Vector2 pos0 = new Vector2(pt0.x, pt0.y - _n);
                            GameObject o0 = tiles_table[pos0] as GameObject;
                            ls[_n] = o0;
                        }
                        allLs.Add(ls);
                    }
                    break;
                }
                int type = o.GetComponent<Tile>().type;
                if (type == 1)
                {
                    nob++;
                    pt0 = id;
                }
                else
                {
                    if (nob >= 4)
                    {
                        if (allLs == null)
                        {
                            allLs = new ArrayList();
                        }
                        GameObject[] ls = new GameObject[nob];
                        for (int _n = 0; _n < nob; _n++)
                        {
                            Vector2 pos0 = new Vector2(pt0.x, pt0.y - _n);
                            GameObject o0 = tiles_table[pos0] as GameObject;
                            ls[_n] = o0;
                        }
                        allLs.Add(ls);
                    }
                    nob = 0;
                }
            }
        }

        return allLs;

    }




    /// <summary>
    /// Grows outward from obj along its own axis only, so the result is the unbroken straight line
    /// of same-type tiles through obj. Example: horizontal tiles at (1,1), (2,1) and (3,1) with a
    /// vertical tile at (4,1) give 3 tiles. Contains stops repeats. More than 12 tiles is logged as
    /// an error.
    /// </summary>
    public ArrayList getConnectTiles(GameObject obj)
    {
        ArrayList ls = new ArrayList();

        ls.Add(obj);

        int type = obj.GetComponent<Tile>().type;

        int nob = 0;
        for (int i = 0; i < ls.Count; i++)
        {
            nob++;
            GameObject o0 = ls[i] as GameObject;

            Vector2 id0 = o0.GetComponent<Tile>().ptId;

            Vector2 up = new Vector2(id0.x, id0.y + 1);
            Vector2 down = new Vector2(id0.x, id0.y - 1);
            Vector2 left = new Vector2(id0.x - 1, id0.y);
            Vector2 right = new Vector2(id0.x + 1, id0.y);

            Vector2[] ps = new Vector2[2];
            if (type == 0)
            {
                ps[0] = left;
                ps[1] = right;
            }
            else
            {
                ps[0] = up;
                ps[1] = down;
            }

            for (int j = 0; j < 2; j++)
            {
                GameObject o = tiles_table[ps[j]] as GameObject;
                if (o != null)
                {
                    Tile t0 = o.GetComponent<Tile>();
                    if (t0.type == type && !ls.Contains(o))
                    {
                        ls.Add(o);
                    }
                }

            }
        }
        if (nob > 12)
        {
            PriErr(false, "getConnectTiles=" + nob);
        }


        return ls;
    }


    void stopTimeCount()
    {
        time_bar.transform.localScale = new Vector3(0, 1, 1);
    }

    /// <summary>
    /// Does nothing unless playing. The bar width is time_a * timeBar_disInv / 320. end is called
    /// once time_a reaches 0, and time_a drops by one on every call.
    /// </summary>
    public void timeCount()
    {
        if (state != States.playing) return;
        float disx = time_a * timeBar_disInv / 320f;
        time_bar.transform.localScale = new Vector3(disx, 1, 1);

        if (time_a <= 0)
        {
            end();
        }
        time_a--;
    }


    bool addToList_noRepeat(ArrayList list, GameObject obj)
    {
        if (!list.Contains(obj))
        {
            list.Add(obj);
            return true;
        }
        return false;
    }


    /// <summary>
    /// state is set to playing before initTile, because tileRec stops after one pass in help state.
    /// </summary>
    public void game_start()
    {
        InputManager.setLayerMask("playing");
        initData();
        state = States.playing;
        initTile();



        print("game start=");
    }

    void circleAn()
    {
        float t0 = 4f;
        float sca = 1.2f;
        GameObject point = GameObject.Find("circle");
        point.transform.DOScale(new Vector3(sca, sca, sca), t0).SetLoops(10000, LoopType.Restart);
        point.GetComponent<SpriteRenderer>().DOFade(0f, t0).SetLoops(10000, LoopType.Restart);

    }

    /// <summary>
    /// Each tile waits 0.02 s per child index, then spins five turns (sign from its type) while
    /// rising 12 units. It is destroyed when the rise ends.
    /// </summary>
    void tiles_end(float t)
    {
        Transform par = tile_par.transform;
        int len = par.childCount;
        Ease ease0 = Ease.InBack;
        for (int i = 0; i < len; i++)
        {
            float de = 0.02f * i;
            Transform tr = par.GetChild(i);
            int dir = tr.GetComponent<Tile>().type == 1 ? 1 : -1;
            tr.DORotate(
                new Vector3(0f, 0f, dir * 1800
                ), t, RotateMode.LocalAxisAdd)
            .SetEase(ease0).SetDelay(de);
            tr.DOMoveY(12f,
            t
            ).SetRelative().SetDelay(de).SetEase(ease0).OnComplete(() =>
            {
                Destroy(tr.gameObject);
            });
            tr.Find("line").GetComponent<SpriteRenderer>().DOFade(0f, t).SetDelay(de).SetEase(ease0);
        }
    }

    /// <summary>
    /// Pulls the end panel away, then type 1 starts a new game and type 2 continues the current
    /// one; any other type only hides the panel.
    /// </summary>
    public void hideEndBc(int type)
    {
        float time = showEndItem(false);
        delay_do(() =>
        {
            endBc.SetActive(false);
            if (type == 1)
            {
                game_start();
            }
            else if (type == 2)
            {
                continueGame();
            }
        }, time);

        Gui.instance.hideScoreObj(time, Ease.InExpo);
    }

    public void bcSca(float sca, float t)
    {
        GameObject.Find("bc").transform.DOScale(new Vector3(sca, sca, 1f), t).SetRelative().SetLoops(2, LoopType.Yoyo);
    }



    void showEndBc()
    {
    }

    /// <summary>
    /// The five items drop 12 units in the order score, best, rate, gc, redo, each 0.1 s after the
    /// previous. Hiding spins them three turns as they rise. Input is locked for the 2 s tween,
    /// which is returned.
    /// </summary>
    public float showEndItem(bool show = true)
    {
        endBc.SetActive(true);
        bcSca(2f, 1.5f);


        float t = 2f;




        Transform score = endBc.transform.Find("score");
        Transform best = endBc.transform.Find("best");
        Transform gc = endBc.transform.Find("gc");
        Transform redo = endBc.transform.Find("redo");
        Transform rate = endBc.transform.Find("rate");
        Transform[] trs = { score,best,rate, gc, redo };

        if (show)
        {
            for (int i = 0; i < trs.Length; i++)
            {
                trs[i].DOMoveY(-12, t).SetRelative().SetEase(Ease.OutBack).SetDelay(i * 0.1f);

            }
        }
        else
        {
            int len0 = trs.Length - 1;
            t = 2f;
            for (int i = len0; i >= 0; i--)
            {
                trs[i].DORotate(new Vector3(0, 0, 1080), t, RotateMode.LocalAxisAdd).SetDelay(i * 0.1f);
                trs[i].DOMoveY(12, t).SetRelative().SetEase(Ease.InBack).SetDelay(i * 0.1f);
            }
        }
        InputManager.lockScreen(t);
        return t;
    }



    void endItem_an(Transform tr, float de)
    {

    }

    /// <summary>
    /// Saves scores before the end menu opens 0.1 s later, so the menu reads the updated best and
    /// rank.
    /// </summary>
    public void end()
    {
        Debug.Log("game end");

        saveBest();

        delay_do(() =>
        {
            Gui.instance.showEndMenu();
        },0.1f);
       

        state = States.end;

        InputManager.setLayerMask("end");
        InputManager.lockScreen(1f);

    }





    /// <summary>
    /// Picks two different props at random by removing the first pick from the candidate list. okAn
    /// runs only on the ones not yet ready.
    /// </summary>
    void setPropOk()
    {
        ArrayList list = new ArrayList(3);
        for (int i = 0; i < 3; i++)
        {
            list.Add(i);

        }
        int ok0_i = UnityEngine.Random.Range(0, 3);
        int ok0_j = (int)list[ok0_i];
        list.RemoveAt(ok0_i);

        int ok1_i = UnityEngine.Random.Range(0, 2);
        int ok1_j = (int)list[ok1_i];
        Prop prop0 = props.GetChild(ok0_j).GetComponent<Prop>();
        Prop prop1 = props.GetChild(ok1_j).GetComponent<Prop>();
        if (!prop0.isok) prop0.okAn();
        if (!prop1.isok) prop1.okAn();
    }



    public void showTipAn()
    {
        Tool.closeAllTile();
        Gui.instance.showTipBc();
        delay_do(() =>
        {
            Gui.instance.StartCoroutine("showTips_an");
        }, 1f);
        InputManager.lockScreen(1f);
    }


    /// <summary>
    /// videoAd_type must be set before the video is shown, because this callback reads it
    /// afterwards. Only a finished video is rewarded: 0 applies color_item's colour and records
    /// it, and 1 shows tips; an unfinished one for type 1 ends the game.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        if (result != ShowResult.Finished)
        {
            if (videoAd_type == 1) end();
            return;
        }
        switch (videoAd_type)
        {
            case 0:
                Gui.instance.setColor(color_item);
                // int.Parse throws on a non-numeric name; see color_item.
                Tool.saveVideoTag(int.Parse(color_item.name));
                break;

            case 1:
                showTipAn();
                break;
        }
    }

    /// <summary>
    /// Written by showVideoAd before any ad plays, and read later in HandleShowResult, including
    /// from the OneWaySDK finish event.
    /// </summary>
    int videoAd_type;

    /// <summary>
    /// Test mode grants the reward at once without an ad. Otherwise a ready Unity Ads video is used
    /// first, then OneWaySDK. If neither is ready nothing happens, so no reward and no result
    /// callback follow.
    /// </summary>
    public void showVideoAd(int type)
    {
        if (Test)
        {
            if (type == 0)
            {
                Gui.instance.setColor(color_item);
                Tool.saveVideoTag(int.Parse(color_item.name));
            }
            else
            {
                showTipAn();
            }
            return;
        }

        videoAd_type = type;
        if (Advertisement.IsReady())
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else if (oneWay_ready)
        {
            OneWaySDK.show();
            oneWay_ready = false;
        }

    }

    /// <summary>
    /// Set by OneWaySDK's ready event and cleared when its ad is shown, so each ready signal allows
    /// one show.
    /// </summary>
    bool oneWay_ready = false;

    /// <summary>
    /// Skipped in the macOS editor. The OneWaySDK finish state "completed" (any case) counts as
    /// Finished and anything else as Skipped, so both ad paths reach HandleShowResult the same way.
    /// </summary>
    private void initAd()
    {
        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            return;
        }
        Admob.Instance().initAdmob(banner_uid, interstitialId);
        requestInterstitialAd();
        OneWaySDK.onOneWaySDKReadyEvent += (string placement) =>
       {
           Debug.Log("OneWaySDK is Ready for placement: " + placement);
           oneWay_ready = true;
       };

        OneWaySDK.onOneWaySDKDidFinishEvent += (string placement, string state) =>
       {
           Debug.Log("OneWaySDK Finished placement " + placement + "finish state is :" + state);
           HandleShowResult(string.Equals(state, "completed", StringComparison.OrdinalIgnoreCase)
               ? ShowResult.Finished : ShowResult.Skipped);
       };

        OneWaySDK.init("YOUR_ONEWAY_PUBLISH_ID", "YOUR_ONEWAY_PUBLISH_ID", false);
    }

    private string banner_uid = "YOUR_ADMOB_BANNER_ID";
    private string interstitialId = "YOUR_ADMOB_INTERSTITIAL_ID";

    /// <summary>
    /// Shows an interstitial on every third level up to 15, and on every even level after that.
    /// Example: 12 and 16 show, 17 doesn't. A new ad is requested 5 s after showing, or at once
    /// when none was ready.
    /// </summary>
    public void showAd()
    {
        if (Application.platform == RuntimePlatform.OSXEditor || Test)
        {
            Debug.Log("call admob ad");
            return;
        }

        int no = getLevelNo();
        bool show = false;
        if (no <= 15)
        {
            if (no % 3 == 0)
            {
                show = true;
            }
        }
        else
        {
            if (no % 2 == 0)
                show = true;
        }
        if (show)
        {
            if (Admob.Instance().isInterstitialReady())
            {
                Admob.Instance().showInterstitial();
                delay_do(() =>
                {
                    requestInterstitialAd();

                }, 5f);
            }
            else
            {
                requestInterstitialAd();
            }
        }

    }

    void requestInterstitialAd()
    {
        Admob.Instance().loadInterstitial();
    }



    /// <summary>
    /// Updates the ranked list first and then the single best score; bestUp tells newRecord_an to
    /// play. On iPhone it reports the level number to Game Center under "snake".
    /// </summary>
    public void saveBest()
    {
        saveScoreList(passNo);
        int best = PlayerPrefs.GetInt("best", 0);
        if (passNo > best)
        {
            bestUp = true;
            PlayerPrefs.SetInt("best", passNo);
            print("new score:" + passNo);
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            GameCenter.instance.ReportScore("snake", getLevelNo());
        }
    }







    /// <summary>
    /// After de, moves a thin line turned 45° from pt0 to pt1 over 0.4 s and destroys it.
    /// </summary>
    void moveLine(Vector3 pt0, Vector3 pt1, float de)
    {
        delay_do(() =>
        {
            float t0 = 0.4f;
            Transform line = Tool.loadTrans("point");
            line.localScale = new Vector3(100, 2, -4);
            line.eulerAngles = new Vector3(0, 0, 45f);
            line.position = pt0;
            line.DOMove(pt1, t0).OnComplete(() =>
            {
                Destroy(line.gameObject);
            });
        }, de);

    }

    /// <summary>
    /// Plays only when this game set a new best that is at least the lowest ranked score (500).
    /// </summary>
    public void newRecord_an()
    {
        if (bestUp && passNo >= rankScore[4])
        {
            Transform bar = GameObject.Find("endInfo").transform.Find("info/bar");
            Transform tr = Tool.loadTrans("newScore");
            Transform bc = tr.Find("bc");
            Transform lines = tr.Find("line");
            lines.position = InputManager.getBoundPt(new Vector2(1.1f, 1.1f));
            Tool.setZ(lines, -4f);
            float t = 0.2f;
            bc.GetComponent<SpriteRenderer>().DOFade(0.5f, t);
            delay_do(() =>
            {
                Vector2 end_pt = InputManager.getBoundPt(new Vector2(-0.5f, -0.5f));
                float mov_t = 0.5f;
                lines.DOMove(new Vector3(end_pt.x, end_pt.y, -4f), mov_t);
                Tool.pop_an(bar, 0.4f);
                Sound.instance.soundAt(24, 0.5f, 1);
                delay_do(() =>
                {
                    bc.GetComponent<SpriteRenderer>().DOFade(0f, t).OnComplete(() =>
                    {
                        Destroy(tr.gameObject);
                    });
                }, mov_t);
            }, t);
            InputManager.lockScreen(1f);
        }
    }

    /// <summary>
    /// Dims the screen to half alpha, then sends three 45° lines from around the top-right corner,
    /// 0.3 s apart. The dim clears 0.6 s after the lines start, and input stays locked for 2 s.
    /// </summary>
    public void upLevel_an()
    {
        float t0 = 0.2f;
        Transform bc = Tool.loadTrans("point");
        Tool.fillScreen(bc, 100f);
        bc.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
        bc.position = new Vector3(0, 0, -3.5f);

        bc.GetComponent<SpriteRenderer>().DOFade(0.5f, t0);

        delay_do(() =>
                {
                    Vector2 ru0 = InputManager.getBoundPt(new Vector2(1f, 1f));
                    float dis = 2f;
                    float z0 = -4;
                    float line_de = 0.3f;
                    Vector3[] pts0 = {
                   new Vector3 (ru0.x - dis,ru0.y,z0),new Vector3(ru0.x,ru0.y,z0),
                   new Vector3(ru0.x, ru0.y- dis, z0)
                };
                    for (int i = 0; i < 3; i++)
                    {
                        Vector3 pt0 = pts0[i];
                        Vector3 pt1 = Tool.getPoint(20f, 225f, z0);
                        moveLine(pt0, pt1, i * line_de);
                    }
                    delay_do(() =>
                    {
                        bc.GetComponent<SpriteRenderer>().DOFade(0f, t0)
                        .OnComplete(() =>
                        {
                            Destroy(bc.gameObject);
                        });
                    }, line_de * 2);
                    Sound.instance.soundAt(29, 0.5f, 1);
                }, t0);

        InputManager.lockScreen(2f);
    }



    /// <summary>
    /// First turns off the colliders of the three previously chosen colours. It then picks one
    /// colour from each third of dots_list and turns on only their objects. Example: 9 colours are
    /// picked from indexes 0 to 2, 3 to 5 and 6 to 8.
    /// </summary>
    void selectColor()
    {
        for (int i = 0; i < 3; i++)
        {
            Color col = selectColor_sign[i].GetComponent<Renderer>().material.color;
            setSameColorObjEnable(col, false);
        }

        int perNo = dots_list.Count / 3;
        int[] select_dots_nos = { UnityEngine.Random.Range(0, perNo),
         UnityEngine.Random.Range(perNo, perNo + perNo), UnityEngine.Random.Range(perNo + perNo, dots_list.Count) };

        PriErr(dots_list.Count <= color_len);
        for (int i = 0; i < 3; i++)
        {
            Color col = (Color)dots_list[select_dots_nos[i]];
            selectColor_sign[i].GetComponent<Renderer>().material.color = col;
            setSameColorObjEnable(col, true);
        }

    }

    /// <summary>
    /// PriErr logs an error when the colour has no group, or when enabling an empty group.
    /// </summary>
    void setSameColorObjEnable(Color color, bool b)
    {
        ArrayList sameColorLs = dots_table[color] as ArrayList;
        PriErr(sameColorLs != null);
        if (b)
        {
            PriErr(sameColorLs.Count > 0);
        }

        foreach (GameObject o in sameColorLs)
        {
            o.GetComponent<SphereCollider>().enabled = b;
        }
    }

    /// <summary>
    /// Picks a random colour from color_list, adds obj to that colour's group (making the group on
    /// first use), tints it and gives it a sprite built from "dot_" + r_len.
    /// </summary>
    void setTex(GameObject obj, int r_len)
    {
        Color col = (Color)color_list[UnityEngine.Random.Range(0, color_list.Count)];
        if (!dots_table.ContainsKey(col))
        {
            ArrayList ls = new ArrayList();
            ls.Add(obj);
            dots_table.Add(col, ls);
            dots_list.Add(col);
        }
        else
        {
            ArrayList ls = dots_table[col] as ArrayList;
            ls.Add(obj);
        }

        obj.transform.GetComponent<Renderer>().material.color = col;
        Texture2D tex = Resources.Load("dot_" + r_len) as Texture2D;

        Sprite texSp = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));

        obj.GetComponent<SpriteRenderer>().sprite = texSp;
    }

    /// <summary>
    /// Clears every saved value but sets the help flag again, so the first-run how-to doesn't
    /// replay.
    /// </summary>
    public void reset()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("help", 1);
    }


    /// <summary>
    /// true dims each child of bc_up's children to half alpha; false makes them fully opaque.
    /// </summary>
    public void setNoSignFalse(bool b)
    {
        foreach (Transform tr in bc_up.transform)
        {
            for (int i = 0; i < tr.childCount; i++)
            {
                if (!b)
                {
                    tr.GetChild(i).GetComponent<Renderer>().material.color =
                    new Color(1, 1, 1, 1f);
                }
                else
                {
                    tr.GetChild(i).GetComponent<Renderer>().material.color =
                     new Color(1, 1, 1, 0.5f);
                }
            }
        }
    }

    /// <summary>
    /// Reads the number from the first child's TextMesh. int.Parse throws if the text is not an
    /// integer.
    /// </summary>
    public int getTextNo(GameObject noSign)
    {
        TextMesh tex = noSign.transform.GetChild(0).GetComponent<TextMesh>();

        return int.Parse(tex.text);
    }

    public void setTextNo(GameObject noSign, int no)
    {
        TextMesh tex = noSign.transform.GetChild(0).GetComponent<TextMesh>();
        tex.text = no + "";
    }

    /// <summary>
    /// Timer used across this class: a relative X move of 0 leaves the transform in place, and its
    /// OnComplete fires func after de_time. Each callback is a tween on this transform, so killing
    /// that transform's tweens would drop the pending callbacks.
    /// </summary>
    public void delay_do(TweenCallback func, float de_time)
    {
        transform
                .DOMoveX(0, de_time)
                .SetRelative().OnComplete(func);
    }

    void showHelp0_info(Transform tr)
    {
        tr.gameObject.SetActive(true);
        tr.GetComponent<Renderer>().material.DOFade(0f, 0f);
        tr.GetComponent<Renderer>().material.DOFade(1f, 0.5f).OnComplete(() =>
        {
            tr.GetComponent<Renderer>().material.DOFade(0f, 0.5f).SetDelay(2f);
        });
    }


    /// <summary>
    /// English selects the "_e" prefab; any other language selects "_c".
    /// </summary>
    string getHelpName(int index)
    {
        if (language == SystemLanguage.English)
        {
            return "lau" + index + "_e";
        }
        return "lau" + index + "_c";
    }

    /// <summary>
    /// Shows the opening dialogue once, using the "showHelp" pref, and builds the tiles after its
    /// total duration. When it has been seen, it switches straight to playing.
    /// </summary>
    bool showStartHelp()
    {


        bool show = PlayerPrefs.GetInt("showHelp", 0) == 0;
        if (show)
        {
            PlayerPrefs.SetInt("showHelp", 1);
            GameObject l0 = Instantiate(Resources.Load("help/" + getHelpName(0))) as GameObject;
            showSaid(l0.transform);
            delay_do(() =>
            {
                initTile();

            }, getSaidTime(l0.transform));
            return true;
        }
        else
        {
            state = States.playing;
            return false;
        }
    }

    void showPropHelp(int type)
    {
        string key = "propHelp" + type;
        if (PlayerPrefs.GetInt(key, 0) == 0)
        {
            PlayerPrefs.SetInt(key, 1);
            GameObject l0 = Instantiate(Resources.Load("help/" + getHelpName(type))) as GameObject;

            // Slows the letter timing to 0.5 s, and the field keeps that value for every later
            // dialogue.
            singleLetterTime = 0.5f;
            showSaid(l0.transform);
        }
    }
    public void lightTile(GameObject tile)
    {
        tile.transform.Find("0").gameObject.SetActive(true);
    }

    /// <summary>
    /// Unfolds the help prefab near the top over 2 s, folds it away after 7 s, and locks input for
    /// those 7 s.
    /// </summary>
    void showHelpInfo(int type)
    {
        GameObject help_obj = Instantiate(Resources.Load("help/" + getHelpName(type))) as GameObject;
        help_obj.transform.localScale = new Vector3(1, 0, 1);
        help_obj.transform.position = new Vector2(0, 2f);
        help_obj.transform.DOScaleY(1, 2f);
        delay_do(() =>
        {
            help_obj.transform.DOScaleY(0, 0.5f).OnComplete(() =>
            {
                Destroy(help_obj);
            });
        }, 7f);
        InputManager.lockScreen(7f);
    }
    bool showHelp_1(GameObject tile)
    {
        return false;
    }

    bool showHelp_2(ArrayList objs, int info_type)
    {
        return false;
    }



    /// <summary>
    /// Logs an error, without throwing, when the condition is false; execution continues after it.
    /// </summary>
    public static void PriErr(bool b)
    {
        if (!b)
        {
            Debug.LogError("err");
        }
    }

    public static void PriErr(bool b, string str)
    {
        if (!b)
        {
            Debug.LogError(str);
        }
    }




    /// <summary>
    /// Hides the ad marked "cont" and, after 1.5 s, hides the end info with type 2 to resume play.
    /// </summary>
    void conPlay()
    {
        InputManager.instance.hideMyAd("cont");
        delay_do(() =>
         {
             Gui.instance.hideEndInfo(2);
         }, 1.5f);
    }



    public void ScreenShot()
    {
        StartCoroutine(GetCapture());
    }

    /// <summary>
    /// Hides the pass menu and halves the game menu, then waits for the end of the frame so
    /// ReadPixels sees the finished frame. It saves the centre quarter of the screen as PNG to
    /// shot_path. Example: 1080x1920 reads 540x960 from (270, 480). The PNG is encoded before
    /// Compress.
    /// </summary>
    IEnumerator GetCapture()
    {
        GameObject pass = GameObject.Find("passMenu");
        pass.SetActive(false);
        InputManager.lockScreen(1000f);
        GameObject.Find("gameMenu").transform.DOScale(0.5f, 0.2f);
        yield return new WaitForSeconds(0.2f);
        yield return new WaitForEndOfFrame();
        int width = Screen.width / 2;
        int height = Screen.height / 2;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(width / 2, height / 2, width, height), 0, 0, true);
        byte[] imagebytes = tex.EncodeToPNG();
        tex.Compress(false);

        File.WriteAllBytes(shot_path, imagebytes);
        Destroy(tex);
        Debug.Log("shot_path=" + shot_path);


        delay_do(() =>
        {
            pass.SetActive(true);
            GameObject.Find("gameMenu").transform.DOScale(1f, 0.2f).OnComplete(() =>
           {
               pass.SetActive(true);
               InputManager.lockScreen(0f);
           });
        }, 1f);

    }


    /// <summary>
    /// T saves a screenshot (double scale on iPad). A purchase result arrives in the "buy" pref,
    /// with "-1" meaning none yet. Any result unlocks input, "1" also continues play, and the pref
    /// is reset. A share result is polled the same way through isShared.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            int scale = InputManager.isIpad ? 2 : 1;
            ScreenCapture.CaptureScreenshot("shot.png", scale);
            Debug.Log("shot");
            Sound.instance.soundAt(4, 0.5f);
        }
        if (isBuy)
        {
            string backMsg = PlayerPrefs.GetString("buy", "-1");
            if (backMsg != "-1")
            {
                print("buy result:" + backMsg);
                isBuy = false;

                InputManager.lockScreen(0f);

                if (backMsg == "1")
                {
                    conPlay();
                }
                PlayerPrefs.SetString("buy", "-1");
            }
        }
        if (isShare && isShared())
        {
            isShare = false;
            conPlay();
        }
    }
}
