/*
 * Ability that, after a prepare delay, gives its carrier a speed change and a chainsaw effect for
 * the ability's duration. It counts as active only while the carrier's Madness skill check passes.
 * ProcessInner plays the rage action and laugh, waits, then creates and applies both effects;
 * CancelInner removes whichever of them exist.
 */
using System.Collections;

using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.Abilities;
using UnityEngine;

namespace GameCore.Common.Game.Abilities
{
	public class Chainsaw : BaseAbility
	{
		public float speed;

		private SpeedModifyEffect speedEffect;

		private ChainsawEffect sawEffect;

		public override bool interactable
		{
			get
			{
				return false;
			}
		}
		public override bool special
		{
			get
			{
				return true;
			}
		}
		public override bool active
		{
			get
			{
				// Availability depends on the carrier's skill check, not on any target.
				return AbilityProcessor.CheckSkill(carrier.GetSkill<Skills.Madness>());
			}
		}
		public override bool allowMovement
		{
			get
			{
				return true;
			}
		}

		public Chainsaw(AbilityData data) : base(data)
		{
		}

		protected override IEnumerator ProcessInner()
		{
			Recover(recover);
			carrier.specialActionStream.Send("StartRage");
			carrier.soundStream.Send("Laugh_Evil_02", 0f);
			yield return new WaitForSeconds(prepare);

			speedEffect = new SpeedModifyEffect(speed, "normal");
			sawEffect = new ChainsawEffect();

			EffectProcessor.ApplyEffect(carrier, speedEffect, duration);
			EffectProcessor.ApplyEffect(carrier, sawEffect, duration);
		}

		/// <summary>
		/// On a first use cancelled during the prepare wait, both fields are still null, so the
		/// checks skip removal.
		/// </summary>
		protected override void CancelInner()
		{
			if (speedEffect != null)
				EffectProcessor.RemoveEffect(carrier, speedEffect);

			if (sawEffect != null)
				EffectProcessor.RemoveEffect(carrier, sawEffect);
		}

		/// <summary>
		/// Any target is accepted, since the ability acts only on its carrier.
		/// </summary>
		public override bool CheckTarget(IMapObject target, bool checkDistance = true)
		{
			return true;
		}
	}
}
