using System;
using System.Collections;
using System.Collections.Generic;
using GameCore.Data;

namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// A player's effects, one of each kind (its state fields, synced with it): started, cancelled
    /// and looked up by type; bound to a condition; and the property carriers among the active
    /// ones.
    /// </summary>
    public class PlayerEffects : GameInstanceStateComplex, IEnumerable<BaseEffect>
    {
        public AdrenalineEffect AdrenalineEffect;
        public AncientMaskEffect AncientMaskEffect;
        public BrokenHeartEffect BrokenHeartEffect;
        public DrakulaCloakEffect DrakulaCloakEffect;
        public EnergyDrinkEffect EnergyDrinkEffect;
        public FuryEffect FuryEffect;
        public GrenadeStunEffect GrenadeStunEffect;
        public HealItemEffect HealItemEffect;
        public HolyWaterEffect HolyWaterEffect;
        public InvisibilityEffect InvisibilityEffect;
        public MadnessEffect MadnessEffect;
        public RepairItemEffect RepairItemEffect;
        public ShowManiacEffect ShowManiacEffect;
        public ShowSurvivorEffect ShowSurvivorEffect;
        public SlowEffect SlowEffect;
        public WoundedEffect WoundedEffect;

        public PlayerEffects(PlayerObject carrier)
        {
            throw new NotImplementedException();
        }

        public void Start()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Starts the effect of type T for duration seconds (0: until cancelled).
        /// </summary>
        public void StartEffect<T>(float duration = 0f) where T : BaseEffect
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sets the effect up, then starts it.
        /// </summary>
        public void StartEffect<T>(Action<T> setup, float duration = 0f) where T : BaseEffect
        {
            throw new NotImplementedException();
        }

        public void CancelEffect<T>() where T : BaseEffect
        {
            throw new NotImplementedException();
        }

        public T GetEffect<T>() where T : BaseEffect
        {
            throw new NotImplementedException();
        }

        public bool HasEffect<T>() where T : BaseEffect
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Keeps the effect started (set up, for duration seconds) while the condition is true.
        /// </summary>
        public IDisposable BindEffect<T>(ICell<bool> condition, Action<T> setup, float duration) where T : BaseEffect
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The active effects that carry the property interface T.
        /// </summary>
        public IEnumerable<T> GetPropertyCarriers<T>() where T : class, IPropertyCarrier
        {
            throw new NotImplementedException();
        }

        public IEnumerator<BaseEffect> GetEnumerator()
        {
            throw new NotImplementedException();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
