/*
 * Sets a bar sprite's fill; SetProgress passes its value straight to UI2DSprite.fillAmount,
 * normally 0 to 1.
 */
using UnityEngine;

namespace GameCore.UI.Map.Abilities
{
    public class UIItemResourceBar : MonoBehaviour
    {
        #region fields

        public UI2DSprite fill;
        public UI2DSprite back;
        #endregion

        #region methods
        public void SetProgress(float value)
        {
            fill.fillAmount = value;
        }
        #endregion
    }
}
