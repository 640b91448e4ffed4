/*
 * Checks that a client Level rebuilds a server Level from protobuf messages and then follows it.
 * MakeServerLevel builds a server with a generator, a door and the level itself as instances.
 * Resend round-trips each message through its bytes, so the client sees only what the wire would
 * carry. The client must InitStates before Deserialize reads the start message; ApplyUpdate then
 * changes the matching instances by instanceId. The last test replays ability events on a client
 * whose local player owns the ability, using the shared match config.
 */
using System.Collections.Generic;
using GameCore.Common.Game;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Multiplayer;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Multiplayer;
using Google.Protobuf;
using Xunit;

namespace Game.Tests.Match
{
    /// <summary>
    /// A client Level built from what a server Level sends: the start message (event 1), then an
    /// update (event 2) with changed states and events.
    /// </summary>
    [Collection("Match")]
    public class LevelSyncTests
    {
        /// <summary>
        /// Spawn point for a map object with the given id, type and position, and empty rect and
        /// anchor lists.
        /// </summary>
        static SpawnData Spawn(string id, SpawnType type, float x, float y)
        {
            return new SpawnData { instanceId = id, type = type, position = new Point(x, y), rectRaw = new List<float>(), anchorsRaw = new List<float>() };
        }

        static Level MakeServerLevel(out Generator generator, out Door door)
        {
            var server = new Level();
            generator = new Generator { uniqueId = "generator-1", spawnPoint = Spawn("generator-1", SpawnType.Generator, 10, 12) };
            door = new Door { uniqueId = "door-1", spawnPoint = Spawn("door-1", SpawnType.Door, 20, 5) };
            server.AddInstance(generator);
            server.AddInstance(door);
            // The level adds itself as an instance, so its own states, the send rate among them,
            // go out with the start message.
            server.AddInstance(server);
            // This 20 is the value the client later reads back as ClientSendRateState.
            server.InitStates(20);
            return server;
        }

        /// <summary>
        /// Serializes the message and parses a fresh copy. The client therefore never shares
        /// objects with the server, and a field that does not survive the bytes would fail the
        /// asserts.
        /// </summary>
        static T Resend<T>(T message) where T : IMessage<T>, new()
        {
            var parsed = new T();
            parsed.MergeFrom(message.ToByteArray());
            return parsed;
        }

        [Fact]
        public void Deserialize_BuildsTheServersInstancesWithTheirIdsAndStates()
        {
            Generator generator;
            Door door;
            var server = MakeServerLevel(out generator, out door);
            generator.repairProgress.value = 1f;
            door.hp.value = 0.25f;

            var client = new Level();
            // The client starts at 0, which the start message replaces with the server's 20.
            client.InitStates(0);
            client.Deserialize(Resend(server.SerializeAll()));

            var clientGenerator = Assert.Single(client.generators);
            var clientDoor = Assert.Single(client.doors);
            Assert.Equal(generator.instanceId, clientGenerator.instanceId);
            Assert.Equal("generator-1", clientGenerator.uniqueId);
            Assert.Equal(1f, clientGenerator.repairProgress.value);
            Assert.Equal(door.instanceId, clientDoor.instanceId);
            Assert.Equal(0.25f, clientDoor.hp.value);
            Assert.Equal(server.instanceId, client.instanceId);
            Assert.Equal(20, client.ClientSendRateState.value);
            // GetTarget finds the client copy by the server's instanceId, since both sides keep
            // the same ids.
            Assert.Same(clientDoor, client.GetTarget(door.instanceId));
        }

        [Fact]
        public void ApplyUpdate_ChangesOnlyTheStatesSentAndPassesTheEvents()
        {
            Generator generator;
            Door door;
            var server = MakeServerLevel(out generator, out door);
            var client = new Level();
            client.InitStates(0);
            client.Deserialize(Resend(server.SerializeAll()));
            var clientGenerator = client.generators[0];
            var clientDoor = client.doors[0];
            var explosions = new List<bool>();
            clientGenerator.explodeStream.Listen(explosions.Add);

            // The result of this Serialize is dropped. The test expects it to take the door's
            // pending changes, so the door's entry in the update carries mask 0 (checked last).
            // The client door then keeps the hp 1 it got from the start message.
            door.Serialize();
            // After the start message, only the generator's repair progress changes.
            generator.repairProgress.value = 1f;
            var update = new UpdateStateMessage { Id = 1 };
            update.UpdatedObjects.Add(generator.Serialize());
            update.UpdatedObjects.Add(door.Serialize());
            // The explode event carries the generator's instanceId and notify true. The client
            // passes it to the listener on that generator's explodeStream.
            update.Events.Add(new ExplodeEvent { instanceId = generator.instanceId, notify = { value = true } }.Serialize());
            client.ApplyUpdate(Resend(update));

            Assert.Equal(1f, clientGenerator.repairProgress.value);
            Assert.Equal(1f, clientDoor.hp.value);
            Assert.Equal(new[] { true }, explosions);
            Assert.Equal(0, update.UpdatedObjects[1].Mask);
        }

        /// <summary>
        /// Wraps one event in an update with Id 1 and round-trips it like the server's messages.
        /// </summary>
        static UpdateStateMessage Update(GameEvent evnt)
        {
            var update = new UpdateStateMessage { Id = 1 };
            update.Events.Add(evnt.Serialize());
            return Resend(update);
        }

        /// <summary>
        /// The player's own ability on its client: the start it made comes back from the server and is not started
        /// again (its input would go out once more), but is when it rejoined while using it; the server's end ends
        /// it, and a start the server refused is cancelled, neither sending anything.
        /// </summary>
        [Fact]
        public void ThePlayersOwnAbility_StartsFromTheServerOnlyAfterARejoin_EndsWithTheServer_AndIsCancelledWhenRefused()
        {
            // Abilities read the match config, so it is synced before the player is built.
            Config.Inst.OnSync(MatchData.MakeConfig());
            var client = new Level();
            // isLocal marks this client's own player, whose ability starts the server echoes back.
            var me = new PlayerObject { isLocal = true, playerDataState = { value = new PlayerData { characterId = 1, userId = 1 } } };
            var generator = new Generator { uniqueId = "generator-1", spawnPoint = Spawn("generator-1", SpawnType.Generator, 1, 0) };
            client.AddInstance(me);
            client.AddInstance(generator);
            client.InitAll();
            var repair = me.PlayerAbilities.GetAbility<Repair>();

            var use = new UseAbilityEvent { instanceId = me.instanceId, abilityId = { value = repair.ability.id }, targetId = { value = generator.instanceId } };
            // Without reconnect the echoed start is ignored; with reconnect 1 the same event
            // starts Repair.
            client.ApplyUpdate(Update(use));
            Assert.Null(me.PlayerAbilities.CurrentAbility.value);
            use.reconnect.value = 1;
            client.ApplyUpdate(Update(use));
            Assert.Same(repair, me.PlayerAbilities.CurrentAbility.value);

            // An end with isDone true from the server clears the ability and leaves the player
            // idle.
            client.ApplyUpdate(Update(new EndAbilityEvent { instanceId = me.instanceId, abilityId = { value = repair.ability.id }, targetId = { value = generator.instanceId }, isDone = { value = true } }));
            Assert.Null(me.PlayerAbilities.CurrentAbility.value);
            Assert.Equal(PlayerActivity.Idle, me.activity.value);

            // A start made locally that the server then refuses is cancelled.
            repair.Trigger(generator);
            client.ApplyUpdate(Update(new StartAbilityFailedEvent { instanceId = me.instanceId }));
            Assert.Null(me.PlayerAbilities.CurrentAbility.value);
            var inputs = new List<byte>();
            // The recorded input codes are one move and two use-ability inputs; the server's end
            // and its refusal add none.
            me.PlayerRelay.SendInput((code, message, target, reliable) => inputs.Add(code));
            Assert.Equal(new[] { PlayerRelay.MoveInputCode, PlayerRelay.UseAbilityInputCode, PlayerRelay.UseAbilityInputCode }, inputs);
        }
    }
}
