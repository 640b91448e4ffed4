/*
 * Status bar over a player that shows an icon, a localized caption and a progress fill for
 * healing, recovering or being freed from a cage. Init binds the fill to _progress and shows the
 * bar only while IsTargetOfAbility or IsRecovering is true. Each SetUpStatusFor method picks one
 * icon and caption and points _progress at the matching source cell, so the fill then tracks that
 * source. Bindings live in _tails and end in OnDestroy.
 */
namespace GameCore.UI.Map
{
    using Data;
    using Data.MapObjects;
    using UnityEngine;

    public class UIStatusBarPlayer : MonoBehaviour
    {
        public UI2DSprite sprIcoFree;
        public UI2DSprite sprIcoHeal;
        public UI2DSprite sprIcoRising;
        public UI2DSprite progress;
        public UI2DSprite sprIconHealSelfLoked;
        public UILabel text;

        public Cell<bool> IsTargetOfAbility = new Cell<bool>();
        public Cell<bool> IsRecovering = new Cell<bool>();

        private ICell<bool> _isActive;
        private bool _wasInit;
        private Cell<float> _progress = new Cell<float>();
        private ConnectionCollector _tails = new ConnectionCollector();

        public void Init()
        {
            // Runs once; a repeat call returns here so the bindings are not created twice.
            if (_wasInit)
                return;
            _wasInit = true;

            // The fill follows _progress only after this binding, so Init must run before progress
            // becomes visible.
            _progress.Bind(val => progress.fillAmount = val).AddTo(_tails);
            // Logical OR of the two flags: not targeted but recovering still shows the bar, and
            // only both false hides it.
            _isActive = IsTargetOfAbility.Merge(IsRecovering, (target, recovering) => target || recovering);
            _isActive.Bind(gameObject.SetActive).AddTo(_tails);
        }

        public void SetUpStatusForAbility(System.Type abilityType, PlayerObject player)
        {
            if (abilityType == typeof(GameCore.Common.Game.Abilities.Heal))
            {
                sprIcoHeal.gameObject.SetActiveSafe(true);
                sprIcoFree.gameObject.SetActiveSafe(false);
                sprIcoRising.gameObject.SetActiveSafe(false);
                sprIconHealSelfLoked.gameObject.SetActive(false);

                string Map_statusBar_healingMe = UII2Localize.Inst.GetLocalization("Map_statusBar_healingMe");
                text.text = Map_statusBar_healingMe;

                _progress.SetInputCell(player.healProgress);
            }
            else if (abilityType == typeof(GameCore.Common.Game.Abilities.HealSelfLocked))
            {
                sprIconHealSelfLoked.gameObject.SetActive(true);
                sprIcoHeal.gameObject.SetActiveSafe(false);
                sprIcoFree.gameObject.SetActiveSafe(false);
                sprIcoRising.gameObject.SetActiveSafe(false);

                string Map_statusBar_I_amHealing = UII2Localize.Inst.GetLocalization("Map_statusBar_I_amHealing");
                text.text = Map_statusBar_I_amHealing;

                _progress.SetInputCell(player.healProgress);
            }
            else
            {
                // Any other ability type feeds a constant 0, so the fill is empty while icons and
                // caption keep their previous state.
                _progress.SetInputCell(StaticCell<float>.Intern(0f));
            }
        }

        public void SetUpStatusForRecover(PlayerObject player)
        {
            sprIconHealSelfLoked.gameObject.SetActive(false);
            sprIcoHeal.gameObject.SetActiveSafe(false);
            sprIcoFree.gameObject.SetActiveSafe(false);
            sprIcoRising.gameObject.SetActiveSafe(true);

            text.text = UII2Localize.Inst.GetLocalization("Map_statusBar_restoring");

            _progress.SetInputCell(player.PlayerRecover.RecoverProgress);
        }

        public void SetUpStatusForFree(Cage cage)
        {
            sprIcoHeal.gameObject.SetActiveSafe(false);
            sprIcoFree.gameObject.SetActiveSafe(true);
            sprIcoRising.gameObject.SetActiveSafe(false);
            sprIconHealSelfLoked.gameObject.SetActive(false);

            string Map_statusBar_rescueMe = UII2Localize.Inst.GetLocalization("Map_statusBar_rescueMe");
            text.text = Map_statusBar_rescueMe;

            // The fill tracks the cage's free progress rather than a player value.
            _progress.SetInputCell(cage.freeProgress);
        }

        void OnDestroy()
        {
            _tails.Dispose();
        }
    }
}
