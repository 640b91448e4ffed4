/*
 * Gives survivors a thrown stun item with an 8-unit Range. Applying it starts a GrenadeStunEffect
 * whose length is the item's duration plus the carrier's grenade_duration property. A target is
 * valid only while it is neither already stunned nor stealthed.
 */
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Abilities;
using ZergRush.ReactiveCore;

namespace GameCore.Common.Game.Items
{
	/// <summary>
	/// Бросаемый предмет
	/// </summary>
	public class Grenade : BaseItem
	{
	    public override bool OverridesTargetValidation {
	        get { return true; }
	    }

	    public override ItemGroupTypes CooldownGroup
	    {
	        get { return ItemGroupTypes.Survivor_Grenade; }
	    }

	    public virtual float Range
		{
			get { return 8f; }
		}

		public Grenade(ItemData data) : base(data) { }

	    protected override void ApplyInternal( PlayerObject target )
	    {
	        // With a duration of 3 and a grenade_duration of 2, the stun is started for 5.
	        target.PlayerEffects.StartEffect<GrenadeStunEffect>(duration + carrierConstant.GetProperty(CharacterPropertyEnum.grenade_duration).value);
	    }

        protected override BaseItemAbility GetAbility(PlayerObject carrier) { return carrier.PlayerAbilities.GetAbility<UseGrenadeAbility>(); }


        protected override ICell<bool> CreateTargetValidation(GameInstance target)
        {
            var p = (PlayerObject) target;
            // Merge combines the not-stunned cell with stealth, so validity recomputes whenever
            // either one changes.
            return p.PlayerEffects.GetEffect<GrenadeStunEffect>().active.Map(act=>!act)
                .Merge( p.PlayerProperties.stealth, (prev, stealth)=> prev && !stealth);
        }
	}
}
