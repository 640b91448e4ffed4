/*
 * Shows a pooled floating number or text above a target in the map UI. It colors and prefixes the
 * text by whether it is good, then tweens it upward and fades it.
 */
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Map
{
  public class UIMapNumericAnimation : MonoBehaviour
  {
    #region singleton

    private static UIMapNumericAnimation instValue;

    public static UIMapNumericAnimation inst
    {
      get
      {
        if (instValue == null)
        {
          instValue = UIMap.inst.GetComponent<UIMapNumericAnimation>();
        }
        return instValue;
      }
    }
    #endregion

    public SimpleObjectPool pool;

    public Color colorGood;
    public Color colorBad;

    public void Init(string text, int size, Transform target, bool isGood, bool stringValue = false)
    {
      GameObject numericObject = pool.GetObject();
      UILabel numericLabel = numericObject.GetComponent<UILabel>();
      
      if(isGood) {
        // Good values get a leading plus unless stringValue marks the text as a non-numeric
        // string.
        numericLabel.text = (stringValue ? string.Empty : "+") + text;
        numericLabel.color = colorGood;
      }
      else {
        numericLabel.text = text;
        numericLabel.color = colorBad;
      }
      
      numericLabel.fontSize = size;
      // Starts from the target's local position as is, with no conversion between spaces.
      numericObject.transform.localPosition = target.localPosition;

      TweenPosition position = numericObject.GetComponent<TweenPosition>();

      if (position != null)
      {
        // Adds a random jitter of up to 25 units vertically and 50 horizontally, plus a 100-unit
        // lift. With random values 0.2 and 0.9 the offset is 15 up, 40 left and then 100 up. The
        // end point is 250 units higher.
        position.from = numericObject.transform.localPosition + Vector3.up * ((float)0.5-Random.value) * 50 + Vector3.right * (((float)0.5-Random.value) * 100) + Vector3.up * 100;
        position.to = position.from + Vector3.up * 250;
  
        // Pooled objects keep their handlers, so the hide-on-finish callback is added only the
        // first time an object is used.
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
