// Stand-in for NGUI: the host's part of UICamera's input, for the start's commands in place of a touch
// screen. Click taps an object as a finger does; Type types into an input field and submits it.
using UnityEngine;

public static class NGUIHost
{
    /// <summary>
    /// Taps the object: it gets OnPress(true), OnPress(false) and OnClick, as from finger 0. Returns
    /// false, sending nothing, when the object is missing, inactive or has its collider switched off.
    /// </summary>
    public static bool Click(GameObject go)
    {
        if (!Touchable(go))
            return false;
        UICamera.currentTouchID = 0;
        try
        {
            UICamera.Notify(go, "OnPress", true);
            UICamera.Notify(go, "OnPress", false);
            UICamera.Notify(go, "OnClick", null);
        }
        finally
        {
            UICamera.currentTouchID = -100;
        }
        return true;
    }

    /// <summary>
    /// Focuses the object's UIInput, sets its value to the text (running onChange) and submits it once
    /// (running onSubmit), then takes the focus away. Returns false when the object has no input or
    /// cannot be touched.
    /// </summary>
    public static bool Type(GameObject go, string text)
    {
        if (!Touchable(go))
            return false;
        UIInput input = go.GetComponent<UIInput>();
        if (input == null)
            return false;
        input.isSelected = true;
        input.value = text;
        if (!input.submitOnUnselect)
            input.Submit();
        input.isSelected = false;
        return true;
    }

    static bool Touchable(GameObject go)
    {
        if (go == null || !go.activeInHierarchy)
            return false;
        Collider col = NGUITools.Existing<Collider>(go);
        return col == null || col.enabled;
    }
}
