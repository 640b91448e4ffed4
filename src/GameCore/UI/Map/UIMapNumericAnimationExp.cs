/*
 * Shows a gained-experience number such as "+25" rising above the player's character in the map
 * UI, using a pooled label with position and alpha tweens.
 */
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Map
{
  public class UIMapNumericAnimationExp : MonoBehaviour
  {
    #region singleton

    private static UIMapNumericAnimationExp instValue;

    public static UIMapNumericAnimationExp inst
    {
      get
      {
        if (instValue == null)
        {
          instValue = UIMap.inst.GetComponent<UIMapNumericAnimationExp>();
        }
        return instValue;
      }
    }
    #endregion

    public SimpleObjectPool pool;

    private float upValue = 210;
    private float rightValue = -40;

    public void Init(int value)
    {
      if (LevelController.instance.characterController == null)
      {
        return;
      }
      // Zero or negative gains show nothing.
      if (value <= 0)
      {
        return;
      }
      GameObject numericObject = pool.GetObject();
      UILabel numericLabel = numericObject.GetComponent<UILabel>();
      numericLabel.text = "+" + value.ToString();
      numericLabel.UpdateNGUIText();
      // Converts the character's transform into the label's UI space so the number appears over
      // the character.
      numericObject.transform.localPosition = GameCore.UI.Common.Gizmos.UIFollowTarget.GetActualPosition(LevelController.instance.characterController.transform, numericObject.transform);

      TweenPosition position = numericObject.GetComponent<TweenPosition>();

      if (position != null)
      {
        // Offsets the start 210 up and 40 left, then rises another 250 units. A character at (100,
        // 50) gives a start of (60, 260) and an end of (60, 510).
        position.from = numericObject.transform.localPosition + Vector3.up * upValue + Vector3.right * rightValue;
        position.to = position.from + Vector3.up * 250;

        // The hide callback is added once per pooled object, since handlers persist across reuse.
        if (position.onFinished.Count == 0)
        {
          EventDelegate.Add (position.onFinished, () => {
            numericObject.SetActiveSafe(false);
          });
        }
        position.PlayFormStart();
      }

      TweenAlpha numericAlpha = numericObject.GetComponent<TweenAlpha>();
      if (numericAlpha != null)
      {
        numericAlpha.PlayFormStart();
      }
    }
  }
}
