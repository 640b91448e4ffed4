using System;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// The status of an ability against one target, built from the subclass's checks
    /// (Check_IsTargetValid, Check_IsDone, Check_Progress) in its own update graph.
    /// </summary>
    public abstract class BaseAbilityTargetStatus : IAbilityTargetStatus
    {
        protected ICell<bool> _isTargetVisiblilityValid;

        private ICell<bool> _isTargetValid;
        private ICell<bool> _isTargetWithinAvailableRange;
        private ICell<bool> _canTrigger;
        private ICell<bool> _isDone;
        private ICell<float> _progress;
        private ICell<bool> _statusObjectHasToBeShown;
        private ICell<bool> _statusObjectHasToBeColored;

        public BaseAbility Ability { get; private set; }
        public GameInstance Target { get; private set; }
        public CellsGraph UpdateGraph { get; private set; }

        protected BaseAbilityTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph = null)
        {
            Ability = ability;
            Target = target;
            UpdateGraph = new CellsGraph(parentGraph);
        }

        /// <summary>
        /// By default every target of the ability is valid.
        /// </summary>
        protected virtual ICell<bool> Check_IsTargetValid()
        {
            return StaticCell<bool>.Intern(true);
        }

        /// <summary>
        /// By default the ability is never done with its target.
        /// </summary>
        protected virtual ICell<bool> Check_IsDone()
        {
            return StaticCell<bool>.Intern(false);
        }

        protected virtual ICell<float> Check_Progress()
        {
            return StaticCell<float>.Intern(0f);
        }

        public virtual ICell<bool> IsTargetValid
        {
            get { return _isTargetValid ?? (_isTargetValid = Check_IsTargetValid()); }
        }

        /// <summary>
        /// The carrier stands within the ability's range of the target (always, for the carrier
        /// itself).
        /// </summary>
        public ICell<bool> IsTargetWithinAvailableRange
        {
            get
            {
                if (_isTargetWithinAvailableRange != null) return _isTargetWithinAvailableRange;
                if (Target == Ability.carrier) return _isTargetWithinAvailableRange = StaticCell<bool>.Intern(true);
                var targetPosition = Target.Position ?? StaticCell<Point>.Intern(Target.GetPosition());
                return _isTargetWithinAvailableRange = UpdateGraph.Add(Ability.carrier.position.MergeInGraph(UpdateGraph, targetPosition,
                    (from, to) => Ability.DistanceTo(Target) <= Ability.range));
            }
        }

        /// <summary>
        /// Nothing that blocks abilities stands between the carrier and the target.
        /// </summary>
        public virtual ICell<bool> IsTargetVisiblilityValid
        {
            get
            {
                if (_isTargetVisiblilityValid != null) return _isTargetVisiblilityValid;
                if (Target == Ability.carrier || Ability.level.LevelVisibility == null)
                    return _isTargetVisiblilityValid = StaticCell<bool>.Intern(true);
                return _isTargetVisiblilityValid = UpdateGraph.Add(Ability.level.LevelVisibility.GetVisibilityCell(Ability.carrier, Target)
                    .MapInGraph(UpdateGraph, visibility => (visibility & BaseAbility.AbilityBlock) == 0));
            }
        }

        /// <summary>
        /// The ability can be used on the target now: the target is valid, not done, in range and
        /// in view, and the ability is active, not silenced, allowed (or already in use) and its
        /// carrier in a state that allows it.
        /// </summary>
        public ICell<bool> CanTrigger
        {
            get
            {
                if (_canTrigger != null) return _canTrigger;
                var target = UpdateGraph.Add(IsTargetValid.MergeInGraph(UpdateGraph, IsDone, (valid, done) => valid && !done));
                var place = UpdateGraph.Add(IsTargetWithinAvailableRange.MergeInGraph(UpdateGraph, IsTargetVisiblilityValid, (inRange, visible) => inRange && visible));
                var carrier = UpdateGraph.Add(Ability.IsActive.Merge(Ability.IsSilent, Ability.IsCarrierInValidState, (active, silent, state) => active && !silent && state));
                var allowed = UpdateGraph.Add(carrier.MergeInGraph(UpdateGraph, Ability.UseAllowedOrCurrent, (c, a) => c && a));
                return _canTrigger = UpdateGraph.Add(target.Merge(place, allowed, (t, p, a) => t && p && a));
            }
        }

        public ICell<bool> IsDone
        {
            get { return _isDone ?? (_isDone = Check_IsDone()); }
        }

        public ICell<float> Progress
        {
            get { return _progress ?? (_progress = Check_Progress()); }
        }

        /// <summary>
        /// The target's status object shows while the target is valid and not done, and the
        /// carrier may use the ability.
        /// </summary>
        public ICell<bool> StatusObjectHasToBeShown
        {
            get
            {
                return _statusObjectHasToBeShown ?? (_statusObjectHasToBeShown = UpdateGraph.Add(IsTargetValid.Merge(IsDone, Ability.IsCarrierInValidState,
                    (valid, done, state) => valid && !done && state)));
            }
        }

        /// <summary>
        /// Coloured while the ability can be triggered on the target, grey otherwise.
        /// </summary>
        public ICell<bool> StatusObjectHasToBeColored
        {
            get { return _statusObjectHasToBeColored ?? (_statusObjectHasToBeColored = CanTrigger); }
        }

        /// <summary>
        /// The ability's name is shown while its status object is coloured.
        /// </summary>
        public ICell<bool> StatusObjectHasToShowText
        {
            get { return StatusObjectHasToBeColored; }
        }

        public bool Disposed { get; private set; }

        public virtual void Dispose()
        {
            if (Disposed) return;
            Disposed = true;
            UpdateGraph.Dispose();
        }
    }
}
