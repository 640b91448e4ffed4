/*
 * Shows a pooled hit text over the player's character in the map UI and tweens it up and out. Good
 * hits are large and use the good color; others are smaller and use the bad color.
 */
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Map
{
  public class UIMapNumericAnimationHit : MonoBehaviour
  {
    #region singleton

    private static UIMapNumericAnimationHit instValue;

    public static UIMapNumericAnimationHit inst
    {
      get
      {
        if (instValue == null)
        {
          instValue = UIMap.inst.GetComponent<UIMapNumericAnimationHit>();
        }
        return instValue;
      }
    }
    #endregion

    public SimpleObjectPool pool;

    public Color colorGood;
    public Color colorBad;

    private float upValue = 210;

    public void Init(string text, bool isGood)
    {
      if (LevelController.instance.characterController == null)
      {
        return;
      }
      // Empty text shows nothing, and nothing is shown without a player character.
      if (text == string.Empty)
      {
        return;
      }
      GameObject numericObject = pool.GetObject();
      UILabel numericLabel = numericObject.GetComponent<UILabel>();
      numericLabel.text = text;

      // Good hits use font size 100; others use 75.
      if(isGood) {
        numericLabel.color = colorGood;
        numericLabel.fontSize = 100;
      } else {
        numericLabel.fontSize = 75;
        numericLabel.color = colorBad;
      }
      numericLabel.UpdateNGUIText();
      // Starts over the character after mapping its transform into the label's UI space.
      numericObject.transform.localPosition = GameCore.UI.Common.Gizmos.UIFollowTarget.GetActualPosition(LevelController.instance.characterController.transform, numericObject.transform);

      TweenPosition position = numericObject.GetComponent<TweenPosition>();

      if (position != null)
      {
        // Starts 210 units above that point and rises another 250, for example from y 260 to y 510
        // for a character at y 50.
        position.from = numericObject.transform.localPosition + Vector3.up * upValue;
        position.to = position.from + Vector3.up * 250;

        // The callback that hides the label at the end of the move is attached only on the first
        // use of each pooled object.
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
