/*
 * Shrinks the start widget and the bottom line on screens narrower than the reference aspect
 * ratio, recomputing the scale every frame so window resizes are followed.
 */
using UnityEngine;

namespace GameCore.UI.CharacterSelection
{
  public class UICharacterSelection_DesignCorrection : MonoBehaviour
  {
    private const float minProportion = 1.766f;
    private const float customProportion = 1f;
    private const float customScale = 0.56f;
    public UIWidget wgtBottomLine;
    public UIWidget wgtStart;

    private void Update()
    {
      float aspect = (float) Screen.width / (float) Screen.height;
      if ((double) aspect >= 1.76600003242493)
      {
        this.wgtStart.transform.localScale = this.wgtBottomLine.transform.localScale = Vector3.one;
      }
      else
      {
        // Linear from 1 at aspect 1.766 down to 0.56 at aspect 1.0; e.g. 4:3 (1.333) gives 1 -
        // 0.44 * 0.433 / 0.766 ≈ 0.75.
        float scale = 1f - 0.44f * (minProportion - aspect) / 0.766f;
        this.wgtStart.transform.localScale = this.wgtBottomLine.transform.localScale = Vector3.one * scale;
      }
    }
  }
}
