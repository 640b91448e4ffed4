/*
 * Gives survivors a speed-boost consumable. Applying it to a target starts an EnergyDrinkEffect
 * whose speed comes from level data, and sends an interrupt signal to the level if the maniac is
 * within 5 units. The item can be used only while that effect is inactive on the target.
 * EnergyDrink and Stimulator add only constructors, so they share this behaviour and the
 * Stimulator cooldown group.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;
using ZergRush.ReactiveCore;

namespace GameCore.Common.Game.Items
{
    public class SurvivorEnergyPotionItem : BaseItem
    {
        public override bool OverridesTargetValidation {
            get { return true; }
        }

        public override ItemGroupTypes CooldownGroup
        {
            get { return ItemGroupTypes.Survivor_Stimulator; }
        }

        /// <summary>
        /// Treats param1 of the current level entry as a percentage, so a param1 of 30 gives 0.3;
        /// levels must have an entry at index level.
        /// </summary>
        public float speedModifier { get { return item.levels[level].param1 * 0.01f; } }

        public SurvivorEnergyPotionItem(ItemData data) : base(data)
        {
        }

        protected override BaseItemAbility GetAbility(PlayerObject carrier)
        {
            return carrier.PlayerAbilities.GetAbility<UseEnergyDrinkAbility>();
        }

        protected override ICell<bool> CreateTargetValidation(GameInstance target)
        {
            var p = (PlayerObject) target;
            return p.PlayerEffects.GetEffect<EnergyDrinkEffect>().active.Map(act=>!act);
        }

        protected override void ApplyInternal(PlayerObject target)
        {
            // Если маньяк рядом, прерываем его
            if (target.level.maniac.Distance(target) <= 5f)
            {
                target.level.InterruptManiacStream.Send();
            }
            // The callback writes speedModifier into the effect's speed cell, so a level with
            // param1 of 50 starts the effect with speed 0.5.
            target.PlayerEffects.StartEffect<EnergyDrinkEffect>(ef => { ef.speed.value = this.speedModifier; }, duration);
        }

    }

    public class EnergyDrink : SurvivorEnergyPotionItem
    {
        public EnergyDrink(ItemData data) : base(data) {}
    }

    public class Stimulator : SurvivorEnergyPotionItem
    {
        public Stimulator(ItemData data) : base(data) {}
    }
}
