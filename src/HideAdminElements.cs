using System;
using System.Collections.Generic;
using GameCore.Common;
using UnityEngine;

/// <summary>
/// Hides debug or admin UI. Instances register in a static list so one call can hide all of them,
/// including ones created later.
/// </summary>
public class HideAdminElements : MonoBehaviour
{
  public static List<HideAdminElements> listOfElements = new List<HideAdminElements>();
  private static bool hideAdminBtn = false;

  private void Awake()
  {
    // The Contains check keeps a re-enabled object from being listed twice. Entries are removed
    // when the object is destroyed.
    if (!listOfElements.Contains(this))
      listOfElements.Add(this);
    // Objects that wake up after HideAllAdminButton start hidden because the static flag stays
    // set.
    this.gameObject.SetActiveSafe(this.checkVisible && !HideAdminElements.hideAdminBtn);
  }

  private void OnDestroy()
  {
    listOfElements.Remove(this);
  }

  public static void HideAllAdminButton()
  {
    HideAdminElements.hideAdminBtn = true;
    List<HideAdminElements> listOfElements = HideAdminElements.listOfElements;
    listOfElements.ForEach(btn => btn.gameObject.SetActiveSafe(false));
  }

  public bool checkVisible => !ActionManager.Instance.isReleaseVersion;
}
