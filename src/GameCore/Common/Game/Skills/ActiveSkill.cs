using GameCore.Common.Game.Abilities;

namespace GameCore.Common.Game.Skills
{
    /// <summary>
    /// A skill that gives its carrier an ability (GetAbility), allowed while the skill is there and
    /// the carrier has the ability.
    /// </summary>
    public abstract class ActiveSkill : BaseSkill
    {
        private readonly Cell<bool> _allow = new Cell<bool>();

        public ICell<bool> Allow
        {
            get { return _allow; }
        }

        protected abstract BaseAbility GetAbility();

        protected override void ActivateInner()
        {
            _allow.value = GetAbility() != null;
        }

        public override void Dispose()
        {
            _allow.value = false;
            base.Dispose();
        }
    }
}
