/*
 * Item tied to the carrier's FreeSelf ability and kept on stun. Each time the ability reports done
 * with checkAbilitySourse set, one unit is spent and the flag is cleared. This is skipped when a
 * SelfTreatment skill exists whose cooldown is not strictly between 0 and 1.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Skills;
using GameCore.Data;
using UniRx;
using UnityEngine;

namespace GameCore.Common.Game.Items
{
	public class KeyItem : BaseItem
	{
		public float freeSelfDuration;

		private FreeSelf ability;
		/// <summary>
		/// Kept outside connections, so RemoveItem disposes it itself.
		/// </summary>
		private System.IDisposable listener;

		public KeyItem( ItemData data ) : base( data )
		{
			isNotDroppedOnStun = true;
		}

		public override ICell<float> GetCooldown
		{
			get
			{
				return ability == null ? null : ability.cooldownCell;
			}
		}

		public void InitEffect()
		{
		}

		protected override void AddItem()
		{
			ability = carrier.GetAbility<FreeSelf>( false );
			listener = ability.doneStream.Listen( ( UniRx.Unit val ) =>
			{
				if( ability.checkAbilitySourse )
				{
					var trg = carrier.GetSkill<SelfTreatment>();
					if( trg != null )
					{
						// A cooldown of 0.5 falls through and spends the key. A cooldown of 0 or 1
						// returns early and leaves checkAbilitySourse set.
						if( trg.GetCooldown() <= 0 || trg.GetCooldown() >= 1 )
						{
							Debug.LogWarning( "Предмет не удален из инвентаря - использовано умение" );
							return;
						}
					}

					amount.value -= 1;
					Debug.LogWarning( "Предмет удален из инвентаря КЛЮЧ" );
					ability.checkAbilitySourse = false;
				}
			} );
		}

		protected override void RemoveItem()
		{
			Cancel();
			base.RemoveItem();
			listener.Dispose();
		}
	}
}
