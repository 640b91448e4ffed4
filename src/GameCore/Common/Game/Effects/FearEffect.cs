/*
 * Turns a carrier's fear value into a slowdown on interaction actions and a scream chance bonus,
 * comparing properties of the level's first maniac against the carrier's own. InitEffect builds
 * one derived cell per fear band for each output, then binds to the carrier's fear. Each fear
 * change picks a band in OnFearChanged, which points two long-lived result cells at that band's
 * sources. GetPropertyModifier and GetPropertyBonus hand out those same result cells, so consumers
 * keep one cell while its source switches.
 */
using GameCore.Common.Game.Properties;
using GameCore.Data;
using GameCore.Tools;
using UnityEngine;
using ZergRush;
using ZergRush.ReactiveUI;

namespace GameCore.Common.Game.Effects {
    public class FearEffect : BaseEffect, IPropertyModifierProperty, IPropertyBonusProperty, IPropertyCarrier {
        private ConnectionCollector _connections = new ConnectionCollector();
        private Cell<bool> _isShown = new Cell<bool>();
        /// <summary>
        /// Given out as the modifier for the six interaction properties. It follows the current
        /// band's slow cell, or is set to 0 when fear is out of range.
        /// </summary>
        private Cell<float> _actionSlowResult = new Cell<float>();
        /// <summary>
        /// Given out as the bonus for scream_fear_chance. It follows the scream cell of the current
        /// band, including the out-of-range band.
        /// </summary>
        private Cell<float> _screamChanceFinalResult = new Cell<float>();
        
        private ICell<float> _actionSlowFinalFunc;
        
        private ICell<float> _actionSlowFarFunc;
        private ICell<float> _actionSlowMidFunc;
        private ICell<float> _actionSlowCloseFunc;
        private ICell<float> _screamOutFunc;
        private ICell<float> _screamFarFunc;
        private ICell<float> _screamMidFunc;
        private ICell<float> _screamCloseFunc;

        public override EffectType effectType {
            get { return EffectType.FearEffect; }
        }

        public override ICell<bool> IsShown {
            get { return _isShown; }
        }
        
        /// <summary>
        /// The band thresholds are compared against 1 minus fear, so a lower threshold means more
        /// fear. OnFearChanged checks them from close to far.
        /// </summary>
        private float _farFear {
            get { return 0.9f; }
        }

        private float _midFear {
            get { return 0.5f; }
        }
        
        private float _closeFear {
            get { return 0.3f; }
        }

        public ICell<float> GetPropertyModifier(CharacterPropertyEnum property) {
            switch (property) {
                case CharacterPropertyEnum.unlock:
                case CharacterPropertyEnum.free:
                case CharacterPropertyEnum.open_gate:
                case CharacterPropertyEnum.repair:
                case CharacterPropertyEnum.heal:
                case CharacterPropertyEnum.heal_self:
                    return _actionSlowResult;
                default:
                    // Any other property gets null from this effect.
                    return null;
            }
        }

        public ICell<float> GetPropertyBonus(CharacterPropertyEnum property) {
            switch (property) {
                case CharacterPropertyEnum.scream_fear_chance:
                    return _screamChanceFinalResult;
            }
            return null;
        }
        
        protected override void OnLocalStart() {
            base.OnLocalStart();
            // In offline simulation the local side builds no cells and binds nothing, so the
            // result cells keep their initial values.
            if (Config.IsOfflineSimulation)
                return;
            InitEffect();
        }

        protected override void OnServerStart() {
            base.OnServerStart();
            InitEffect();
        }

        private void InitEffect() {
            // Only the first maniac in the level is read, so an empty list throws here.
            var maniac = carrier.level.maniacs[0];
            // The scream bonus per band is 1 - survivor / maniac. For example, maniac 0.5 and
            // survivor 0.2 give 0.6.
            _screamOutFunc = maniac.GetProperty(CharacterPropertyEnum.Maniac_fear_scream_out).Merge(carrier.GetProperty(CharacterPropertyEnum.Survivor_fear_scream_out), (man, sur) => 1 - sur / man);
            _screamFarFunc = maniac.GetProperty(CharacterPropertyEnum.Maniac_fear_scream_far).Merge(carrier.GetProperty(CharacterPropertyEnum.Survivor_fear_scream_far), (man, sur) => 1 - sur / man);
            _screamMidFunc = maniac.GetProperty(CharacterPropertyEnum.Maniac_fear_scream_mid).Merge(carrier.GetProperty(CharacterPropertyEnum.Survivor_fear_scream_mid), (man, sur) => 1 - sur / man);
            _screamCloseFunc = maniac.GetProperty(CharacterPropertyEnum.Maniac_fear_scream_close).Merge(carrier.GetProperty(CharacterPropertyEnum.Survivor_fear_scream_close), (man, sur) => 1 - sur / man);

            // The action slow per band is survivor minus maniac, clamped to at most 0. Its floor
            // deepens from -0.25 (far) to -0.5 (mid) to -0.8 (close). For example, maniac 0.4 and
            // survivor 0.1 give -0.3, which clamps to -0.25 at far.
            _actionSlowFarFunc = maniac.GetProperty(CharacterPropertyEnum.Maniac_fear_action_speed_far).Merge(carrier.GetProperty(CharacterPropertyEnum.Survivor_fear_action_speed_far), (man, sur) => sur - man).Map(val => Mathf.Clamp(val, -0.25f, 0f));
            _actionSlowMidFunc = maniac.GetProperty(CharacterPropertyEnum.Maniac_fear_action_speed_mid).Merge(carrier.GetProperty(CharacterPropertyEnum.Survivor_fear_action_speed_mid), (man, sur) => sur - man).Map(val => Mathf.Clamp(val, -0.5f, 0f));
            _actionSlowCloseFunc = maniac.GetProperty(CharacterPropertyEnum.Maniac_fear_action_speed_close).Merge(carrier.GetProperty(CharacterPropertyEnum.Survivor_fear_action_speed_close), (man, sur) => sur - man).Map(val => Mathf.Clamp(val, -0.8f, 0f));

            // The binding is made last, so every band cell exists before OnFearChanged can use it.
            // _connections owns the binding until Dispose.
            carrier.fear.Bind(OnFearChanged, Priority.Normal).AddTo(_connections);
        }

        private void OnFearChanged(float fear) {
            // Bounds are inclusive. Fear 0.7 becomes 0.3, which is close; 0.6 becomes 0.4, mid;
            // 0.2 becomes 0.8, far; 0.05 becomes 0.95, out of range.
            fear = 1 - fear;
            if (fear <= _closeFear) {
                ApplyCloseDistance();
            } else if (fear <= _midFear) {
                ApplyMidDistance();
            } else if (fear <= _farFear) {
                ApplyFarDistance();
            } else {
                ApplyOutOfRange();
            }
        }

        private void ApplyOutOfRange() {
            _isShown.value = false;
            _screamChanceFinalResult.SetInputCell(_screamOutFunc);
            // Out of range there is no slow cell to follow, so the modifier is set to 0 directly
            // and the effect is hidden.
            _actionSlowResult.value = 0;
        }

        private void ApplyFarDistance() {
            _isShown.value = true;
            _screamChanceFinalResult.SetInputCell(_screamFarFunc);
            _actionSlowResult.SetInputCell(_actionSlowFarFunc);
        }

        private void ApplyMidDistance() {
            _isShown.value = true;
            _screamChanceFinalResult.SetInputCell(_screamMidFunc);
            _actionSlowResult.SetInputCell(_actionSlowMidFunc);
        }

        private void ApplyCloseDistance() {
            _isShown.value = true;
            _screamChanceFinalResult.SetInputCell(_screamCloseFunc);
            _actionSlowResult.SetInputCell(_actionSlowCloseFunc);
        }

        public override void Dispose() {
            // A repeat call returns here without touching the released fields.
            if (Disposed)
                return;
            // The binding is released first, so no fear update reaches OnFearChanged while the
            // cells are being disposed.
            _connections.Dispose();
            _connections = null;
            _isShown.DisposeSafe(ref _isShown);
            _actionSlowFinalFunc.DisposeSafe(ref _actionSlowFinalFunc);
            _actionSlowFarFunc.DisposeSafe(ref _actionSlowFarFunc);
            _actionSlowMidFunc.DisposeSafe(ref _actionSlowMidFunc);
            _actionSlowCloseFunc.DisposeSafe(ref _actionSlowCloseFunc);
            _actionSlowMidFunc.DisposeSafe(ref _actionSlowMidFunc);
            _screamFarFunc.DisposeSafe(ref _screamFarFunc);
            _screamMidFunc.DisposeSafe(ref _screamMidFunc);
            _screamCloseFunc.DisposeSafe(ref _screamCloseFunc);
            _actionSlowResult.DisposeSafe(ref _actionSlowResult);
            _screamChanceFinalResult.DisposeSafe(ref _screamChanceFinalResult);
            base.Dispose();
        }
    }
}
