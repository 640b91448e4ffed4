// Stand-in for NGUI: UIRoot, the root of a UI hierarchy; the enabled roots are listed in UIRoot.list.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public static List<UIRoot> list = new List<UIRoot>();

    public int manualHeight = 720;

    /// <summary>
    /// The virtual screen height the UI is laid out for.
    /// </summary>
    public int activeHeight
    {
        get { return manualHeight; }
    }

    protected virtual void OnEnable()
    {
        list.Add(this);
    }

    protected virtual void OnDisable()
    {
        list.Remove(this);
    }
}
