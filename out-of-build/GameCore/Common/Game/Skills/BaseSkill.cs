/*
 * Base class for skills. It stores the SkillData, the level, the id and the carrier set by
 * Activate, and tracks a blocked flag. Subclasses override Process to apply their behaviour, and
 * may override SwitchBlocked and GetCooldown; GetCooldown returns 0 unless overridden.
 */
using GameCore.Common.Game.Controller.Generator;
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Effects.Types;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Settings;
using GameCore.Tools;
using UnityEngine;

namespace GameCore.Common.Game.Skills
{
    public class BaseSkill {
        public int level;
        public int id;
        public SkillData skill;
        public PlayerObject carrier;
        private bool isBlocked;

        public BaseSkill(SkillData data)
        {
            skill = data;
        }

        public virtual float GetCooldown()
        {
            return 0;
        }

        public virtual void SwitchBlocked(bool newState)
        {
            isBlocked = newState;
        }

        public virtual bool GetNotBlockedState()
        {
            return !isBlocked;
        }

        public void Activate (PlayerObject carrier)
        {
            // The carrier must be set before Process, because subclass Process bodies use it.
            this.carrier = carrier;
            Process();
        }

        protected virtual void Process ()
        {
        }
    }
}
