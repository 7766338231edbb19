using UnityEngine;
using DG.Tweening;

public class Tile : MonoBehaviour
{
    // 0 lies horizontal, 1 stands vertical, -1 is taken out of play.
    public int type;

    public Vector2 ptId;

    public bool move;

    public int down_dis;

    /// <summary>
    /// The cell from localPosition: a tile's centre is column * tile_w + tile_w / 2 across and row *
    /// tile_w + tile_w / 2 up.
    /// </summary>
    public void setPtId()
    {
        float w = Game.tile_w;
        Vector3 pt = transform.localPosition;
        ptId = new Vector2(Mathf.Round((pt.x - w / 2f) / w), Mathf.Round((pt.y - w / 2f) / w));
    }

    public void upLine()
    {
        transform.DOMoveY(Game.tile_w, 0.2f).SetRelative().SetEase(Ease.OutSine);
    }

    /// <summary>
    /// Falls down_dis rows after de_time when it is marked to move. The fall takes 0.15 s, so it is
    /// over before the next flushTable, which prop1 calls 0.2 s after starting the fall.
    /// </summary>
    public void down(float de_time)
    {
        if (move && down_dis > 0)
        {
            transform.DOMoveY(-down_dis * Game.tile_w, 0.15f).SetRelative()
            .SetDelay(de_time).SetEase(Ease.InQuad);
        }
        down_dis = 0;
    }

    public void init_an()
    {
        transform.Find("line").GetComponent<SpriteRenderer>().DOFade(1f, 0.3f)
        .SetEase(Tool.fadeOutEase);
    }

    public void cir0_an(float t)
    {
        Game.instance.cir1024_an0("cir1024_" + type, transform.position, getColor(1f), t);
    }

    public Color getColor(float a)
    {
        return Tool.getColor(transform.Find("line").GetComponent<SpriteRenderer>().color, a);
    }
}
