/*
 * Plays a pooled critical-hit image animation in the map UI and hides the image once its tweens
 * should have ended. Init does nothing without a player character. Otherwise it places the pooled
 * object at a fixed local position, restarts its tweens and starts a coroutine that deactivates it
 * after a computed delay. Releasing the A key also calls Init.
 */
using System.Collections;
using System.Collections.Generic;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Map
{
  public class UIMapImageAnimationCriticalHit : MonoBehaviour
  {
    #region singleton

    private static UIMapImageAnimationCriticalHit instValue;

    public static UIMapImageAnimationCriticalHit inst
    {
      get
      {
        if (instValue == null)
        {
          instValue = UIMap.inst.GetComponent<UIMapImageAnimationCriticalHit>();
        }
        return instValue;
      }
    }
    #endregion

    public SimpleObjectPool pool;

    private float upValue = 210;

    void Update()
    {
      if (Input.GetKeyUp(KeyCode.A))
      {
        Init();
      }
    }

    public void Init()
    {
      if (LevelController.instance.characterController == null)
      {
        return;
      }
      GameObject criticalObject = pool.GetObject();
      CriticalImg crit = criticalObject.GetComponent<CriticalImg>();
      criticalObject.transform.localPosition = new Vector3(0, 150, 0);

      //Custom animation
      TweenAlpha backImg = criticalObject.GetComponent<TweenAlpha>();
      if (backImg != null)
      {
        backImg.PlayFormStart();
      }
      crit.shadow.GetComponent<TweenScale>().PlayFormStart();
      crit.text.GetComponent<TweenScale>().PlayFormStart();
      crit.text.GetComponent<TweenAlpha>().PlayFormStart();
      crit.text.GetComponent<TweenRotation>().PlayFormStart();
      this.StartCoroutine(turnOffBubble(crit));
    }

    IEnumerator turnOffBubble(CriticalImg crit)
    {
      // The wait is the shadow scale duration plus the root alpha tween's delay and duration. For
      // example, 0.3 + 0.2 + 0.5 gives 1 second before the image is hidden.
      float timeToClouse = crit.shadow.GetComponent<TweenScale>().duration + crit.GetComponent<TweenAlpha>().delay + crit.GetComponent<TweenAlpha>().duration;
      yield return new WaitForSeconds(timeToClouse);
      crit.SetActiveSafe(false);
    }
  }
}
