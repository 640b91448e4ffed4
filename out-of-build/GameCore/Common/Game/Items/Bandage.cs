/*
 * Speeds up the carrier's "heal" action while held. AddItem applies a SpeedUpItems effect and
 * keeps it, so RemoveItem can take that same instance off. CheckUsable also needs a busy Heal
 * ability.
 */
using System.Linq;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;

namespace GameCore.Common.Game.Items
{
	public class Bandage : BaseItem
	{
		public float healSpeed;

		private SpeedModifyEffect effect;

		public Bandage( ItemData data ) : base( data )
		{
		}

		protected override void AddItem()
		{
			// The modifier defaults to 1; healSpeed 0.5 with a 1.2 modifier gives a power of 0.6.
			var power = healSpeed * carrier.GetModifier( "bandage.power", 1f );
			effect = new SpeedUpItems( power, "heal" );

			EffectProcessor.ApplyEffect( carrier, effect, 0 );
		}

		protected override void RemoveItem()
		{
			if( effect != null )
			{
				EffectProcessor.RemoveEffect( carrier, effect );
				effect = null;
			}

			base.RemoveItem();
		}

		protected override bool CheckUsable()
		{
			return base.CheckUsable() && carrier.abilities.Any( abil => abil.busy && abil is Heal );
		}
	}

}
