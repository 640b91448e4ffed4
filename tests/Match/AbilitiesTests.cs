using System.Collections.Generic;
using GameCore.Common.Game;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Net.Rest;
using GameSimulation.Core.Actions;
using Xunit;

namespace Game.Tests.Match
{
    /// <summary>
    /// Abilities on a small server level: two survivors, a maniac and a cage, on a clock the test
    /// moves by hand. The match tests share the config (Config.Inst), so they run one at a time.
    /// </summary>
    [Collection("Match")]
    public class AbilitiesTests
    {
        const int SurvivorId = 1;
        const int ManiacId = 101;

        public AbilitiesTests()
        {
            var config = new GameConfig();
            config.Characters[SurvivorId] = Character(GameConfig.Types.CharacterRole.Survivor,
                (CharacterPropertyEnum.heal, 2f), (CharacterPropertyEnum.free, 4f), (CharacterPropertyEnum.death_time, 60f));
            config.Characters[ManiacId] = Character(GameConfig.Types.CharacterRole.Maniac, (CharacterPropertyEnum.AttackCooldown, 1f));
            // The costs of the backend's config (the match keeps the first costs it reads).
            config.CharacterProperties[(int) CharacterPropertyEnum.free] = new GameConfig.Types.CharacterProperty { Name = "free", Cost = 20 };
            config.CharacterProperties[(int) CharacterPropertyEnum.heal] = new GameConfig.Types.CharacterProperty { Name = "heal", Cost = 20 };
            config.CharacterProperties[(int) CharacterPropertyEnum.heal_self] = new GameConfig.Types.CharacterProperty { Name = "heal_self", Cost = 30 };
            Config.Inst.OnSync(config);
        }

        static GameConfig.Types.Character Character(GameConfig.Types.CharacterRole role, params (CharacterPropertyEnum, float)[] properties)
        {
            var character = new GameConfig.Types.Character { Role = role, Ready = true };
            foreach (var (property, value) in properties) character.BasicProperties[(int) property] = value;
            return character;
        }

        static PlayerObject AddPlayer(Level level, int characterId, float x, float y)
        {
            var player = new PlayerObject { playerDataState = { value = new PlayerData { characterId = characterId, userId = level.players.Count + 1 } } };
            level.AddInstance(player);
            player.position.value = new Point(x, y);
            return player;
        }

        static Cage AddCage(Level level, float x, float y)
        {
            var cage = new Cage { spawnPoint = new SpawnData { type = SpawnType.Cage, position = new Point(x, y), anchorsRaw = new List<float>() } };
            level.AddInstance(cage);
            return cage;
        }

        [Fact]
        public void HealOfAWoundedSurvivorProgressesWithTheHealPropertyAndEndsDoneOnceHealed()
        {
            var level = new ServerLevel();
            var healer = AddPlayer(level, SurvivorId, 0, 0);
            var wounded = AddPlayer(level, SurvivorId, 1, 0);
            AddPlayer(level, ManiacId, 20, 20);
            level.InitAll();
            // Healed to the full progress, the survivor is no longer wounded (GameCore.InitSurvivor).
            wounded.healProgress.ListenUpdates(progress =>
            {
                if (progress >= 1) wounded.PlayerEffects.CancelEffect<WoundedEffect>();
            });
            wounded.PlayerEffects.StartEffect<WoundedEffect>();
            var done = new List<GameInstance>();
            healer.PlayerAbilities.AbilityDone.Listen((ability, target) => done.Add(target));

            var heal = healer.PlayerAbilities.GetAbility<Heal>();
            Assert.True(heal.GetAbilityTargetStatus(wounded).CanTrigger.value);
            heal.Trigger(wounded);
            Assert.Same(heal, healer.PlayerAbilities.CurrentAbility.value);
            Assert.Equal(PlayerActivity.Heal, healer.activity.value);
            Assert.True(level.LevelAbilities.IsTargetOfAbility<Heal>(wounded).value);

            // Heal 2 at a cost of 20: a tenth of the progress a second.
            level.Run(5f);
            Assert.InRange(wounded.healProgress.value, 0.45f, 0.55f);
            Assert.Equal(PlayerState.Wounded, wounded.state.value);

            level.Run(6f);
            Assert.Equal(PlayerState.Normal, wounded.state.value);
            Assert.Equal(new[] { (GameInstance) wounded }, done);
            Assert.Null(healer.PlayerAbilities.CurrentAbility.value);
            Assert.False(level.LevelAbilities.IsTargetOfAbility<Heal>(wounded).value);
        }

        [Fact]
        public void FreeFromACageEndsDoneWhenTheCageLetsItsSurvivorGo()
        {
            var level = new ServerLevel();
            var freer = AddPlayer(level, SurvivorId, 0, 0);
            var caged = AddPlayer(level, SurvivorId, 5, 5);
            AddPlayer(level, ManiacId, 20, 20);
            var cage = AddCage(level, 1, 0);
            // A bot, whom the server walks itself: locked, it stands at the cage, as its clients show it.
            caged.Bot.value = true;
            level.InitAll();
            caged.PlayerEffects.StartEffect<LockedEffect>();
            cage.Lock(caged);
            var done = new List<GameInstance>();
            freer.PlayerAbilities.AbilityDone.Listen((ability, target) => done.Add(target));

            // The caged survivor cannot free its own cage with the others' Free.
            Assert.False(caged.PlayerAbilities.GetAbility<Free>().GetAbilityTargetStatus(cage).CanTrigger.value);
            var free = freer.PlayerAbilities.GetAbility<Free>();
            Assert.True(free.GetAbilityTargetStatus(cage).CanTrigger.value);
            free.Trigger(cage);
            Assert.True(cage.opening.value);

            // Free 4 at a cost of 20: a fifth of the progress a second.
            level.Run(2.5f);
            Assert.InRange(cage.freeProgress.value, 0.4f, 0.6f);
            Assert.Same(caged, cage.LockedPlayer.value);
            Assert.Equal(cage.Position.value, caged.position.value);

            level.Run(3f);
            Assert.Null(cage.LockedPlayer.value);
            Assert.Null(caged.LockedInCage.value);
            Assert.Equal(new[] { (GameInstance) cage }, done);
            Assert.False(cage.opening.value);
        }

        [Fact]
        public void TheManiacsHitWoundsAHealthySurvivorWithinReachThenStunsTheWoundedOne()
        {
            var level = new ServerLevel();
            var survivor = AddPlayer(level, SurvivorId, 1, 0);
            var maniac = AddPlayer(level, ManiacId, 0, 0);
            level.InitAll();
            // The maniac's hits are resolved by HitAction (GameCore.InitManiac).
            maniac.hitStream.Listen(hitInfo => level.scheduler.StartCoroutine(HitAction.Process(hitInfo)));
            var results = new List<HitResultTypes>();
            maniac.successAttack.Listen(results.Add);

            // The hit starts by itself on the survivor within reach and lands after its wind-up.
            level.Run(0.5f);
            Assert.Equal(PlayerState.Wounded, survivor.state.value);
            Assert.Equal(new[] { HitResultTypes.SimpleHit }, results);

            // The next hit waits for the cooldown (AttackCooldown 1), then stuns the wounded survivor.
            level.Run(0.5f);
            Assert.Equal(PlayerState.Wounded, survivor.state.value);
            level.Run(1.5f);
            Assert.Equal(PlayerState.Stunned, survivor.state.value);
            Assert.Equal(new[] { HitResultTypes.SimpleHit, HitResultTypes.SimpleHit }, results);
        }
    }
}
