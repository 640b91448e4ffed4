/*
 * Speeds up the carrier's "repair" action while held, scaled by the "nippers.power" modifier.
 * RemoveItem removes that effect and then cancels the item, and CheckUsable also needs a busy
 * Repair ability.
 */
using System.Linq;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;

namespace GameCore.Common.Game.Items
{
	public class Nippers : BaseItem
	{
		public float repairSpeed;

		private SpeedModifyEffect effect;

		public Nippers( ItemData data ) : base( data )
		{
		}

		protected override void AddItem()
		{
			// The modifier defaults to 1; repairSpeed 0.4 with a modifier of 2 gives 0.8.
			var power = repairSpeed * carrier.GetModifier( "nippers.power", 1f );
			effect = new SpeedUpItems( power, "repair" );

			EffectProcessor.ApplyEffect( carrier, effect, 0 );
		}

		protected override void RemoveItem()
		{
			if( effect != null )
			{
				EffectProcessor.RemoveEffect( carrier, effect );
				effect = null;
			}

			Cancel();

			base.RemoveItem();
		}

		protected override bool CheckUsable()
		{
			return base.CheckUsable() && carrier.abilities.Any( abil => abil.busy && abil is Repair );
		}
	}

}
