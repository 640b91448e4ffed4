/*
 * Declares heal and repair item types. Only Bandage has its own logic: it starts a
 * HealItemSmallEffect carrying the item's heal bonus and rejects targets on which that effect is
 * already active. FirstAid also reports a constant true Allow cell for IHealSelfAction, while the
 * remaining classes only pass their data to their base types.
 */
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Abilities;
using GameCore.Data;
using GameCore.Data.MapObjects;
using ZergRush.ReactiveCore;

namespace GameCore.Common.Game.Items
{
	public class Bandage : HealItem
	{
		public Bandage(ItemData data) : base(data)
		{

		}

		protected override void ApplyInternal(PlayerObject target)
		{
			target.PlayerEffects.StartEffect<HealItemSmallEffect>(ef=>{
				// The int cast truncates a fractional healBonus toward zero, so 7.9 becomes 7.
				ef.healBonus.value = (int)this.healBonus;
			}, duration);			
		}
		
		protected override ICell<bool> CreateTargetValidation(GameInstance target)
		{
		    var p = (PlayerObject) target;
		    return p.PlayerEffects.GetEffect<HealItemSmallEffect>().active.Map(act=>!act);
		}
	}
	
	public class FirstAid : HealItem, IAllowProperty<IHealSelfAction>
	{
		public FirstAid(ItemData data) : base(data) {}

		public ICell<bool> Allow { get { return StaticCell<bool>.Intern(true); } }
	}
	
	public class MedKit : HealItem
	{
		public MedKit(ItemData data) : base(data) {}
	}

	public class Nippers : RepairItem
	{
		public Nippers(ItemData data) : base(data) {}
	}
	
	public class ToolBox : RepairItem
	{
		public ToolBox(ItemData data) : base(data) {}
	}
}
