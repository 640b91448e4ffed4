// Stand-in for NGUI: UICamera, the UI's event camera. No screen touch reaches it (Raycast hits nothing);
// the start's taps and drags come through NGUIHost, which sends NGUI's messages with Notify and sets
// the position of the touch.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>
    /// The touch of the event being sent: -1 the left mouse button, -2 right, -3 middle, 0 and up
    /// fingers, -100 when no event is being sent.
    /// </summary>
    public static int currentTouchID = -100;

    public static Camera currentCamera;

    /// <summary>
    /// The screen position of the last touch event (the finger of a drag follows it).
    /// </summary>
    public static Vector2 lastEventPosition;

    void Awake()
    {
        if (currentCamera == null)
            currentCamera = NGUITools.Existing<Camera>(gameObject);
    }

    /// <summary>
    /// Whether a widget lies under the screen point: nothing is drawn, so none does.
    /// </summary>
    public static bool Raycast(Vector3 inPos)
    {
        return false;
    }

    /// <summary>
    /// Sends the message to the scripts of an active object, which need not have a receiver.
    /// </summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy)
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }
}
