/*
 * Speeds up the carrier's "free", "unlock" and "openDoor" actions while held, using three
 * SpeedUpItems effects that share one "lockpick.power" modifier. RemoveItem takes each one back
 * off through CancelEffect, and CheckUsable also needs a busy Free ability.
 */
using System.Linq;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;

namespace GameCore.Common.Game.Items
{
	public class Lockpick : BaseItem
	{
		public float freeSpeed;
		public float unlockSpeed;
		public float openDoorSpeed;

		private SpeedUpItems effectFree;
		private SpeedUpItems effectUnlock;
		private SpeedUpItems effectOpenDoor;

		public Lockpick( ItemData data ) : base( data )
		{
		}

		protected override void AddItem()
		{
			// Defaults to 1; a power of 1.5 with freeSpeed 2 gives a free effect of 3.
			var power = carrier.GetModifier( "lockpick.power", 1f );

			effectFree = new SpeedUpItems( freeSpeed * power, "free" );
			EffectProcessor.ApplyEffect( carrier, effectFree, 0 );

			effectUnlock = new SpeedUpItems( unlockSpeed * power, "unlock" );
			EffectProcessor.ApplyEffect( carrier, effectUnlock, 0 );

			effectOpenDoor = new SpeedUpItems( openDoorSpeed * power, "openDoor" );
			EffectProcessor.ApplyEffect( carrier, effectOpenDoor, 0 );
		}

		protected override void RemoveItem()
		{
			CancelEffect( effectFree );
			CancelEffect( effectUnlock );
			CancelEffect( effectOpenDoor );

			base.RemoveItem();
		}

		/// <summary>
		/// Skips effects that were never created, as when AddItem did not run.
		/// </summary>
		private void CancelEffect( BaseEffect effect )
		{
			if( effect != null )
			{
				EffectProcessor.RemoveEffect( carrier, effect );
				effect = null;
			}
		}

		protected override bool CheckUsable()
		{
			return base.CheckUsable() && carrier.abilities.Any( abil => abil.busy && abil is Free );
		}
	}

}
