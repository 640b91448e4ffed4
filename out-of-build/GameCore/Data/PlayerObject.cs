/*
 * Keeps the runtime state of one player on the map and exposes it through cells and event streams
 * that other code listens to. The state includes position and player state, effects, abilities,
 * skills, item slots, minimap notifications and footsteps. Effects drive many derived values: the
 * constructor recomputes stunned and cameraDistance whenever the effect list changes, and
 * GetModifier sums effect values for the named parameters read by speed, duration, scream chance
 * and reward code. Healing and freeing by other players go through HealByCharacter and
 * FreeByCharacter. These share UpdateValueWithRewardCalculation, which tracks each contributor's
 * share of the progress and turns the shares into completed or helped reward tallies. Step
 * advances timers and expires notifications and steps by the given delta.
 */
namespace GameCore.Data {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Config;
    using Common;
    using Common.Game.Abilities;
    using Common.Game.Effects;
    using Common.Game.Items;
    using Common.Game.Skills;
    using MapObjects;
    using Pools;
    using PluginsRoot.ZergRush;
    using Server.Game;
    using UI.Rewards;
    using UnityEngine;

    public class PlayerObject : IMapObject {
        /// <summary>
        /// Static reference read by FinishHealing and FinishSaving, which scale rewards by its
        /// modifiers and send experience to its expStream.
        /// </summary>
        public static PlayerObject ourPlayerObject;
        public bool isOurPlayerObject;
        private string uniqueID;
        public PlayerData state;
        public CharactersStorage.CharacterData data;

        public bool ready;
        public int deathCount;

        /// <summary>
        /// Objects with no entry count as not visible in GetVisible.
        /// </summary>
        public Dictionary<IMapObject, bool> visibility = new Dictionary<IMapObject, bool>();
        public List<BaseSkill> skills = new List<BaseSkill>();


        /// <summary>
        /// These two accumulate heal and free amounts; each time one reaches 0.01, a pain scream
        /// roll is made.
        /// </summary>
        public float healCheck;
        public float freeCheck;
        /// <summary>
        /// Step lowers both by delta with no floor, so they can go below zero.
        /// </summary>
        public float healBlocked;
        public float freeBlocked;
        public Cell<bool> moved = new BoolCell();
        public Cell<bool> stunned = new BoolCell();
        public List<BaseAbility> abilities = new List<BaseAbility>();
        public CellList<BaseEffect> effects = new CellList<BaseEffect>();
        /// <summary>
        /// The 3 is only the initial capacity; the list starts with no slots, and GetItem and
        /// HasEmptySlot scan whatever cells are added.
        /// </summary>
        public List<Cell<BaseItem>> slots = new List<Cell<BaseItem>>(3);
        public Stream<AbilityCheckResult> abilityStream = new Stream<AbilityCheckResult>();
        public Stream<BaseAbility> abilityStartStream = new Stream<BaseAbility>();
        public Stream<BaseAbility, float> abilityProgressDeltaStream = new Stream<BaseAbility, float>();
        public Stream<Scream> screamStream = new Stream<Scream>();
        public Stream<DamageType> damageStream = new Stream<DamageType>();
        public Stream<string> specialActionStream = new Stream<string>();
        public Stream<PlayerObject> hitStream = new Stream<PlayerObject>();
        public Stream<IMapObject> attackStream = new Stream<IMapObject>();
        public Stream<float> speedStream = new Stream<float>();
        public Stream<float> deathStream = new Stream<float>();
        public Stream<string, float> soundStream = new Stream<string, float>();
        public Stream<IMapObject, float> speedUpStream = new Stream<IMapObject, float>();
        public Stream<int, bool> expStream = new Stream<int, bool>();
        public Stream<float> recoverProgress = new Stream<float>();
        public Cell<float> abilitySpeed = new Cell<float>(0f);
        public float timeBeforeScreamPain;
        public float timeBeforeScreamFear;
        public float timeBeforeStartGame;

        /// <summary>
        /// HealByCharacter and FreeByCharacter set these to 0.3, and Step counts them down to 0
        /// only when isSurvival is true.
        /// </summary>
        public float timerHealSelf;
        public float timerHealByOther;
        public float timerTeleportation;

        public CellList<Step> steps = new CellList<Step>();
        public CellList<MinimapNotification> notifications = new CellList<MinimapNotification>();
        public Cell<bool> successAttack = new BoolCell();
        public Cell<float> cameraDistance = new Cell<float>(45);

        public Stream<int, int> notBaseItemStream = new Stream<int, int>();
        public Stream<string> messagesStream = new Stream<string>();
        public Stream<string> debugStream = new Stream<string>();
        /// <summary>
        /// SendNotification drops targets farther than notificationDistance or nearer than
        /// notificationNearDistance, and uses notificationTime when no lifetime is given.
        /// </summary>
        private static float notificationDistance = 200;
        private static float notificationNearDistance = 5;
        private static float notificationTime = 5;

        public PlayerObject() {
            effects.updateStream.Listen(_ => {
                // Recomputed on every change to the effect list, so stunned is true exactly while
                // any StunEffect is present.
                stunned.value = effects.OfType<StunEffect>().Any();
            });

            effects.updateStream.Listen(_ => {
                // Example: with no effects this stays 45; one effect giving 10 for
                // "cameraDistance" makes it 55.
                cameraDistance.value = GetModifier("cameraDistance", 45);
            });

            // Rolls each scream's success from its base chance times the modifier for
            // "<type>.chance", which starts at 1. Example: chance 0.4 and one effect adding 0.5
            // gives 0.4 * 1.5 = 0.6.
            screamStream.Listen(val => {
                var chance = val.chance*GetModifier(val.type + ".chance");
                val.success = GameLogic.random.RollWithChance(chance);
            });
        }

        public string GetUniqueID() {
            // Taken from the hash code on first request and cached, so later calls return the same
            // string.
            if (uniqueID == null)
                uniqueID = GetHashCode().ToString();
            return uniqueID;
        }

        public Point GetPosition() {
            return state.position.value;
        }

        public Point GetAnchor(PlayerObject player) {
            // Always returns Point.Empty, for any asking player.
            return Point.Empty;
        }

        public virtual float GetState() {
            return 1f;
        }

        public float Distance(IMapObject target) {
            return Distance(target.GetPosition());
        }

        public float Distance(Point target) {
            return GetPosition().Distance(target);
        }

        public float Direction(IMapObject target) {
            return Direction(target.GetPosition());
        }

        public float Direction(Point target) {
            return GetPosition().Direction(target);
        }

        /// <summary>
        /// Returns true if the current player state equals any listed value; an empty list gives
        /// false.
        /// </summary>
        public bool CheckState(params PlayerState[] parameters) {
            var curState = state.state.value;
            for (int i = 0, length = parameters.Length; i < length; i++) {
                if (parameters[i] == curState) {
                    return true;
                }
            }
            return false;
        }

        public bool CheckState(List<PlayerState> parameters) {
            var curState = state.state.value;
            for (int i = 0, length = parameters.Count; i < length; i++) {
                if (parameters[i] == curState) {
                    return true;
                }
            }
            return false;
        }

        public float speedMultiplier {
            get {
                // Casts the state enum to an index into the level's state table. The result is
                // that state's base speed plus the effect values for "<name>.speed". Example:
                // speed 1 and an effect of -0.3 gives 0.7.
                var stateData = GameLogic.levelData.states.states[(int)state.state.value];
                return GetModifier(stateData.name + ".speed", stateData.speed);
            }
        }

        public float durationMultilpier {
            get {
                var stateData = GameLogic.levelData.states.states[(int) state.state.value];
                // Unlike speedMultiplier, the duration is scaled rather than added to: duration *
                // (1 + sum of "<name>.duration"). Example: duration 2 and an effect of 0.5 gives
                // 3.
                return stateData.duration*GetModifier(stateData.name + ".duration");
            }
        }

        public void SetVisible(IMapObject obj, bool visible) {
            visibility[obj] = visible;
        }

        public bool GetVisible(IMapObject obj) {
            // A null object or one with no entry gives false rather than an exception.
            return obj != null && visibility.ContainsKey(obj) && visibility[obj];
        }

        /// <summary>
        /// Returns the first skill in list order that is a T or a subclass of it, or null.
        /// </summary>
        public T GetSkill<T>() where T : BaseSkill {
            for (int i = 0; i < skills.Count; i++) {
                var skill = skills[i] as T;
                if (skill != null) {
                    return skill;
                }
            }
            return null;
        }

        /// <summary>
        /// When active is true, inactive matches are skipped and the first busy T is returned; null
        /// if none qualifies.
        /// </summary>
        public T GetAbility<T>(bool active = false) where T : BaseAbility {
            for (int i = 0; i < abilities.Count; i++) {
                var ability = abilities[i] as T;
                if (ability != null) {
                    if (!active || ability.busy) {
                        return ability;
                    }
                }
            }
            return null;
        }

        public bool isBusy {
            get { return abilities.Any(abil => abil.busy); }
        }

        public void CancelAllAbilities() {
            for (int i = 0; i < abilities.Count; i++) {
                abilities[i].Cancel();
            }
        }

        public bool HasEffect<T>() where T : BaseEffect {
            for (int i = 0; i < effects.Count; i++) {
                if (effects[i] is T) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts at baseValue and adds each effect's value for the parameter. For effects whose
        /// isMultiplicative is false, only the strongest effect of each concrete type counts in
        /// full: the first adds its value and is recorded, and later ones add only what exceeds the
        /// recorded value. Example: base 1 with two effects of one type giving 0.2 then 0.5 returns
        /// 1 + 0.2 + 0.3 = 1.5. Multiplicative effects are never recorded, so each adds its full
        /// value.
        /// </summary>
        public float GetModifier(string parameter, float baseValue = 1f) {
            var value = baseValue;
            var dict = new Dictionary<Type, float>();
            for (int i = 0; i < effects.Count; i++) {
                var key = effects[i].GetType();
                var cur = effects[i].GetValue(parameter);
                if (!dict.ContainsKey(key)) {
                    value += cur;
                    if (!effects[i].isMultiplicative) {
                        dict.Add(key, cur);
                    }
                }
                else if (dict[key] < cur) {
                    value += cur - dict[key];
                    dict[key] = cur;
                }
            }
            return value;
        }

        public T GetItem<T>(bool checkActiveState = false) where T : BaseItem {
            for (int i = 0; i < slots.Count; i++) {
                var slot = slots[i];
                var item = slot.value as T;
                if (item != null) {
                    // With checkActiveState set, inactive items are passed over and the scan
                    // continues to later slots.
                    if (checkActiveState) {
                        if (item.active.value) {
                            return item;
                        }   
                    }
                    else {
                        return item;
                    }
                }
            }
            return null;
        }

        public bool HasEmptySlot() {
            for (int i = 0; i < slots.Count; i++) {
                var tempItem = slots[i].value;
                
                // Returns true at the first slot whose cell holds null; with no slots the result
                // is false.
                if (tempItem == null) {
                    return true;
                }
            }
            return false;
        }

        public bool isRecovering {
            get {
                return state.recovery.value > 0;
            }
        }

        public void SpeedUp(IMapObject target, float delta) {
            // Deltas at or near zero are dropped, so the default visualDelta of 0 in the heal and
            // free methods sends nothing.
            if (Mathf.Abs(delta) > float.Epsilon) {
                speedUpStream.Send(target, delta);
            }
        }

        /// <summary>
        /// Expects data to be set first. Each ability id in data.abilities is turned into an
        /// ability through the factory and registered with AbilityProcessor.
        /// </summary>
        public void Init() {
            data.abilities.ForEach(id => {
                var ability = AbilityFactory.CreateAbility((CharactersStorage.GetAbility(id)));
                AbilityProcessor.AddAbility(this, ability);
            });
        }

        public void SendNotification(MinimapNotification notification, float time = 0, float distance = 0) {
            if (notification == null) {
                return;
            }

            // A time or distance of zero or below selects the class default.
            if (distance <= 0) {
                distance = notificationDistance;
            }

            // Keeps only targets inside a ring around this player. Example: with the default of
            // 200, a target 150 away passes, while one 3 away is dropped as too near.
            if (notification.target.Distance(this) > distance ||
                notification.target.Distance(this) < notificationNearDistance) {
                return;
            }

            if (time <= 0) {
                time = notificationTime;
            }
            notification.time = time;
            notification.position = notification.target.GetPosition();
            // When an entry already exists with the same event and target, its position and time
            // are refreshed instead, and the passed object is not added.
            var oldNotification = notifications.FirstOrDefault(not => not.minimapEvent == notification.minimapEvent && not.target == notification.target);
            if (oldNotification != null) {
                oldNotification.position = notification.position;
                oldNotification.time = notification.time;
            }
            else {
                notifications.Add(notification);
            }
        }

        public void AddStep(Step step) {
            steps.Add(step);
        }

        /// <summary>
        /// Moves the shared progress valueCell by div on behalf of playerObject and keeps each
        /// contributor's share in dictProgress. When positive input completes the progress, every
        /// contributor is credited in dictCompleted or dictHalped. Negative input shrinks all
        /// shares in proportion. A div of zero changes nothing.
        /// </summary>
        public static void UpdateValueWithRewardCalculation(
            Dictionary<PlayerObject, int> dictCompleted,
            Dictionary<PlayerObject, int> dictHalped,
            Dictionary<PlayerObject, float> dictProgress,
            FloatCell valueCell,
            float div,
            PlayerObject playerObject) {

            if (div > 0 && valueCell.value < 1) {
                var flag = false;
                // Example: value 0.9 and div 0.3 trims div to 0.1 and sets flag; the cell itself
                // is set to 1 only after the shares are credited.
                if (valueCell.value + div >= 1) {
                    div = 1 - valueCell.value;
                    flag = true;
                }
                else
                {
                    valueCell.value += div;
                }

                if (dictProgress.ContainsKey(playerObject)) {
                    dictProgress[playerObject] += div;
                } else {
                    dictProgress.Add(playerObject, div);
                }

                // Example: shares A 0.6 and B 0.4 give A one completion and add 40 to B's helped
                // total. The percent is truncated, so 0.405 adds 40.
                if (flag) {
                    if (dictProgress.Count > 0) {
                        foreach (var key in dictProgress.Keys.ToList()) {
                            if (dictProgress[key] > 0.5f) {
                                if (dictCompleted.ContainsKey(key)) {
                                    dictCompleted[key] += 1;
                                } else {
                                    dictCompleted.Add(key, 1);
                                }
                            } else {
                                if (dictHalped.ContainsKey(key)) {
                                    dictHalped[key] += (int)(dictProgress[key] * 100);
                                } else {
                                    dictHalped.Add(key, (int)(dictProgress[key] * 100));
                                }
                            }
                        }
                    }
                    // The shares are kept after completion; ResetCalculationHeal and
                    // ResetCalculationFree clear them.
                    valueCell.value = 1;
                }
            }

            if (div < 0 && valueCell.value >= 0) {
                // Reaching zero wipes every contributor's share.
                if (valueCell.value + div <= 0) {
                    valueCell.value = 0;
                    dictProgress.Clear();
                } else {
                    var oldValue = valueCell.value;
                    valueCell.value += div;

                    if (dictProgress.Count > 0) {
                        // The keys are copied with ToList because the loop writes back into
                        // dictProgress while going through them.
                        foreach (var key in dictProgress.Keys.ToList()) {
                            // Keeps each share in the same proportion to the progress. Example:
                            // old value 0.5 and div -0.1 give 0.4, so a share of 0.3 becomes 0.3 *
                            // 0.4 / 0.5 = 0.24.
                            dictProgress[key] = (dictProgress[key] * valueCell.value) / oldValue;
                        }
                    }
                }
            }
        }

        public void HealByCharacter(PlayerObject playerObject, float value, float visualDelta = 0f) {
            // Healing oneself only clamps progress to 0..1, with no reward tracking and no
            // FinishHealing.
            if (playerObject == this) {
                timerHealSelf = 0.3f;
                healProgress.value = Mathf.Clamp(healProgress.value + value, 0, 1);
                if (healProgress.value > 1)
                {
                    healProgress.value = 1;
                }
            } else
            {
                timerHealByOther = 0.3f;

                // Healing by another player is counted toward rewards only while progress is below
                // 1. Only positive amounts add heal experience progress for the healer.
                if (healProgress.value < 1) {
                    PlayerRewardFinishing.UpdateState(playerObject, this);

                    UpdateValueWithRewardCalculation(
                       RewardsController.dictionaryRewardHealComplete,
                       RewardsController.dictionaryRewardHealHelped,
                       dictionaryOfHealing,
                       healProgress,
                       value,
                       playerObject);

                    if (value > 0)
                        PlayerAddRewardHeal(playerObject, value);
                }

                // FinishHealing runs on every call from another player while progress is at 1.
                if (healProgress.value >= 1)
                {
                    FinishHealing();
                }
            }

            playerObject.SpeedUp(this, visualDelta);

            // At most one 0.01 chunk is used per call. Example: a single value of 0.05 makes one
            // roll and leaves 0.04 for later calls. Each roll has a chance of 0.01 times the
            // healer's "healOtherPain.chance" modifier, which is 1% with no effects, and the
            // scream is raised on this player.
            healCheck += value;
            if (healCheck >= 0.01f) {
                healCheck -= 0.01f;
                HealSpeedUpCheck(playerObject, 0.01f * playerObject.GetModifier("healOtherPain.chance"));
            }
        }

        public void HealSpeedUpCheck(PlayerObject player, float probability) {
            if (GameLogic.random.RollWithChance(probability)) {
                ActionManager.Do (this, ActionManager.PlayerAction.Scream, new Scream(this, Scream.PAIN));
            }
        }

        public void FreeByCharacter(PlayerObject playerObject, float value, float visualDelta = 0f) {

            if (playerObject == this) {
                timerHealSelf = 0.3f;
                freeProgress.value = Mathf.Clamp(freeProgress.value + value, 0, 1);
                if (freeProgress.value > 1) {
                    freeProgress.value = 1;
                }
                // Freeing oneself also sets freeActivityTimer to 0.25.
                freeActivityTimer.value = 0.25f;
            } else {
                timerHealByOther = 0.3f;
                if (freeProgress.value < 1) {

                    PlayerRewardFinishing.UpdateState(playerObject, this);

                    UpdateValueWithRewardCalculation(
                       RewardsController.dictionaryRewardFreeComplete,
                       RewardsController.dictionaryRewardFreeHelped,
                       dictionaryOfFree,
                       freeProgress,
                       value,
                       playerObject);

                    if (value > 0f) {
                        PlayerAddRewardSave(playerObject, value);
                    }
                }

                if (freeProgress.value >= 1) {
                    FinishSaving();
                }
            }
            playerObject.SpeedUp(this, visualDelta);

            freeCheck += value;
            if (freeCheck >= 0.01f) {
                freeCheck -= 0.01f;
                // Same chunking as healing, but the roll uses the freeing player's "pain.chance"
                // modifier.
                FreeSpeedUpCheck(playerObject, 0.01f * playerObject.GetModifier("pain.chance"));
            }
        }

        public void FreeSpeedUpCheck (PlayerObject player, float probability) {
            if (GameLogic.random.RollWithChance(probability)) {
                ActionManager.Do (this, ActionManager.PlayerAction.Scream, new Scream(this, Scream.PAIN));
            }
        }

        /// <summary>
        /// Resets progress to 0 and drops all contributor shares, since completion itself leaves
        /// the shares in place.
        /// </summary>
        public void ResetCalculationHeal()
        {
            healProgress.value = 0;
            dictionaryOfHealing.Clear();
        }

        public void ResetCalculationFree()
        {
            freeProgress.value = 0;
            dictionaryOfFree.Clear();
        }

        public void Step(float delta, bool isSurvival) {

            if (timeBeforeStartGame > 0) {
                timeBeforeStartGame -= delta;
                if (timeBeforeStartGame < 0) {
                    timeBeforeStartGame = 0;
                }
            }
            // Decays the part above 1 by 0.05 per unit of delta and never lets the value go below
            // 1. Example: 1.5 with delta 1 gives 1 + (1.5 - 1 - 0.05) = 1.45, and any value below
            // 1 snaps to 1.
            abilitySpeed.value = 1 + Mathf.Max(abilitySpeed.value - 1 - delta * 0.05f, 0);
            healBlocked -= delta;
            freeBlocked -= delta;
            for (int i = 0; i < notifications.Count; ++i) {
                var notification = notifications[i];
                var dist = notification.position.Distance(GetPosition());
                // Coming within the near distance of a notification's position zeroes its delay
                // and time, so it is removed in this same pass.
                if (dist < notificationNearDistance) {
                    notification.delay = 0;
                    notification.time = 0;
                }
                // The delay counts down first, then the lifetime, then the entry is removed.
                // Decrementing i after a removal keeps the next entry from being skipped.
                if (notification.delay > 0) {
                    notification.delay -= delta;
                }
                else if (notification.time > 0) {
                    notification.time -= delta;
                }
                else {
                    notifications.Remove(notification);
                    --i;
                }
            }
            for (int i = 0; i < steps.Count; ++i) {
                var step = steps[i];
                step.time -= delta;
                // A step expires only once its time drops below zero, not when it reaches exactly
                // zero.
                if (step.time < 0) {
                    steps.Remove(step);
                    --i;
                }
            }

            // These timers run down only in survival mode; outside it they keep their values.
            if (isSurvival) {
                if (timerHealSelf > 0) {
                    timerHealSelf -= delta;
                    if (timerHealSelf < 0) {
                        timerHealSelf = 0;
                    }
                }

                if (timerHealByOther > 0) {
                    timerHealByOther -= delta;
                    if (timerHealByOther < 0) {
                        timerHealByOther = 0;
                    }
                }
                
                if (timerTeleportation > 0) {
                    timerTeleportation -= delta;
                    if (timerTeleportation < 0) {
                        timerTeleportation = 0;
                    }
                }
            }
        }
        
        private void FinishHealing()
        {
            // The local player is credited only when this is another player's object and
            // PlayerRewardFinishing.CheckState accepts the pair. The value from GetRewardValue(50,
            // this) is scaled by the local player's "heal.exp" modifier and rounded, then added to
            // the survival totals and sent to that player's expStream.
            var value = PlayerRewardFinishing.GetRewardValue(50, this);
            if (!isOurPlayerObject && PlayerRewardFinishing.CheckState(ourPlayerObject, this)) {
                value = Mathf.RoundToInt(value * ourPlayerObject.GetModifier("heal.exp"));
                RewardsController.survivalPlayersHealed++;
                RewardsController.survivalExpGained += value;
                ourPlayerObject.expStream.Send(value, true);
            }
        }

        /// <summary>
        /// Self-healing earns nothing. The reward is scaled by the healer's "heal.exp" modifier and
        /// then by 100, and it goes into a per-healer progress record that is created on first use.
        /// Example: 0.02 with a modifier of 1.5 gives AddReward(3).
        /// </summary>
        private void PlayerAddRewardHeal(PlayerObject carrier, float reward) {
            if (this == carrier) return;
            reward *= carrier.GetModifier("heal.exp");

            if (!dictionaryOfProgressHeal.ContainsKey(carrier)) {
                dictionaryOfProgressHeal.Add(carrier, new PlayerRewardProgress(carrier));
            }

            dictionaryOfProgressHeal[carrier].AddReward(reward*100);
        }

        private void FinishSaving ()
        {
            // Mirrors FinishHealing, using the local player's "free.exp" modifier and the
            // saved-players counter.
            var value = PlayerRewardFinishing.GetRewardValue(50, this);
            if (!isOurPlayerObject && PlayerRewardFinishing.CheckState(ourPlayerObject, this)) {
                value = Mathf.RoundToInt(value * ourPlayerObject.GetModifier("free.exp"));
                RewardsController.survivalPlayersSaved++;
                RewardsController.survivalExpGained += value;
                ourPlayerObject.expStream.Send(value, true);
            }
        }

        private void PlayerAddRewardSave(PlayerObject carrier, float reward) {
            // Mirrors PlayerAddRewardHeal, using the freeing player's "free.exp" modifier and the
            // save progress map.
            if (this == carrier) return;
            reward *= carrier.GetModifier("free.exp");
            
            if (!dictionaryOfProgressSave.ContainsKey(carrier)) {
                dictionaryOfProgressSave.Add(carrier, new PlayerRewardProgress(carrier));
            }
            
            dictionaryOfProgressSave[carrier].AddReward(reward*100);
        }

        public void PlayerHealSaveUpdate()
        {
            // Passes both per-carrier reward maps to PlayerRewardProgress.Check, the heal map
            // first.
            PlayerRewardProgress.Check(dictionaryOfProgressHeal);
            PlayerRewardProgress.Check(dictionaryOfProgressSave);
        }

        /// <summary>
        /// Per-contributor shares of healProgress and freeProgress, kept by
        /// UpdateValueWithRewardCalculation.
        /// </summary>
        private Dictionary<PlayerObject, float> dictionaryOfHealing = new Dictionary<PlayerObject, float>();

        private Dictionary<PlayerObject, float> dictionaryOfFree = new Dictionary<PlayerObject, float>();

        /// <summary>
        /// Experience progress per healing or freeing player, filled by PlayerAddRewardHeal and
        /// PlayerAddRewardSave.
        /// </summary>
        private Dictionary<PlayerObject, PlayerRewardProgress> dictionaryOfProgressHeal = new Dictionary<PlayerObject, PlayerRewardProgress>();
        private Dictionary<PlayerObject, PlayerRewardProgress> dictionaryOfProgressSave = new Dictionary<PlayerObject, PlayerRewardProgress>();

        /// <summary>
        /// Heal and free progress run from 0 to 1, and reaching 1 counts as finished.
        /// </summary>
        public FloatCell healProgress = new FloatCell();
        public FloatCell freeProgress = new FloatCell();
        public FloatCell freeActivityTimer = new FloatCell();
        public FloatCell teleportProgress = new FloatCell();
        public FloatCell deathProgress = new FloatCell();
    }
}
