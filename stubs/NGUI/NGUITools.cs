// Stand-in for NGUI: NGUITools, the helpers the screens call (children from prefabs, components,
// activation, random numbers, the camera that draws a layer).
using UnityEngine;

public static class NGUITools
{
    /// <summary>
    /// A random whole number from min to max, both included.
    /// </summary>
    public static int RandomRange(int min, int max)
    {
        if (min == max)
            return min;
        return Random.Range(min, max + 1);
    }

    /// <summary>
    /// A new empty child of the parent, on the parent's layer, at its origin.
    /// </summary>
    public static GameObject AddChild(this GameObject parent)
    {
        GameObject go = new GameObject();
        Attach(parent, go);
        return go;
    }

    /// <summary>
    /// A copy of the prefab made a child of the parent, at its origin with unit scale and on its layer.
    /// A missing prefab gives an empty child.
    /// </summary>
    public static GameObject AddChild(this GameObject parent, GameObject prefab)
    {
        if (prefab == null)
            return AddChild(parent);
        GameObject go = Object.Instantiate(prefab);
        Attach(parent, go);
        return go;
    }

    static void Attach(GameObject parent, GameObject go)
    {
        if (parent == null)
            return;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    /// <summary>
    /// The component of that type the object already has, or null: unlike GetComponent on a placeholder
    /// object, it never adds one.
    /// </summary>
    internal static T Existing<T>(GameObject go) where T : Component
    {
        T[] found = go.GetComponents<T>();
        return found.Length > 0 ? found[0] : null;
    }

    public static T AddMissingComponent<T>(this GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
            comp = go.AddComponent<T>();
        return comp;
    }

    /// <summary>
    /// Activates or deactivates the object. Activating an object none of whose children is active
    /// activates its children too, down the hierarchy, as NGUI does for old prefabs.
    /// </summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null)
            return;
        if (state)
            Activate(go.transform);
        else
            go.SetActive(false);
    }

    static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        for (int i = 0; i < t.childCount; i++)
        {
            if (t.GetChild(i).gameObject.activeSelf)
                return;
        }
        for (int i = 0; i < t.childCount; i++)
            Activate(t.GetChild(i));
    }

    /// <summary>
    /// Destroys every child of the transform, taking it out of the hierarchy at once.
    /// </summary>
    public static void DestroyChildren(this Transform t)
    {
        while (t.childCount != 0)
        {
            Transform child = t.GetChild(0);
            child.parent = null;
            Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// The camera that draws the layer: the main camera if it does, else the first that does.
    /// </summary>
    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        Camera main = Camera.main;
        if (main != null && (main.cullingMask & mask) != 0)
            return main;
        foreach (Camera cam in Camera.allCameras)
        {
            if (cam != null && (cam.cullingMask & mask) != 0)
                return cam;
        }
        return null;
    }
}
