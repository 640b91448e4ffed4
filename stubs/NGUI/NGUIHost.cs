// Stand-in for NGUI: the host's part of UICamera's input, for the start's commands in place of a touch
// screen. Click taps an object as a finger does, in the next frame; Drag drags one object onto another as a finger does,
// running the frames of the move; Type types into an input field and submits it.
using UnityEngine;

public static class NGUIHost
{
    /// <summary>
    /// Taps the object in the next frame (Input.Tap: the pending Starts have run, the button goes down and
    /// up): it gets OnPress(true), OnPress(false) and OnClick, as from finger 0. Returns false, sending
    /// nothing, when the object is missing, inactive or has its collider switched off.
    /// </summary>
    public static bool Click(GameObject go)
    {
        if (!Touchable(go))
            return false;
        Input.Tap(() =>
        {
            Send(go, "OnPress", true);
            Send(go, "OnPress", false);
            Send(go, "OnClick", null);
        });
        return true;
    }

    const int DragFrames = 5;

    /// <summary>
    /// A finger pressed on the first object, moved over a few frames (which run) from its centre on screen to
    /// the second's and lifted there, as UICamera delivers it: OnPress(true); on the first move OnDragStart
    /// and OnDragOver; each frame OnDrag(delta) to the pressed object, the finger being over it until it
    /// reaches the second (OnDragOut, OnDragOver); on the lift OnDragOut, OnDragEnd, OnPress(false) and
    /// OnDrop to the second object. The touch's position (Input.mousePosition, UICamera.lastEventPosition)
    /// follows the finger. Returns false, sending nothing, when the first cannot be touched or the second
    /// is missing or inactive.
    /// </summary>
    public static bool Drag(GameObject from, GameObject to)
    {
        if (!Touchable(from) || to == null || !to.activeInHierarchy)
            return false;
        Vector2 start = UICamera.currentCamera.WorldToScreenPoint(from.transform.position);
        Vector2 end = UICamera.currentCamera.WorldToScreenPoint(to.transform.position);
        Point(start);
        Send(from, "OnPress", true);
        GameObject over = from;
        for (int i = 1; i <= DragFrames; i++)
        {
            Vector2 last = UICamera.lastEventPosition;
            Point(Vector2.Lerp(start, end, (float) i / DragFrames));
            if (i == 1)
            {
                Send(from, "OnDragStart", null);
                Send(from, "OnDragOver", from);
            }
            if (i == DragFrames && over != to)
            {
                Send(over, "OnDragOut", from);
                over = to;
                Send(over, "OnDragOver", from);
            }
            Send(from, "OnDrag", UICamera.lastEventPosition - last);
            PlayerLoop.Tick(1f / 30f);
        }
        Send(over, "OnDragOut", from);
        Send(from, "OnDragEnd", null);
        Send(from, "OnPress", false);
        Send(to, "OnDrop", from);
        return true;
    }

    static void Point(Vector2 pos)
    {
        Input.mousePosition = pos;
        UICamera.lastEventPosition = pos;
    }

    /// <summary>
    /// Sends the message as from finger 0.
    /// </summary>
    static void Send(GameObject go, string funcName, object obj)
    {
        UICamera.currentTouchID = 0;
        try
        {
            UICamera.Notify(go, funcName, obj);
        }
        finally
        {
            UICamera.currentTouchID = -100;
        }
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
