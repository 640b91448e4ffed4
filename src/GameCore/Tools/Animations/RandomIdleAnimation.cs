/*
 * Replays the Idle animator state at random intervals of 5 to 20 seconds, rescheduling itself each
 * time through Invoke.
 */
using UnityEngine;

namespace GameCore.Tools.Animations
{
    public class RandomIdleAnimation : MonoBehaviour
    {
        private Animator animator;

        void Awake()
        {
            animator = GetComponent<Animator>();
            Postpone();
        }

        private void Postpone()
        {
            Invoke("Animate", Random.Range(5f, 20f));
        }

        private void Animate()
        {
            // The animator is cleared in OnDestroy, so a pending call that finds it null ends the
            // cycle without rescheduling.
            if (animator == null)
                return;
            animator.Play("Idle");
            Postpone();
        }

        private void OnDestroy()
        {
            animator = null;
        }
    }
}
