/*
 * Maniac throw item in the knife cooldown group whose hits build up: the first hit on an unwounded
 * player wounds them, and only a later hit on a wounded player stuns them.
 */
using ZergRush.ReactiveUI;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Items
{
	public class ThrowingKnife : ManiacThrowItem
	{
		public override ItemGroupTypes CooldownGroup {
			get { return ItemGroupTypes.Maniac_Knife; }
		}

		public ThrowingKnife (ItemData data) : base (data)
		{
		}

		protected override void ApplyInternal(PlayerObject target)
		{
			// Because of the else, one hit adds at most one effect, and a target who is already
			// wounded and stunned gets nothing new.
			if (!target.PlayerEffects.HasEffect<WoundedEffect>())
				target.PlayerEffects.StartEffect<WoundedEffect>();
			else if (!target.PlayerEffects.HasEffect<StunnedEffect>())	
				target.PlayerEffects.StartEffect<StunnedEffect>();
		}
		
		protected override ICell<bool> CreateTargetValidation(GameInstance target)
		{
			PlayerObject player = (PlayerObject) target;
			return player.state.Map(state => state == PlayerState.Normal || state == PlayerState.Adrenaline || state == PlayerState.Wounded);
		}
		
		protected override BaseItemAbility GetAbility(PlayerObject carrier)
		{
			// The false argument is passed as it stands.
			return carrier.PlayerAbilities.GetAbility<UseThrowingKnifeAbility>(false);
		}
	}
}
