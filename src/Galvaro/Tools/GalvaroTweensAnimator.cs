/*
 * Snaps NGUI UITweener components to their start or end pose, or replays them from one end toward
 * the other. Each action has a List overload and a params overload, and both hand every element to
 * the single-tween extension method, which does the work. The freezing methods reset the tween,
 * sample it once and leave it disabled. The play methods sample the starting end and leave the
 * tween enabled so it animates on its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Galvaro.Tools
{
    public static class GalvaroTweensAnimator
    {
        public static void SetNull(List<UITweener> tweensAnimation)
        {
            foreach (var tweensAnimation1 in tweensAnimation)
            {
                SetNull(tweensAnimation1);
            }
        }
        /// <summary>
        /// Because the parameter is params, callers can pass tweens inline or as an array, and a
        /// call with no arguments does nothing.
        /// </summary>
        public static void SetNull(params UITweener[] tweensAnimation)
        {
            for (int i = 0; i < tweensAnimation.Length; i++)
            {
                SetNull(tweensAnimation[i]);
            }
        }
        /// <summary>
        /// Reset comes before the sample at 0, so the final pose is the start one even for a tween
        /// last played in reverse. Disabling the tween then stops Update from moving it again.
        /// </summary>
        public static void SetNull(this UITweener tweensAnimation)
        {
            tweensAnimation.ResetToBeginning();
            tweensAnimation.Sample(0f, true);
            tweensAnimation.enabled = false;
        }
        public static void SetFinish(List<UITweener> tweensAnimation)
        {
            foreach (var tweensAnimation1 in tweensAnimation)
            {
                SetFinish(tweensAnimation1);
            }
        }
        public static void SetFinish(params UITweener[] tweensAnimation)
        {
            for (int i = 0; i < tweensAnimation.Length; i++)
            {
                SetFinish(tweensAnimation[i]);
            }
        }
        /// <summary>
        /// Resetting before the sample at 1 gives the end pose whichever direction the tween last
        /// played. A null tween returns without effect.
        /// </summary>
        public static void SetFinish(this UITweener tweensAnimation)
        {
            if (tweensAnimation == null) return;
            tweensAnimation.ResetToBeginning();
            tweensAnimation.Sample(1f, true);
            tweensAnimation.enabled = false;
        }
        public static void PlayFormStart(List<UITweener> tweensAnimation)
        {
            foreach (var tweensAnimation1 in tweensAnimation)
            {
                // Null entries are skipped here, and the single-tween method also checks for null.
                if (tweensAnimation1 != null)
                    PlayFormStart(tweensAnimation1);
            }
        }
        public static void PlayFormStart(params UITweener[] tweensAnimation)
        {
            for (int i = 0; i < tweensAnimation.Length; i++)
            {
                if (tweensAnimation[i] != null)
                    PlayFormStart(tweensAnimation[i]);
            }
        }
        public static void PlayFormStart(this UITweener tweensAnimation)
        {
            if (tweensAnimation == null) return;
            // Setting tweenFactor to 0 and sampling puts the target at its start pose before
            // PlayForward, so playback starts from the beginning even if the tween was stopped
            // midway.
            tweensAnimation.tweenFactor = 0f;
            tweensAnimation.Sample(0f, true);
            tweensAnimation.PlayForward();
            tweensAnimation.enabled = true;
        }
        public static void PlayFormEnd(List<UITweener> tweensAnimation)
        {
            foreach (var tweensAnimation1 in tweensAnimation)
            {
                if (tweensAnimation1 != null)
                    PlayFormEnd(tweensAnimation1);
            }
        }
        public static void PlayFormEnd(params UITweener[] tweensAnimation)
        {
            for (int i = 0; i < tweensAnimation.Length; i++)
            {
                if (tweensAnimation[i] != null)
                    PlayFormEnd(tweensAnimation[i]);
            }
        }
        public static void PlayFormEnd(this UITweener tweensAnimation)
        {
            if (tweensAnimation == null) return;
            // This mirrors PlayFormStart: factor 1 and a sample at 1 snap the target to its end
            // pose, then PlayReverse runs it back toward the start.
            tweensAnimation.tweenFactor = 1f;
            tweensAnimation.Sample(1f, true);
            tweensAnimation.PlayReverse();
            tweensAnimation.enabled = true;
        }
    }
}
