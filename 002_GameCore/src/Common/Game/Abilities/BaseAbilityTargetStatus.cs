using System;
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

        public BaseAbility Ability { get; private set; }
        public GameInstance Target { get; private set; }
        public CellsGraph UpdateGraph { get; private set; }

        protected BaseAbilityTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph = null)
        {
            Ability = ability;
            Target = target;
            UpdateGraph = new CellsGraph(parentGraph);
        }

        protected virtual ICell<bool> Check_IsTargetValid()
        {
            throw new NotImplementedException();
        }

        protected virtual ICell<bool> Check_IsDone()
        {
            throw new NotImplementedException();
        }

        protected virtual ICell<float> Check_Progress()
        {
            throw new NotImplementedException();
        }

        public ICell<bool> IsTargetValid
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<bool> IsTargetWithinAvailableRange
        {
            get { throw new NotImplementedException(); }
        }

        public virtual ICell<bool> IsTargetVisiblilityValid
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<bool> CanTrigger
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<bool> IsDone
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<float> Progress
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<bool> StatusObjectHasToBeShown
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<bool> StatusObjectHasToBeColored
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<bool> StatusObjectHasToShowText
        {
            get { throw new NotImplementedException(); }
        }

        public virtual void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
