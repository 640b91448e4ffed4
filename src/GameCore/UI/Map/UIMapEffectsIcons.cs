/*
 * Shows a vertical list of active effect icons on the map screen, one row per effect type, each
 * with a sprite, a localized label and a shrinking progress bar. Callers report an effect and its
 * progress through Show. A row is created or reused while progress is below 1 and hidden once
 * progress reaches 1. Rows are clones of a hidden template and are kept in allElements, while
 * dictOfElements maps each effect type now on screen to its row. After each Show the visible rows
 * are restacked below the template's position, and disabling the component hides every row and
 * clears the mapping.
 */
using UnityEngine;
using GameCore.Common.Game.Effects;
using System.Collections.Generic;
using System.Linq;

namespace GameCore.UI.Map
{
  public class UIMapEffectsIcons : MonoBehaviour
  {
    #region singleton

    private static UIMapEffectsIcons instValue;

    /// <summary>
    /// Looked up lazily from the GameObject that holds UIMap.inst and then cached, so this
    /// component must sit on that same object.
    /// </summary>
    public static UIMapEffectsIcons inst
    {
      get
      {
        if (instValue == null)
        {
          instValue = UIMap.inst.GetComponent<UIMapEffectsIcons>();
        }
        return instValue;
      }
    }
    #endregion

    /// <summary>
    /// Template row: it is hidden on the first Awake, and each new row is cloned from it under the
    /// same parent, so its localPosition is the top slot of the list.
    /// </summary>
    public UIMapEffectsIcons_Element prefab;

    // Image source
    [Header(" == Спрайты эффектов == ", order = 1)]
    public Sprite sprSlow;
    public Sprite sprFear;
    public Sprite sprEnergyDrink;
    public Sprite sprStun;
    public Sprite sprFlashlight;
    public Sprite sprRage;
    public Sprite sprFury;
    public Sprite sprBloodRage;
    public Sprite sprAlone;
    public Sprite sprHolyWater;
    public Sprite sprInvisible;
    public Sprite sprMask;
    public Sprite sprBrokenHeart;
    public Sprite sprHealItemSmall;
    public Sprite sprHealItem;
    public Sprite sprRepairItem;
    public Sprite sprUnlockItem;
    public Sprite sprAuraOfWisdom;
    public Sprite sprManiacSlowdown;

    [Header(" == Цвета эффектов == ", order = 1)]
    public Color colorSlow;
    public Color colorFear;
    public Color colorEnergyDrink;
    public Color colorStun;
    public Color colorFlashlight;
    public Color colorRage;
    public Color colorFury;
    public Color colorBloodRage;
    public Color colorAlone;
    public Color colorHolyWater;
    public Color colorInvisible;   
    public Color colorMask;
    public Color colorBrokenHeart;
    public Color colorHealItemSmall;
    public Color colorHealItem;
    public Color colorRepairItem;
    public Color colorUnlockItem;
    public Color colorAuraOfWisdom;
    public Color colorManiacSlowdown;

    /// <summary>
    /// Effect types now shown, each mapped to the row displaying it; Show never gives a type more
    /// than one row.
    /// </summary>
    private Dictionary<EffectType, UIMapEffectsIcons_Element> dictOfElements = new Dictionary<EffectType, UIMapEffectsIcons_Element>();
    /// <summary>
    /// Every row ever cloned, active or not. Show reuses inactive rows before it makes a new clone,
    /// and no row is ever destroyed.
    /// </summary>
    private List<UIMapEffectsIcons_Element> allElements = new List<UIMapEffectsIcons_Element>();

    /// <summary>
    /// Localization keys per effect type. It also acts as the filter for Show, which ignores any
    /// type missing here.
    /// </summary>
    private static Dictionary<EffectType, string> dictOfTexts = new Dictionary<EffectType, string>(){
      {EffectType.SlowEffect, "Map_Effect_Slow"},
      {EffectType.FearEffect, "Map_Effect_Fear"},
      {EffectType.EnergyDrinkEffect, "Map_Effect_EnergyDrink"},
      {EffectType.AdrenalineEffect, "Map_Effect_Adrenaline"},
      {EffectType.StunnedEffect, "Map_Effect_Stunned"},
      {EffectType.FlashlightEffect, "Map_Effect_Flashlight"},
      {EffectType.MadnessEffect, "Map_Effect_Madness"},
      {EffectType.FuryEffect, "Map_Effect_Fury"},
			{EffectType.BloodRageEffect, "Map_Effect_BloodRage"},
      {EffectType.LonelinessEffect, "Map_Effect_Loneliness"},
      {EffectType.HolyWaterEffect, "Map_Effect_HolyWater"},
      {EffectType.InvisibilityEffect, "Map_Effect_Invisibility"},      
			{EffectType.MaskEffect, "Map_Effect_Mask"},
      {EffectType.HeartEffect, "Map_Effect_Heart"},
      {EffectType.HealItemEffect, "Map_Effect_HealItem"},
			{EffectType.HealItemSmallEffect, "Map_Effect_HealItemSmall"},
			{EffectType.RepeairEffect, "Map_Effect_RepeairItem"},
			{EffectType.UnlockEffect, "Map_Effect_UnlockItem"},
      {EffectType.Assistance, "Map_Effect_Assistance"},
			{EffectType.AuraOfWisdom, "Map_Effect_AuraOfWisdom"},
      {EffectType.ManiacSlowdown, "Map_Effect_ManiacSlowdown"}
    };

    /// <summary>
    /// Guards Awake so its body runs once, whether Unity calls it or Show does.
    /// </summary>
    private bool isAwaked;

    /// <summary>
    /// Adrenaline shares the energy drink sprite, and Assistance reuses the small heal item sprite.
    /// Each type listed in dictOfTexts has a case here, so Show never reaches the null default.
    /// </summary>
    Sprite getSpriteByState(EffectType ttype) {
      switch (ttype)
      {
	      case EffectType.AdrenalineEffect:
		    case EffectType.EnergyDrinkEffect:
          return sprEnergyDrink;
        case EffectType.SlowEffect:
          return sprSlow;
        case EffectType.FearEffect:
          return sprFear;
        case EffectType.StunnedEffect: 
          return sprStun;
        case EffectType.FlashlightEffect:
          return sprFlashlight;
        case EffectType.MadnessEffect: 
          return sprRage;
        case EffectType.FuryEffect:
          return sprFury;
        case EffectType.BloodRageEffect:
          return sprBloodRage;
        case EffectType.LonelinessEffect:
          return sprAlone;
        case EffectType.HolyWaterEffect:
          return sprHolyWater;
        case EffectType.InvisibilityEffect:
          return sprInvisible;
        case EffectType.MaskEffect:
          return sprMask; 
        case EffectType.HeartEffect:
          return sprBrokenHeart;
        case EffectType.HealItemSmallEffect:
          return sprHealItemSmall;
        case EffectType.HealItemEffect:
          return sprHealItem;
        case EffectType.RepeairEffect:
          return sprRepairItem;
        case EffectType.UnlockEffect:
          return sprUnlockItem;
				case EffectType.Assistance:
					return sprHealItemSmall;
				case EffectType.AuraOfWisdom:
          return sprAuraOfWisdom;
        case EffectType.ManiacSlowdown:
          return sprManiacSlowdown;
        default: 
          return null;
      }
    }

    /// <summary>
    /// Mirrors getSpriteByState with the same shared entries, and Show likewise never reaches the
    /// white default.
    /// </summary>
    Color getColorByState(EffectType ttype) {
      switch (ttype)
      {
	      case EffectType.AdrenalineEffect:
	      case EffectType.EnergyDrinkEffect:
          return colorEnergyDrink;
        case EffectType.SlowEffect:
          return colorSlow;
        case EffectType.FearEffect:
          return colorFear;
        case EffectType.StunnedEffect: 
          return colorStun;
        case EffectType.FlashlightEffect:
          return colorFlashlight;
        case EffectType.MadnessEffect: 
          return colorRage;
        case EffectType.FuryEffect:
          return colorFury;
        case EffectType.BloodRageEffect:
          return colorBloodRage;
        case EffectType.LonelinessEffect:
          return colorAlone;
        case EffectType.HolyWaterEffect:
          return colorHolyWater;
        case EffectType.InvisibilityEffect:
          return colorInvisible;
        case EffectType.MaskEffect:
          return colorMask;
        case EffectType.HeartEffect:
          return colorBrokenHeart;
        case EffectType.HealItemSmallEffect:
          return colorHealItemSmall;
        case EffectType.HealItemEffect:
          return colorHealItem;
        case EffectType.RepeairEffect:
          return colorRepairItem;
        case EffectType.UnlockEffect:
          return colorUnlockItem;
				case EffectType.Assistance:
					return colorHealItemSmall;
        case EffectType.AuraOfWisdom:
          return colorAuraOfWisdom;
        case EffectType.ManiacSlowdown:
          return colorManiacSlowdown;
        default:
          return Color.white;
      }
    }

    void Awake()
    {
      if (isAwaked)
      {
        return;
      }

      isAwaked = true;

      // Hides the template so only its clones appear as rows.
      prefab.gameObject.SetActiveSafe(false);
    }

    public void Show(BaseEffect effect, float progress)
    {
      if (!dictOfTexts.ContainsKey(effect.effectType))
      {
        return;
      }

      // Called directly because Show can run before Unity has invoked Awake, for instance while
      // the object has not yet been active. The flag makes the extra call harmless.
      Awake();

      // this effect is out
      if (progress >= 1)
      {
        // Progress of 1 or more means the effect has ended, so its row is hidden and left in the
        // pool for reuse. For a type with no row this does nothing apart from the restack below.
        if (dictOfElements.ContainsKey(effect.effectType))
        {
          var toDestroy = dictOfElements[effect.effectType];
          toDestroy.gameObject.SetActiveSafe(false);
          dictOfElements.Remove(effect.effectType);
        }
      }
      else
      {
        if (!dictOfElements.ContainsKey(effect.effectType))
        {
          UIMapEffectsIcons_Element effectElement = null;
          // Picks the first hidden row in allElements. A new clone is added under the template's
          // parent only when every row is in use.
          foreach (var element in this.allElements)
          {
            if (!element.gameObject.activeSelf)
            {
              effectElement = element;
              break;
            }
          }
          if (effectElement == null)
          {
            effectElement = prefab.transform.parent.gameObject.AddChild(prefab.gameObject).GetComponent<UIMapEffectsIcons_Element>();
            this.allElements.Add(effectElement);
          }
          dictOfElements.Add(effect.effectType, effectElement);
        }

        var element_ = this.dictOfElements[effect.effectType];

        // The bar drains as the effect runs: progress 0.25 gives a fill of 0.75, and progress 0
        // gives a full bar.
        element_.progressBar.fillAmount = 1-progress;

        // Label, bar color and icon are rewritten on every call, so a reused row takes on the look
        // of its new type.
        var localized = UII2Localize.Inst.GetLocalization(dictOfTexts[effect.effectType]);

        element_.labelText.text = localized;

        element_.gameObject.SetActiveSafe(true);

        var labelText = element_.labelText;
        var color = this.getColorByState(effect.effectType);
        element_.progressBar.color = color;
        labelText.color = color;
        element_.sprIco.sprite2D = getSpriteByState(effect.effectType);

      }

      // Restacks after both adding and removing, so the rows close up when one disappears.
      Reposition();;
    }

    /// <summary>
    /// Places each shown row 85 units further below the template than the previous one, in the
    /// dictionary's enumeration order. With three rows they sit at y offsets 0, -85 and -170.
    /// </summary>
    void Reposition() {
      float counter = 0;
      foreach (var effect in dictOfElements.Keys.ToList())
      {
        dictOfElements[effect].transform.localPosition = prefab.transform.localPosition - Vector3.up * counter * 85;
        counter++;
      }
    }

    /// <summary>
    /// Hides all pooled rows and clears the mapping, so the first Show after re-enabling starts
    /// from an empty list and assigns rows anew.
    /// </summary>
    void OnDisable()
    {
      foreach (var element in this.allElements)
      {
        element.gameObject.SetActiveSafe(false);
      }
      dictOfElements.Clear();
    }
  }
}
