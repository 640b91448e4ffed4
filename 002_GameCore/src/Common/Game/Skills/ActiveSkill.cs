using System;
using GameCore.Common.Game.Abilities;

namespace GameCore.Common.Game.Skills
{
    /// <summary>
    /// A skill that gives its carrier an ability (GetAbility), allowed while the skill is there.
    /// </summary>
    public abstract class ActiveSkill : BaseSkill
    {
        public ICell<bool> Allow
        {
            get { throw new NotImplementedException(); }
        }

        protected abstract BaseAbility GetAbility();
    }
}
