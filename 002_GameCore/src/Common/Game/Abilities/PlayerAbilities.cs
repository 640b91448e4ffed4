using System;
using System.Collections;
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// A player's abilities (those of its character, and those of its items): which one is used now,
    /// on which target and in which stage, and the streams of abilities triggered, cancelled and
    /// done.
    /// </summary>
    public class PlayerAbilities : IEnumerable<BaseAbility>, IDisposable
    {
        public enum AbilityStates
        {
            None,
            MovingToUsePosition,
            WaitingAction,
            Attack,
            CastingFinish
        }

        /// <summary>
        /// Ability, target, source.
        /// </summary>
        public readonly Stream<BaseAbility, GameInstance, GameInstance> AbilityTriggered = new Stream<BaseAbility, GameInstance, GameInstance>();
        public readonly Stream<BaseAbility, GameInstance> AbilityCanceled = new Stream<BaseAbility, GameInstance>();
        public readonly Stream<BaseAbility, GameInstance> AbilityDone = new Stream<BaseAbility, GameInstance>();

        /// <summary>
        /// Where the carrier stood when the current ability was started.
        /// </summary>
        public Point AbilityStartPoint;

        public PlayerAbilities(PlayerObject carrier, CharacterData data)
        {
            throw new NotImplementedException();
        }

        public ICell<BaseAbility> CurrentAbility
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<GameInstance> CurrentAbilityTarget
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<AbilityStates> CurrentAbilityState
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<IAbilityTargetStatus> CurrentAbilityTargetStatus
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<PlayerActivity> CurrentPlayerActivity
        {
            get { throw new NotImplementedException(); }
        }

        public static string AbilityAndTargetToString(BaseAbility ability, GameInstance target)
        {
            throw new NotImplementedException();
        }

        public void Init(PlayerObject carrier)
        {
            throw new NotImplementedException();
        }

        public void Start()
        {
            throw new NotImplementedException();
        }

        public void Stop()
        {
            throw new NotImplementedException();
        }

        public T GetAbility<T>(bool required = true) where T : BaseAbility
        {
            throw new NotImplementedException();
        }

        public BaseAbility GetAbilityById(int id)
        {
            throw new NotImplementedException();
        }

        public void ForEachAbility(Action<BaseAbility> action)
        {
            throw new NotImplementedException();
        }

        public void TryCancelCurrentAbility(bool sendCancel)
        {
            throw new NotImplementedException();
        }

        public void TryCancelCurrentAbilityFromJoystick()
        {
            throw new NotImplementedException();
        }

        public void ResetFirstTrigger()
        {
            throw new NotImplementedException();
        }

        public IEnumerator<BaseAbility> GetEnumerator()
        {
            throw new NotImplementedException();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
