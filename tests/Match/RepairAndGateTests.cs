/*
 * Plays out repairs and a gate opening on a server level through the players' Repair and OpenGate
 * abilities, moving time forward with Level.Run. The constructor syncs the match config, and the
 * helpers add players and map objects before InitAll. The tests follow the order the level keeps.
 * Generators are repaired until generatorsLeft reaches 0, and then the power comes on. After that,
 * repairs turn inactive and the gate can be opened. A repairer left alone on a generator goes at
 * single speed.
 */
using System.Collections.Generic;
using GameCore.Common.Game;
using GameCore.Common.Game.Abilities;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Net.Rest;
using Xunit;

namespace Game.Tests.Match
{
    /// <summary>
    /// Repairs and the gate on a small server level: two survivors, a maniac far off, two
    /// generators, a gate and two exits, with the match's config (repair and open_gate 1 at a cost
    /// of 20: a twentieth of the progress a second).
    /// </summary>
    [Collection("Match")]
    public class RepairAndGateTests
    {
        const int SurvivorId = 1;
        const int ManiacId = 101;

        public RepairAndGateTests()
        {
            Config.Inst.OnSync(MatchData.MakeConfig());
        }

        /// <summary>
        /// userId comes from the player count before the add.
        /// </summary>
        static PlayerObject AddPlayer(Level level, int characterId, float x, float y)
        {
            var player = new PlayerObject { playerDataState = { value = new PlayerData { characterId = characterId, userId = level.players.Count + 1 } } };
            level.AddInstance(player);
            player.position.value = new Point(x, y);
            return player;
        }

        /// <summary>
        /// Map objects get only a spawn type, a position and an empty anchor list; no ids are set
        /// here.
        /// </summary>
        static T AddObject<T>(Level level, SpawnType type, float x, float y) where T : GameInstance, new()
        {
            var instance = new T { spawnPoint = new SpawnData { type = type, position = new Point(x, y), anchorsRaw = new List<float>() } };
            level.AddInstance(instance);
            return instance;
        }

        [Fact]
        public void RepairsTurnThePowerOnThenTheGateOpensOnlyWithPower()
        {
            var level = new ServerLevel();
            var first = AddPlayer(level, SurvivorId, 0, 0);
            var second = AddPlayer(level, SurvivorId, 10, 0);
            AddPlayer(level, ManiacId, 40, 40);
            var generator1 = AddObject<Generator>(level, SpawnType.Generator, 1, 0);
            var generator2 = AddObject<Generator>(level, SpawnType.Generator, 11, 0);
            var gate = AddObject<Gate>(level, SpawnType.Gate, 0, 1);
            AddObject<Exit>(level, SpawnType.Exit, 30, 30);
            // This exit lies 2 units from the gate and the other about 41 away; the gate is
            // expected to pick this one.
            var nearExit = AddObject<Exit>(level, SpawnType.Exit, 0, 3);
            level.InitAll();

            // As many generators to repair as there are survivors; no opening without power.
            Assert.Equal(2, level.generatorsLeft.value);
            Assert.False(level.powerOn.value);
            var openGate = first.PlayerAbilities.GetAbility<OpenGate>();
            Assert.False(openGate.IsActive.value);
            Assert.False(openGate.GetAbilityTargetStatus(gate).CanTrigger.value);

            var repair1 = first.PlayerAbilities.GetAbility<Repair>();
            var repair2 = second.PlayerAbilities.GetAbility<Repair>();
            // The survivor at (0,0) is one unit from generator1 and can start on it.
            Assert.True(repair1.GetAbilityTargetStatus(generator1).CanTrigger.value);
            // Each survivor repairs its own generator, so both finish together.
            repair1.Trigger(generator1);
            repair2.Trigger(generator2);
            Assert.Equal(PlayerActivity.Repair, first.activity.value);

            // At a twentieth per second, 10 s gives 0.5.
            level.Run(10f);
            Assert.InRange(generator1.repairProgress.value, 0.45f, 0.55f);
            Assert.False(generator1.repaired.value);
            Assert.False(level.powerOn.value);

            // 21 s in all passes the 20 s a repair takes. Both generators finish, generatorsLeft
            // reaches 0 and the power comes on.
            level.Run(11f);
            Assert.True(generator1.repaired.value);
            Assert.True(generator2.repaired.value);
            Assert.Equal(0, level.generatorsLeft.value);
            Assert.True(level.powerOn.value);
            // Finishing the repair clears the survivor's current ability.
            Assert.Null(first.PlayerAbilities.CurrentAbility.value);
            // With the power on, repairs end and the gate can be opened.
            Assert.False(repair1.IsActive.value);
            Assert.True(openGate.IsActive.value);
            Assert.True(openGate.GetAbilityTargetStatus(gate).CanTrigger.value);

            // Opening runs at the same rate as repairing: 0.5 at 10 s and opened at 21 s.
            openGate.Trigger(gate);
            Assert.Equal(PlayerActivity.Open, first.activity.value);
            Assert.True(gate.opening.value);
            level.Run(10f);
            Assert.InRange(gate.openProgress.value, 0.45f, 0.55f);
            Assert.False(gate.opened.value);

            level.Run(11f);
            Assert.True(gate.opened.value);
            Assert.False(gate.opening.value);
            Assert.Null(first.PlayerAbilities.CurrentAbility.value);
            // An opened gate can't be triggered again.
            Assert.False(openGate.GetAbilityTargetStatus(gate).CanTrigger.value);
            Assert.Same(nearExit, gate.Exit);
        }

        [Fact]
        public void ARepairerLeftAlone_RepairsAtFullPower()
        {
            var level = new ServerLevel();
            var first = AddPlayer(level, SurvivorId, 0, 0);
            var second = AddPlayer(level, SurvivorId, 2, 0);
            AddPlayer(level, ManiacId, 40, 40);
            var generator = AddObject<Generator>(level, SpawnType.Generator, 1, 0);
            AddObject<Generator>(level, SpawnType.Generator, 11, 0);
            level.InitAll();
            var repair1 = first.PlayerAbilities.GetAbility<Repair>();
            repair1.Trigger(generator);
            // Two survivors work on one generator for the first 2 s.
            second.PlayerAbilities.GetAbility<Repair>().Trigger(generator);
            Assert.Equal(PlayerActivity.Repair, second.activity.value);

            level.Run(2f);
            // Cancelling the first repairer leaves the second one alone on the generator.
            repair1.Cancel();
            var before = generator.repairProgress.value;
            level.Run(4f);

            // 4 s alone at a twentieth per second adds 0.2, the full rate of a single repairer.
            Assert.InRange(generator.repairProgress.value - before, 0.19f, 0.21f);
        }
    }
}
