/*
 * Pairs a float amount with an Action callback; no logic.
 */
using System;

namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO
{
    public class NeedSilverDTO
    {
        public float NotEnoughSilver { get; set; }
        public Action OnSuccess { get; set; }
    }
}
