/*
 * Checks how timed effects, consumable items and skill levels change a player's properties on a
 * server level that the test moves forward with Run. The constructor syncs a small config into the
 * shared Config.Inst. It holds one survivor with speed 4, heal 1 and free 1, medicine 1 at level 1
 * and two skills, plus one maniac, limits for speed and heal, and the energy drink item. xunit
 * builds a new instance for each test, so this config is synced again before every one of them.
 * AddPlayer then places players, and each test calls InitAll before it reads any property.
 */
using GameCore.Common.Game;
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Items;
using GameCore.Common.Game.Skills;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.Tools;
using Xunit;

namespace Game.Tests.Match
{
    /// <summary>
    /// Effects, items and skills of players on a small server level whose clock the test moves by
    /// hand.
    /// </summary>
    [Collection("Match")]
    public class ItemsEffectsSkillsTests
    {
        const int SurvivorId = 1;
        const int ManiacId = 101;
        /// <summary>
        /// Key of the energy drink in config.Items, which ItemFactory.CreateItem reads back in the
        /// item test.
        /// </summary>
        const int EnergyDrinkId = 4;

        public ItemsEffectsSkillsTests()
        {
            var config = new GameConfig();
            var survivor = new GameConfig.Types.Character { Role = GameConfig.Types.CharacterRole.Survivor, Ready = true };
            survivor.BasicProperties[(int) CharacterPropertyEnum.speed] = 4f;
            survivor.BasicProperties[(int) CharacterPropertyEnum.heal] = 1f;
            survivor.BasicProperties[(int) CharacterPropertyEnum.free] = 1f;
            survivor.Levels[1] = new GameConfig.Types.Character.Types.CharacterLevel();
            survivor.Levels[1].Attributes[(int) CharacterAttributeEnum.SurvivorMedicine] = 1;
            // Skill 1 raises the medicine attribute by 2, skill 2 is the PerfectRescuer skill.
            survivor.Skills[1] = new GameConfig.Types.Character.Types.CharacterSkill { Id = 11, Type = (int) SkillType.CharacterAttribute, SubType = (int) CharacterAttributeEnum.SurvivorMedicine, Value = 2 };
            survivor.Skills[2] = new GameConfig.Types.Character.Types.CharacterSkill { Id = 12, Type = (int) SkillType.Damage, SubType = (int) CustomSkillTypes.PerfectRescuer, Value = 1 };
            config.Characters[SurvivorId] = survivor;
            config.Characters[ManiacId] = new GameConfig.Types.Character { Role = GameConfig.Types.CharacterRole.Maniac, Ready = true };
            // Speed is kept between 3 and 8, so the drink's raise from 4 to 6 is not clamped.
            config.CharacterProperties[(int) CharacterPropertyEnum.speed] = new GameConfig.Types.CharacterProperty { Name = "speed", Min = 3, Max = 8 };
            // Heal adds the SurvivorMedicine attribute times 0.5 to its basic 1 and is clamped to
            // 0.5..4. In the last test, 1 + (3 + 4) × 0.5 = 4.5 is cut to this max of 4.
            config.CharacterProperties[(int) CharacterPropertyEnum.heal] = new GameConfig.Types.CharacterProperty { Name = "heal", Attr = (int) CharacterAttributeEnum.SurvivorMedicine, Coef = 0.5f, Cost = 20, Min = 0.5f, Max = 4 };
            var energyDrink = new GameConfig.Types.Item { Name = "EnergyDrink", Role = GameConfig.Types.CharacterRole.Survivor, Ready = true };
            // The item test expects this level to end the effect after 5 seconds and the cooldown
            // after 10. It also expects speed 6 while the drink is active.
            energyDrink.Levels[1] = new GameConfig.Types.ItemLevel { Duration = 5, Cooldown = 10, Param1 = 50 };
            config.Items[EnergyDrinkId] = energyDrink;
            Config.Inst.OnSync(config);
        }

        static PlayerObject AddPlayer(Level level, int characterId, float x, int skillLevel = 0)
        {
            // userId is taken from level.players.Count before the add. skillLevel picks which of
            // the character's skills apply: 0 for the plain players and 2 for the skilled
            // survivor.
            var data = new PlayerData { characterId = characterId, userId = level.players.Count + 1, level = 1, skillLevel = skillLevel };
            var player = new PlayerObject { playerDataState = { value = data } };
            level.AddInstance(player);
            // The position is set after AddInstance; every test puts the maniac 30 units away.
            player.position.value = new Point(x, 0);
            return player;
        }

        [Fact]
        public void AMoveSpeedEffectSpeedsThePlayerUpAndEndsAfterItsDuration()
        {
            var level = new ServerLevel();
            var survivor = AddPlayer(level, SurvivorId, 0);
            AddPlayer(level, ManiacId, 30);
            level.InitAll();
            Assert.Equal(4f, survivor.PlayerProperties.speed.value, 3);

            // An effect of 0.5 for 2 seconds: the test expects 4 × 1.5 = 6, both in the property
            // and in the player's speed state.
            survivor.PlayerEffects.StartEffect<EnergyDrinkEffect>(ef => ef.speed.value = 0.5f, 2f);
            Assert.True(survivor.PlayerEffects.HasEffect<EnergyDrinkEffect>());
            Assert.Equal(6f, survivor.PlayerProperties.speed.value, 3);
            Assert.Equal(6f, survivor.speed.value, 3);

            level.Run(1f);
            // Halfway through the 2-second effect, progress is about 0.5; the range allows for
            // tick steps.
            Assert.InRange(survivor.PlayerEffects.EnergyDrinkEffect.progress.value, 0.45f, 0.55f);
            // 1 + 1.1 = 2.1 s passes the duration. The effect is then inactive, with progress held
            // at 1 and speed back to 4.
            level.Run(1.1f);
            Assert.False(survivor.PlayerEffects.EnergyDrinkEffect.active.value);
            Assert.Equal(1f, survivor.PlayerEffects.EnergyDrinkEffect.progress.value);
            Assert.Equal(4f, survivor.PlayerProperties.speed.value, 3);

            // A stunned survivor does not move, whatever its speed property.
            survivor.PlayerEffects.StartEffect<WoundedEffect>();
            // Stunned is added on top of Wounded, so the state shows Stunned and speed is 0.
            // Cancelling only the stun falls back to the still-running Wounded state with speed 4.
            survivor.PlayerEffects.StartEffect<StunnedEffect>();
            Assert.Equal(PlayerState.Stunned, survivor.state.value);
            Assert.Equal(0f, survivor.PlayerProperties.speed.value);
            survivor.PlayerEffects.CancelEffect<StunnedEffect>();
            Assert.Equal(PlayerState.Wounded, survivor.state.value);
            Assert.Equal(4f, survivor.PlayerProperties.speed.value, 3);
        }

        [Fact]
        public void AnItemUsedAppliesItsEffectThenWaitsForItsCooldownAndIsUsedUp()
        {
            var level = new ServerLevel();
            var survivor = AddPlayer(level, SurvivorId, 0);
            AddPlayer(level, ManiacId, 30);
            var item = ItemFactory.CreateItem(EnergyDrinkId);
            Assert.IsType<EnergyDrink>(item);
            item.level = 1;
            // The drop object carries the stack count of 2 that ConsumeItem lowers, with the item
            // itself as its entity.
            item.DropObject = new DropObject { count = { value = 2 }, entity = { value = item }, itemLevel = { value = 1 } };
            survivor.PlayerItems.AddItem(item, 0);
            level.InitAll();
            Assert.Same(item, survivor.PlayerItems.GetItem<EnergyDrink>());

            // The first use starts the drink's effect (speed 6), takes one from the stack and sets
            // the cooldown fraction to 1. A second use during the cooldown is refused.
            Assert.True(survivor.PlayerItems.ConsumeItem(typeof(EnergyDrink)));
            Assert.True(survivor.PlayerEffects.EnergyDrinkEffect.active.value);
            Assert.Equal(6f, survivor.PlayerProperties.speed.value, 3);
            Assert.Equal(1, item.count.value);
            Assert.Equal(1f, item.GetCooldown.value);
            Assert.False(survivor.PlayerItems.ConsumeItem(typeof(EnergyDrink)));

            // The drink lasts 5 seconds; the cooldown runs 10.
            level.Run(5.1f);
            Assert.False(survivor.PlayerEffects.EnergyDrinkEffect.active.value);
            // 5.1 of the 10 cooldown seconds have passed, which leaves about 0.49.
            Assert.InRange(item.GetCooldown.value, 0.45f, 0.55f);
            // 10.1 s in all, so the cooldown is over.
            level.Run(5f);
            Assert.Equal(0f, item.GetCooldown.value);

            // Using the last one empties the stack and removes the item from the player. Even
            // after a full cooldown it can't be used again.
            Assert.True(survivor.PlayerItems.ConsumeItem(typeof(EnergyDrink)));
            Assert.Equal(0, item.count.value);
            Assert.Null(survivor.PlayerItems.GetItem<EnergyDrink>());
            level.Run(10.1f);
            Assert.False(survivor.PlayerItems.ConsumeItem(typeof(EnergyDrink)));
        }

        [Fact]
        public void TheSkillsOfTheSkillLevelShowInTheProperties()
        {
            var level = new ServerLevel();
            var novice = AddPlayer(level, SurvivorId, 0);
            // Same character with skillLevel 2: both configured skills apply (the attribute skill
            // and PerfectRescuer). The novice at 0 has neither.
            var skilled = AddPlayer(level, SurvivorId, 1, skillLevel: 2);
            AddPlayer(level, ManiacId, 30);
            level.InitAll();

            // heal = 1 + medicine * 0.5: medicine 1 at level 1, 3 with the attribute skill.
            Assert.Equal(1.5f, novice.GetProperty(CharacterPropertyEnum.heal).value, 3);
            Assert.Equal(2.5f, skilled.GetProperty(CharacterPropertyEnum.heal).value, 3);
            // PerfectRescuer frees at once.
            Assert.Equal(1f, novice.GetProperty(CharacterPropertyEnum.free).value, 3);
            // PerfectRescuer lifts free from its basic 1 to 100000.
            Assert.Equal(100000f, skilled.GetProperty(CharacterPropertyEnum.free).value, 3);

            // A heal item's bonus to the attribute raises the heal, within the property's max.
            skilled.PlayerEffects.StartEffect<HealItemEffect>(ef => ef.healBonus.value = 4, 3f);
            Assert.Equal(4f, skilled.GetProperty(CharacterPropertyEnum.heal).value, 3);
            level.Run(3.1f);
            Assert.Equal(2.5f, skilled.GetProperty(CharacterPropertyEnum.heal).value, 3);
        }
    }
}
