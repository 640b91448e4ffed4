/*
 * Holds references to the icon, label and progress bar of one effect row.
 */
using UnityEngine;

namespace GameCore.UI.Map
{
  public class UIMapEffectsIcons_Element : MonoBehaviour
  {
    public UI2DSprite sprIco;
    public UILabel labelText;
    public UI2DSprite progressBar;
  }
}
