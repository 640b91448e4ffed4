// Stand-in for NGUI: UIGrid, lays its children out in cells (in hierarchy order, from the top left).
// As in NGUI it repositions once when it starts or is enabled again, and then disables itself.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = false;

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void Update()
    {
        Reposition();
        enabled = false;
    }

    /// <summary>
    /// The children that take a cell: all of them, or the active ones when hideInactive is set.
    /// </summary>
    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        Transform t = transform;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf)
                list.Add(child);
        }
        return list;
    }

    /// <summary>
    /// Puts the children in rows (Horizontal) or columns (Vertical) of maxPerLine cells (0: one line).
    /// </summary>
    public virtual void Reposition()
    {
        List<Transform> list = GetChildList();
        int x = 0;
        int y = 0;
        foreach (Transform child in list)
        {
            float depth = child.localPosition.z;
            child.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, cellHeight * -y, depth)
                : new Vector3(cellWidth * y, cellHeight * -x, depth);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}
