/*
 * Draws one node of the skill tree: its skill data, sprites, tweens and highlight. Write-only
 * properties apply the lock, unlock or learned look and the selection glow. The panel reads
 * studied and activePlus back to set up the popup. A static helper formats a skill value into
 * label text by skill type.
 */
using GameCore.Data;
using ResourceCollection;
using UnityEngine;

namespace GameCore.UI.CharacterSelection
{
	public class UICharacterSelection_SkillsIcon : MonoBehaviour
	{
		public UI2DSprite enableIconSkill;
		public UILabel label;
		public CharacterSkillData skill;

		public UI2DSprite disableIconSkill;
		public UI2DSprite plusIcon;
		public UI2DSprite bg;
		public UI2DSprite light;
		public UI2DSprite lightIcon;
		public UI2DSprite lightIconBack;

		public bool studied;
		public bool isAvailable;
		public bool activePlus;

		public TweenScale ts;
		public TweenColor tc;


		public enum IconState
		{
			Lock,
			Unlock,
			Active
		}

		public enum IconSelect
		{
			Selected,
			NotSelected
		}

		IconState state;

		public void Awake()
		{
			// Tweens are fetched here; InitEffect and the Unlock state need them.
			ts = gameObject.GetComponent<TweenScale>();
			tc = bg.gameObject.GetComponent<TweenColor>();
			SelectItem = IconSelect.NotSelected;
		}

		public void InitEffect()
		{
			ts.enabled = true;
			label.gameObject.GetComponent<TweenColor>().enabled = true;
			enableIconSkill.gameObject.GetComponent<TweenColor>().enabled = true;
			tc.enabled = true;
			// After twice the scale duration, CancelSizeEffect stops the scale and background
			// colour tweens; the label and icon colour tweens stay enabled.
			Invoke("CancelSizeEffect", ts.duration * 2);
		}

		public void CancelSizeEffect()
		{
			ts.enabled = false;
			bg.gameObject.GetComponent<TweenColor>().enabled = false;
		}

		public IconState SetState
		{
			set
			{
				switch (value)
				{
				case IconState.Lock:
					ActivePlusIcon(false);
					// Locked icons and labels are greyed to 0.7.
					enableIconSkill.color = new Color(0.7f, 0.7f, 0.7f);
					label.color = new Color(0.7f, 0.7f, 0.7f);
					studied = false;
					isAvailable = true;
					activePlus = false;
					lightIconBack.SetActiveSafe(false);
					break;

				// Unlock leaves the plus mark and activePlus to the caller.
				case IconState.Unlock:
					enableIconSkill.color = Color.white;
					label.color = Color.white;
					studied = false;
					isAvailable = true;
					lightIconBack.SetActiveSafe(true);
					// Half blend with white: charId ≤ 100 gives (0.5, 1, 0.5), otherwise (1, 0.5,
					// 0.5).
					tc.color = skill.charId <= 100 ? Color.green * 0.5f + Color.white * 0.5f : Color.red * 0.5f + Color.white * 0.5f;
					break;

				case IconState.Active:
					enableIconSkill.color = Color.white;
					label.color = Color.white;
					ActivePlusIcon(false);
					studied = true;
					isAvailable = false;
					activePlus = false;
					break;
				}
			}
		}

		public IconSelect SelectItem
		{
			set
			{
				// The glow shows only when selected, tinted by the current role.
				light.SetActiveSafe(value == IconSelect.Selected);
				Role currentRole = UICharacterSelection.CurrentRole.value;
				if ( currentRole == Role.Maniac )
				{
					light.color = ColorCollection.inst.colorManiacLight;
					lightIcon.color = ColorCollection.inst.colorManiacLight;
				}
				else
				{
					light.color = ColorCollection.inst.colorSurvivorLight;
					lightIcon.color = ColorCollection.inst.colorSurvivorLight;
				}

				switch (value)
				{
				case IconSelect.Selected:
					lightIcon.alpha = 0;
					break;
				case IconSelect.NotSelected:
					lightIcon.alpha = 0;
					break;
				}
			}
		}

		public void ActiveBG(Sprite sprt, Vector2 offSet)
		{
			bg.transform.localPosition = offSet;
			bg.sprite2D = sprt;
		}

		public void UpdateSkillIcon()
		{
			enableIconSkill.sprite2D = MainResourcesCollection.GetCharacterSkillIcon(skill);
		}

		public void UpdateLabel(SkillType type, float value)
		{
			label.text = GetDisplayValueWithType(type, value);
		}

		public void ApplySetup(UISkillSetup setup, float value, CharacterSkillData data)
		{
			enableIconSkill.sprite2D = MainResourcesCollection.GetCharacterSkillIcon(data);
			setup.SetupLabel(label, value);
		}

		public void ActivePlusIcon(bool isActive)
		{
			plusIcon.SetActiveSafe(isActive);
		}

		/// <summary>
		/// Damage 5 gives "+5", and Cooldown -10 gives "-10%". For SurviveTime, 0 gives empty, 2
		/// "+2", -3 "-3" and 0.5 "+0.5%". Resurrect 0.5 gives "+0.5%". Unlisted types give empty
		/// text.
		/// </summary>
		public static string GetDisplayValueWithType(SkillType type, float value)
		{
			string displayValue = string.Empty;
			switch (type)
			{
			case SkillType.Damage:
				displayValue = GetAbsoluteValue(value);
				break;

			case SkillType.Cooldown:
			case SkillType.CooldownActive:
				displayValue = GetPercentValue(value);
				break;

			case SkillType.SegmentPoint:
			case SkillType.Segment:
				displayValue = GetValue(value);
				break;

			case SkillType.SurviveTime:
				if (value == 0)
					displayValue = string.Empty;
				else if ( value > 1 )
					displayValue = GetAbsoluteValue(value);				
				else if ( value < 0 )
					displayValue = GetValue(value);
				else 
					displayValue = GetPercentValue(value);
				break;

			case SkillType.Resurrect:
				displayValue = (value < 1) ? "+" + value + "%" : "+" + value;
				break;
			}
			return displayValue;
		}

		/// <summary>
		/// Plain number; positive values get no sign.
		/// </summary>
		static string GetValue(float value)
		{
			return $@"{string.Empty}{value}";
		}

		static string GetAbsoluteValue(float value)
		{
			return $@"{(value > 0 ? "+" : string.Empty)}{value}";
		}

		static string GetPercentValue(float value)
		{
			return $@"{(value > 0 ? "+" : string.Empty)}{value}%";
		}
	}
}
