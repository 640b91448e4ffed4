/*
 * Keeps a UI element over a world object by projecting the target's position through the target
 * layer's camera into the UI camera every LateUpdate. Start finds both cameras by layer and
 * disables the component if no target is set. The static GetActualPosition overloads do the same
 * projection for other callers. All but the last move the passed element and return its rounded
 * local position.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameCore.UI.Common.Gizmos
{
  public class UIFollowTarget : MonoBehaviour
  {
    public bool disableIfInvisible = true;
    public Transform target;
    public Vector3 relativePosition;
    [NonSerialized]
    public Vector3 offsetPosition;
    /// <summary>
    /// Cached in Awake so the per-frame code uses the stored transform.
    /// </summary>
    private Transform mTrans;
    private Camera mGameCamera;
    private Camera mUICamera;
    private bool mIsVisible;
    [NonSerialized]
    public bool isFreezed;
    private Vector3 lastPos = Vector3.zero;

    private void Awake()
    {
      this.mTrans = this.transform;
    }

    private void Start()
    {
      if (this.target != null)
      {
        this.mGameCamera = NGUITools.FindCameraForLayer(this.target.gameObject.layer);
        this.mUICamera = NGUITools.FindCameraForLayer(this.gameObject.layer);
      }
      else
      {
        Debug.LogError("Expected to have 'target' set to a valid transform", this);
        this.enabled = false;
      }
    }

    /// <summary>
    /// Records visibility and switches every child of this object, leaving the object itself
    /// active.
    /// </summary>
    private void SetVisible(bool val)
    {
      this.mIsVisible = val;
      int index = 0;
      for (int childCount = this.mTrans.childCount; index < childCount; ++index)
        NGUITools.SetActive(this.mTrans.GetChild(index).gameObject, val);
    }

    /// <summary>
    /// Runs in LateUpdate so the target has finished moving for this frame before the element is
    /// placed.
    /// </summary>
    private void LateUpdate()
    {
      if (this.target == null)
        return;
      if (!this.isFreezed)
        this.lastPos = this.target.position;
      // relativePosition is the serialized offset; offsetPosition is a runtime-only offset added
      // on top of it.
      this.mTrans.localPosition = UIFollowTarget.GetActualPosition(this.mGameCamera, this.mUICamera, this.lastPos, this.mTrans) + this.relativePosition + this.offsetPosition;
    }

    /// <summary>
    /// Maps the world point to targCamera's viewport, places element at the same viewport point of
    /// uiCamera, then reads element.localPosition with x and y rounded to whole units and z set to
    /// 0. The element's world position is changed as a side effect. A null target camera or element
    /// returns Vector3.zero; uiCamera is not checked.
    /// </summary>
    public static Vector3 GetActualPosition(Camera targCamera, Camera uiCamera, Vector3 targPos, Transform element)
    {
      if (targCamera == null || element == null)
        return Vector3.zero;
      Vector3 viewportPoint = targCamera.WorldToViewportPoint(targPos);
      element.position = uiCamera.ViewportToWorldPoint(viewportPoint);
      viewportPoint = element.localPosition;
      viewportPoint.x = (float) Mathf.RoundToInt(viewportPoint.x);
      viewportPoint.y = (float) Mathf.RoundToInt(viewportPoint.y);
      viewportPoint.z = 0.0f;
      return viewportPoint;
    }

    /// <summary>
    /// Same as the overload above but takes the position from targ, and also returns zero when targ
    /// is null.
    /// </summary>
    public static Vector3 GetActualPosition(Camera targCamera, Camera uiCamera, Transform targ, Transform element)
    {
      if (targCamera == null || targ == null || element == null)
        return Vector3.zero;
      Vector3 viewportPoint = targCamera.WorldToViewportPoint(targ.position);
      element.position = uiCamera.ViewportToWorldPoint(viewportPoint);
      viewportPoint = element.localPosition;
      viewportPoint.x = (float) Mathf.RoundToInt(viewportPoint.x);
      viewportPoint.y = (float) Mathf.RoundToInt(viewportPoint.y);
      viewportPoint.z = 0.0f;
      return viewportPoint;
    }

    /// <summary>
    /// Finds both cameras from the layers of targ and element before projecting.
    /// </summary>
    public static Vector3 GetActualPosition(Transform targ, Transform element)
    {
      if (targ == null || element == null)
        return Vector3.zero;
      Camera layer1 = NGUITools.FindCameraForLayer(targ.gameObject.layer);
      Camera layer2 = NGUITools.FindCameraForLayer(element.gameObject.layer);
      Vector3 viewportPoint = layer1.WorldToViewportPoint(targ.position);
      element.position = layer2.ViewportToWorldPoint(viewportPoint);
      viewportPoint = element.localPosition;
      viewportPoint.x = (float) Mathf.RoundToInt(viewportPoint.x);
      viewportPoint.y = (float) Mathf.RoundToInt(viewportPoint.y);
      viewportPoint.z = 0.0f;
      return viewportPoint;
    }

    /// <summary>
    /// Returns a screen-space point from the camera on the main menu's parent, not a local
    /// position; the result is not rounded and no element is moved.
    /// </summary>
    public static Vector3 GetActualPosition(Transform targ)
    {
      if (targ == null)
        return Vector3.zero;
      Camera targCamera = NGUITools.FindCameraForLayer(targ.gameObject.layer);
      Camera uiCamera = GameCore.UI.MainMenu.UIMainMenu.instance.transform.parent.GetComponent<Camera>();
      Vector3 viewportPoint = targCamera.WorldToViewportPoint(targ.position);
      return uiCamera.ViewportToScreenPoint(viewportPoint);
    }
  }
}
