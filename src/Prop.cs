using UnityEngine;
using DG.Tweening;

public class Prop : MonoBehaviour
{
    public bool isok;

    // Four dots. prop1 throws them at the tiles it removes.
    public Transform points;

    // A prop fills with single tiles, 0.2 high each, and is ready at the full height of 2.
    private int fill_no;
    private int full_no = 10;
    private float fill_h = 0.2f;

    private Vector3[] point_pts;

    void Awake()
    {
        point_pts = new Vector3[points.childCount];
        for (int i = 0; i < point_pts.Length; i++)
        {
            point_pts[i] = points.GetChild(i).localPosition;
        }
    }

    /// <summary>
    /// Empty and not tappable, with its points hidden and back in place.
    /// </summary>
    public void init()
    {
        isok = false;
        fill_no = 0;
        GetComponent<BoxCollider>().enabled = false;
        transform.Find("bc").DOScaleY(0f, 0.2f);
        for (int i = 0; i < point_pts.Length; i++)
        {
            Transform point = points.GetChild(i);
            point.localPosition = point_pts[i];
            Tool.spriteFade(point, 0f, 0f, 0f);
        }
    }

    public void okAn()
    {
        isok = true;
        fill_no = full_no;
        GetComponent<BoxCollider>().enabled = true;
        transform.Find("bc").DOScaleY(getBc_h(), 0.3f).SetEase(Ease.OutBack);
        Tool.fadeChild(points, 1f, 0.3f, false, Ease.OutSine);
        Tool.pop_an(transform, 0.3f);
    }

    public float getBc_h()
    {
        return fill_no * fill_h;
    }

    /// <summary>
    /// A tile has landed on the prop.
    /// </summary>
    public void upInv()
    {
        if (isok)
        {
            return;
        }
        fill_no++;
        transform.Find("bc").DOScaleY(getBc_h(), 0.2f).SetEase(Ease.OutSine);
        if (fill_no >= full_no)
        {
            okAn();
        }
    }
}
