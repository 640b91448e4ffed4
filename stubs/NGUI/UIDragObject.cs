// Stand-in for NGUI: UIDragObject, moves its target with the drags of its object: each OnDrag while pressed
// moves the target by the world distance the touch (UICamera.lastEventPosition) went since the press or
// the last drag. No momentum after the release.
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
    public Transform target;
    public float momentumAmount = 35f;

    private bool mPressed;
    private Vector3 mLastPos;

    void OnPress(bool pressed)
    {
        mPressed = pressed && enabled && target != null;
        if (mPressed)
            mLastPos = TouchInWorld();
    }

    void OnDrag(Vector2 delta)
    {
        if (!mPressed || !enabled || target == null)
            return;
        Vector3 pos = TouchInWorld();
        target.position += pos - mLastPos;
        mLastPos = pos;
    }

    static Vector3 TouchInWorld()
    {
        return UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition);
    }
}
