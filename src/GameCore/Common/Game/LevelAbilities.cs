/*
 * Builds, for each caster among a level's objects, a reactive cell per reachable target that holds
 * the caster's current ability while it is aimed at that target. It also derives per-target flags
 * telling whether an ability of a given type is being applied. The constructor fills the
 * caster-to-target table once from the object list, GetAbility reads it, and IsTargetOfAbility
 * lazily merges all casters' cells for one target and caches the result by type. Dispose tears
 * down every cell, the child update graph and both event streams, after which the lookups can no
 * longer be used.
 */
using System;
using System.Collections.Generic;
using GameCore.Common.Game.Abilities;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Multiplayer;
using ZergRush;
using ZergRush.CodeGen;
using ZergRush.ReactiveCore;

namespace GameCore.Common.Game
{
    public class LevelAbilities : IDisposable
{
    #region Updates

    /// <summary>
    /// Child graph of the optional parent graph passed to the constructor; owned here and disposed
    /// in Dispose.
    /// </summary>
    public CellsGraph UpdateGraph { get; private set; }

    #endregion

    #region Utils

    /// <summary>
    /// Получение способности по носителю и его цели
    /// </summary>
    /// <param name="caster">Носитель</param>
    /// <param name="target">Цель</param>
    /// <returns>Stream со способностью по носителю</returns>
    public ICell<BaseAbility> GetAbility(PlayerObject caster, GameInstance target)
    {
        // The indexer throws KeyNotFoundException for a caster that was not a PlayerObject with
        // non-null PlayerAbilities at construction, and after Dispose the table is null.
        var abilities = _abilities[caster];

        // Null means no ability of the caster lists this target; a returned cell may itself hold
        // null while the caster is idle, moving into position or aiming elsewhere.
        return abilities.ContainsKey(target) ? abilities[target] : null;
    }

    /// <summary>
    /// Определяет на каком объекте используется способность
    /// </summary>
    /// <typeparam name="TAbility">Тип способности</typeparam>
    /// <param name="instance">Объект цели</param>
    /// <returns>Поток результата операции</returns>
    public ICell<bool> IsTargetOfAbility<TAbility>(GameInstance instance) where TAbility : BaseAbility
    {
        return IsTargetOfAbility(typeof (TAbility), instance);
    }

    /// <summary>
    /// The result is cached per instance and type, so repeated calls return the same cell, and
    /// casters are collected only on the first call for a pair.
    /// </summary>
    public ICell<bool> IsTargetOfAbility(Type abilityType, GameInstance instance)
    {
        if (!_ofWhichAbilityTarget.ContainsKey(instance))
        {
            _ofWhichAbilityTarget.Add(instance, new Dictionary<Type, ICell<bool>>());
        }

        if (!_ofWhichAbilityTarget[instance].ContainsKey(abilityType))
        {
            var wrappers = new List<ICell<BaseAbility>>();
            var keys = new GameInstance[_abilities.Keys.Count];

            _abilities.Keys.CopyTo(keys, 0);
            foreach (var key in keys)
            {
                // Only casters with an ability listing the instance contribute; with none, the
                // predicate has nothing to match and yields false.
                if (_abilities[key].ContainsKey(instance))
                {
                    wrappers.Add(_abilities[key][instance]);
                }
            }

            var type = abilityType;
            _ofWhichAbilityTarget[instance].Add(type,
                CellReactiveApi.Merge<BaseAbility, bool>(cls =>
                {
                    foreach (var cell in cls)
                    {
                        // Exact type comparison, so a subclass of abilityType does not count.
                        if (cell.value != null && cell.value.GetType() == abilityType) return true;
                    }
                    return false;
                }, wrappers));
        }

        return _ofWhichAbilityTarget[instance].ContainsKey(abilityType)
            ? _ofWhichAbilityTarget[instance][abilityType]
            : StaticCell<bool>.Intern(false);
    }

    #endregion

    #region Storage

    /// <summary>
    /// Caster, then target, then the cell holding the ability currently applied to that target;
    /// pairs exist only where some ability of the caster lists the target.
    /// </summary>
    Dictionary<GameInstance, Dictionary<GameInstance, ICell<BaseAbility>>> _abilities =
        new Dictionary<GameInstance, Dictionary<GameInstance, ICell<BaseAbility>>>();

    /// <summary>
    /// Cache for IsTargetOfAbility, keyed by target instance, then by ability type.
    /// </summary>
    Dictionary<GameInstance, Dictionary<Type, ICell<bool>>> _ofWhichAbilityTarget =
        new Dictionary<GameInstance, Dictionary<Type, ICell<bool>>>();

    #endregion

    #region Historical event handling streams

    public Stream<BaseAbility, GameInstance, float> resendAbilityStream = new Stream<BaseAbility, GameInstance, float>();

    public Stream<BaseHit, GameInstance, HitResultTypes> hitResultCheckStream = new Stream<BaseHit, GameInstance,
        HitResultTypes>();

    #endregion

    public LevelAbilities(List<GameInstance> objects, CellsGraph parentGraph = null)
    {
        UpdateGraph = new CellsGraph(parentGraph);
        PlayerObject caster = null;
        foreach (var obj in objects)
        {
            caster = obj as PlayerObject;

            if (caster == null || caster.PlayerAbilities == null) continue;

            // A caster listed twice in objects makes this Add throw, since dictionary keys must be
            // unique.
            _abilities.Add(caster, new Dictionary<GameInstance, ICell<BaseAbility>>());

            foreach (var target in objects)
            {
                // Skips a target that appears more than once in objects.
                if (_abilities[caster].ContainsKey(target)) continue;

                var flag = false;
                foreach (var ability in (caster).PlayerAbilities)
                {
                    // The first ability whose targets include this object causes a cell to be
                    // created; flag then stops the outer ability loop too.
                    foreach (var _target in ability.GetTargets())
                    {
                        if (_target == target)
                        {
                            // Per-iteration copies captured by the lambda below.
                            var thisCaster = caster;
                            var thisTarget = target;

                            _abilities[thisCaster].Add(thisTarget, CellReactiveApi.Merge<GameInstance, PlayerAbilities.AbilityStates, BaseAbility>(
                                thisCaster.PlayerAbilities.CurrentAbilityTarget,
                                thisCaster.PlayerAbilities.CurrentAbilityState,
                                (currentAbilityTarget, currentAbilityState) =>
                                {
                                    // Dispose sets Disposed before tearing cells down, so any
                                    // recomputation during teardown yields null.
                                    if (Disposed || thisCaster.Disposed || thisTarget.Disposed) return null;

                                    // Example: with the target equal to thisTarget but the state
                                    // MovingToUsePosition, the cell holds null; any state other
                                    // than that or None exposes CurrentAbility.
                                    if ((currentAbilityTarget != thisTarget ||
                                         currentAbilityState == PlayerAbilities.AbilityStates.MovingToUsePosition) ||
                                        currentAbilityState == PlayerAbilities.AbilityStates.None) return null;

                                    return thisCaster.PlayerAbilities.CurrentAbility.value;
                                }));

                            flag = true;

                            break;
                        }
                    }

                    if (flag)
                    {
                        break;
                    }
                }
            }
        }
    }

    #region Service fields & Methods

    public bool Disposed { get; private set; }

    public void Dispose()
    {
        // Repeated calls return immediately.
        if (Disposed) return;

        Disposed = true;

        foreach (var caster in _abilities.Values)
        {
            foreach (var target in caster.Values) ((IDisposable)target).Dispose();
            caster.Clear();
        }

        _abilities.Clear();
        _abilities = null;

        foreach (var ability in _ofWhichAbilityTarget.Values)
        {
            foreach (var target in ability.Values) ((IDisposable)target).Dispose();
            ability.Clear();
        }

        _ofWhichAbilityTarget.Clear();
        _ofWhichAbilityTarget = null;

        if (UpdateGraph != null)
        {
            UpdateGraph.Dispose();
            UpdateGraph = null;
        }

        // The streams are nulled after disposal, so later access through these fields throws.
        resendAbilityStream.Dispose();
        resendAbilityStream = null;
        hitResultCheckStream.Dispose();
        hitResultCheckStream = null;
    }

    #endregion
}
}
