using UnityEngine;

// Stand-in for the ZergRush reactive library's UI helpers (not available). SetActiveSafe does nothing for a
// missing (or destroyed) object and sets the active state only when it differs; callers use it both as
// ReactiveUI.SetActiveSafe(x, on) and as x.SetActiveSafe(on). SetActiveFast, which some screens call on a
// GameObject, does the same here.
public static class ReactiveUI
{
    public static void SetActiveSafe(this GameObject gameObject, bool active)
    {
        if (gameObject == null || gameObject.activeSelf == active) return;
        gameObject.SetActive(active);
    }

    public static void SetActiveFast(this GameObject gameObject, bool active)
    {
        gameObject.SetActiveSafe(active);
    }

    public static void SetActiveSafe(this Component component, bool active)
    {
        if (component == null) return;
        component.gameObject.SetActiveSafe(active);
    }
}
