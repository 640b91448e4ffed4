using System;
using System.Collections.Generic;
using System.Linq;
using GameCore.Common;
using GameCore.Common.Game;
using GameCore.Common.Game.Abilities;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.UI.Map;
using GameCore.UI.Map.Abilities;
using GameCore.UI.Map.Minimap;
using Game.Tests.Player;
using UnityEngine;
using Xunit;

namespace Game.Tests.MatchFlow
{
    /// <summary>
    /// The match screen's input, from the player's start: the floating ability buttons over the map's objects and
    /// the item slots of the bottom line are copies of the match's widget templates, pressed by their paths; a
    /// survivor out of play (caged) watches the others and switches between them.
    /// </summary>
    public class MatchScreenTests : IDisposable
    {
        const string AbilityButton = "UIMap/anchor/ObjectAbilityButton(Clone)/button";
        const string ItemButton = "UIMap/Items/Slot0/ObjectItemButton(Clone)/button";

        public void Dispose()
        {
            MatchSteps.Leave();
        }

        /// <summary>
        /// The first ability button shown is a generator's Repair: pressed, the player goes to that generator and
        /// repairs it, the button naming its ability while in reach; the counter shows the generators left. The
        /// first item slot holds the survivor's bandages: pressed, one is used, its count and cooldown show, and the
        /// backend is told. The repair done, its button hides once its completion tween has ended.
        /// </summary>
        [Fact]
        public void AbilityAndItemButtons_RepairTheGeneratorShownAndUseTheEquippedItem()
        {
            using (var player = MatchSteps.Boot())
            {
                MatchSteps.StartMatch(player);
                var me = LevelController.me;
                Assert.True(PlayerLoop.RunUntil(() => me.startTimer.value <= 0, 60f, 0.1f), "the start countdown has not ended");

                var button = player.Find(AbilityButton).transform.parent.GetComponent<UIAbilityButton>();
                var generator = Assert.IsType<Generator>(button.target);
                Assert.IsType<Repair>(button.ability);
                Assert.Equal("Ability_Repair", button.text.text);
                player.Click(AbilityButton);
                Assert.True(PlayerLoop.RunUntil(() => me.PlayerAbilities.CurrentAbility.value == button.ability && button.text.gameObject.activeInHierarchy, 30f, 0.1f),
                    "the player has not started the repair");
                Assert.True(PlayerLoop.RunUntil(() => button.status.Progress.value > 0f, 5f, 0.1f), "the repair has not progressed: " + button.status.Progress.value + " " + me.state.value + " " + me.PlayerAbilities.CurrentAbility.value + " " + generator.Distance(me));
                Assert.Equal(LevelController.level.generatorsLeft.value.ToString(), player.Find("UIMap/generatorCounter").GetComponent<UILabel>().text);

                var slot = player.Find(ItemButton).transform.parent.GetComponent<UIItemButton>();
                Assert.Equal("Bandage", slot.item.item.name);
                var count = slot.item.count.value;
                Assert.Equal(count.ToString(), slot.amount.text);
                player.Click(ItemButton);
                player.Tick(0.5f);
                Assert.Equal((count - 1).ToString(), slot.amount.text);
                Assert.True(slot.cooldownPanel.fillAmount > 0f, "no cooldown shows");
                Assert.Contains("\"itemId\": 1", player.Request("/newbie/useItem"));
                // Near its end, the repair is done: the button plays its completion and then follows its status again,
                // which hides it over the repaired generator.
                generator.repairProgress.value = 0.97f;
                Assert.True(PlayerLoop.RunUntil(() => generator.repaired.value, 10f, 0.1f), "the generator is not repaired");
                Assert.True(button.container.activeSelf);
                Assert.True(PlayerLoop.RunUntil(() => !button.container.activeSelf, 3f, 0.1f), "the done repair's button still shows");
            }
        }

        /// <summary>
        /// A survivor caged (having walked up to the maniac) while the others still play is out of play: the
        /// observer's eye shows, the joystick hides, and the switch buttons move the camera through the survivors
        /// still observable (each other one named in the status line) and to the maniac; once the caged player dies
        /// the match ends for it.
        /// </summary>
        [Fact]
        public void CagedSurvivor_WatchesTheOthersAndSwitchesBetweenThem()
        {
            using (var player = MatchSteps.Boot())
            {
                MatchSteps.StartMatch(player);
                var me = LevelController.me;
                // The player walks up to the maniac, to be caught while the others still play.
                var maniac = LevelController.level.players.First(p => p.playerData.role == Role.Maniac);
                var step = 0;
                Assert.True(PlayerLoop.RunUntil(() =>
                {
                    if (++step % 10 == 0 && me.CheckState(PlayerState.Normal, PlayerState.Wounded))
                        me.PlayerMovement.Input(maniac.position.value);
                    return !me.isActive.value || LevelController.gameResult != null;
                }, 900f, 0.1f), "the player is still in play");
                Assert.Null(LevelController.gameResult);
                if (me.state.value == PlayerState.Dead)
                {
                    // Stunned while the maniac caught the last of the others: the survivors have lost, nobody is
                    // left to watch and the player dies at once (the bots' play decides; rare).
                    Assert.True(LevelController.level.survivorsLoose.value);
                    return;
                }
                Assert.Equal(PlayerState.Locked, me.state.value);
                player.Tick(0.5f);
                Assert.True(UIMapBottomLine.inst.eyeObserver.activeInHierarchy, "the observer's eye does not show");
                Assert.False(UIMap.inst.joystick.gameObject.activeInHierarchy, "the joystick still shows");

                // Each switch shows the next survivor still observable (none left: the camera stays where it is).
                var camera = LevelController.instance.cameraController;
                var others = LevelController.level.players.Where(p => p.playerData.role == Role.Survivor && p.isObservable.value).ToList();
                var watched = new List<PlayerObject>();
                foreach (var _ in Enumerable.Range(0, 3))
                {
                    var before = camera.currentPlayer;
                    player.Click("UIMap/btnSwitchObserverChar");
                    player.Tick(0.2f);
                    var shown = camera.currentPlayer;
                    if (others.Count == 0 || others.Count == 1 && others[0] == me)
                    {
                        Assert.Same(before, shown);
                        continue;
                    }
                    Assert.Contains(shown.playerObject, others);
                    if (shown.playerObject != me)
                        Assert.Equal("Map_message_watchingThePlayer " + shown.playerData.username, player.Find("UIMap/labelStateLine").GetComponent<UILabel>().text);
                    watched.Add(shown.playerObject);
                }
                Assert.Equal(Math.Min(others.Count, 3), watched.Distinct().Count());
                player.Click("UIMap/btnSwitchManiac");
                player.Tick(0.2f);
                Assert.Equal(Role.Maniac, camera.currentPlayer.playerData.role);

                Assert.True(PlayerLoop.RunUntil(() => LevelController.gameResult != null, 300f, 0.1f), "the match has not ended");
                Assert.Equal(PlayerState.Dead, me.state.value);
            }
        }

        /// <summary>
        /// Two alerts on the minimap: the later event (a gate) shows first and the door second, and a move of the
        /// door's alert changes only the line that shows it.
        /// </summary>
        [Fact]
        public void Minimap_ShowsEachAlertOnItsOwnLine_AsTheAlertsMove()
        {
            using (var player = MatchSteps.Boot())
            {
                MatchSteps.StartMatch(player);
                var me = LevelController.me;
                var at = me.position.value;
                var door = new Cell<Point>(new Point(at.x + 10, at.y));
                me.notifications.Add(new MinimapNotification { minimapEvent = MinimapEvent.Door, distanceMode = MinimapDistanceMode.DistanceInUnits, position = door, tag = "Door", time = 30f });
                player.Tick(0.2f);
                me.notifications.Add(new MinimapNotification { minimapEvent = MinimapEvent.Gate, distanceMode = MinimapDistanceMode.DistanceInUnits, position = new Cell<Point>(new Point(at.x - 20, at.y)), tag = "Gate", time = 30f });
                player.Tick(0.2f);
                door.value = new Point(at.x + 12, at.y);

                var texts = UIMap.inst.GetComponent<UIMinimap>().texts;
                Assert.StartsWith("Gate(20 ", texts[0].text);
                Assert.StartsWith("Door(12 ", texts[1].text);
            }
        }

        /// <summary>
        /// An item its carrier holds from the match's start has no view on the ground: put down and taken again,
        /// the match goes on.
        /// </summary>
        [Fact]
        public void ItemCarriedFromTheStart_CanBePutDownAndTakenAgain()
        {
            using (var player = MatchSteps.Boot())
            {
                MatchSteps.StartMatch(player);
                var drop = LevelController.level.drops.First(d => d.Item != null && d.Item.carrier.value != null);
                var holder = drop.Item.carrier.value;
                drop.Item.SetCarrier(null, false);
                drop.Item.SetCarrier(holder, false);
                Assert.True(drop.collected.value);
            }
        }

        /// <summary>
        /// The quality level kept from before is applied as the map loads; the settings button then steps to the
        /// highest level, where the ground and the see-through renderer have their own shaders and the grass shows,
        /// and on to the lowest, with the ground's simple material, the opaque shader and no grass.
        /// </summary>
        [Fact]
        public void SettingsButton_StepsThroughTheQualityLevels()
        {
            using (var player = MatchSteps.Boot())
            {
                PlayerPrefs.SetInt("quality", 1);
                MatchSteps.StartMatch(player);
                var quality = UnityEngine.Object.FindObjectOfType<QualityController>();
                var ground = quality.Root.transform.Find("Ground").GetComponent<Renderer>();
                var glass = quality.Root.transform.Find("Glass").GetComponent<Renderer>();
                Assert.Same(quality.GroundSimpleMaterial, ground.sharedMaterial);

                player.Click("UIMap/btnSettings");
                Assert.Same(quality.groundShaders[0], ground.sharedMaterial.shader);
                Assert.Same(quality.TransparentShader, glass.sharedMaterial.shader);
                Assert.True(quality.grass.activeSelf);

                player.Click("UIMap/btnSettings");
                Assert.Same(quality.GroundSimpleMaterial, ground.sharedMaterial);
                Assert.Same(quality.OpaqueShader, glass.sharedMaterial.shader);
                Assert.False(quality.grass.activeSelf);
            }
        }
    }
}
