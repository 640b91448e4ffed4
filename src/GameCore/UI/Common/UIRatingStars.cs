/*
 * Drives a row of rating stars. UpdateStars and SetStateRewards light the first N stars by
 * position. SetStateRewards also initialises each star with the color and curve, sets its alpha
 * and stores N in countStar. StartAnim moves countStar one star at a time, playing that star's
 * tween from its start or end. Going forward from 3 it resets to 0 and plays every tween from the
 * end. Going backward from 0 it resets to 3 and plays every tween from the start.
 */
using System.Collections.Generic;
using UnityEngine;
using Galvaro.Tools;

namespace GameCore.UI.Common
{
    public class UIRatingStars : MonoBehaviour
    {
        [SerializeField]
        public List<UIRatingStar> ratingStats = new List<UIRatingStar>();

        public Color active;

        public AnimationCurve curve;

        private int countStar;

        public int CountStar => countStar;

        /// <summary>
        /// Зажечь нужно кол-во звезд
        /// </summary>
        public void UpdateStars(int rang)
        {
            int i = 1;
            foreach (var star in ratingStats)
            {
                // Positions start at 1, so with rang 2 the first two stars are active and the rest
                // inactive; rang 0 or below turns all of them off.
                star.State = i <= rang ? RatingStarState.Active : RatingStarState.Disactive;
                i++;
            }
        }

        /// <summary>
        /// Анимация для анимации при загрузке звезд в наградном столбце
        /// </summary>
        public void SetStateRewards(int currentRang)
        {
            int i = 1;
            foreach (var star in ratingStats)
            {
                star.InitComponents(active, curve);
                star.State = i <= currentRang ? RatingStarState.Active : RatingStarState.Disactive;
                star.SetAlpha(star.State == RatingStarState.Active);

                i++;
            }

            // Only SetStateRewards and StartAnim change countStar, so UpdateStars does not affect
            // where StartAnim steps from.
            countStar = currentRang;
        }

        public void PlayAllAnimation(bool isActive)
        {
            ratingStats.ForEach(star => PlayAnimationRewards(star, isActive));
        }

        public void StartAnim(DirectionAnimStars dir)
        {
            // Every star's delay is zeroed so the stepped animation plays at once.
            ratingStats.ForEach(star => star.tc.delay = 0);
            switch (dir)
            {
                case DirectionAnimStars.Forward:
                    // The limit is fixed at 3 rather than the list size, so ratingStats needs at
                    // least three entries. For example, stepping forward with countStar 1 plays
                    // ratingStats[1] and raises countStar to 2.
                    if (countStar < 3)
                    {
                        PlayAnimationRewards(ratingStats[countStar], true);
                        countStar++;
                    }
                    else
                    {
                        SetStateRewards(0);
                        PlayAllAnimation(false);
                    }

                    break;
                case DirectionAnimStars.Backward:
                    if (countStar > 0)
                    {
                        // Backward acts on the last lit star: with countStar 2 it plays
                        // ratingStats[1] from the end and lowers countStar to 1.
                        PlayAnimationRewards(ratingStats[countStar - 1], false);
                        countStar--;
                    }
                    else
                    {
                        SetStateRewards(3);
                        PlayAllAnimation(true);
                    }

                    break;
            }
        }

        /// <summary>
        /// Проигрывает анимацию актива выдачу награды
        /// </summary>
        /// <param name="star">Какую звезду </param>
        /// <param name="isForward">Ктоим образом проигрывать вперед или назад</param>
        private void PlayAnimationRewards(UIRatingStar star, bool isForward)
        {
            if (isForward)
            {
                star.tc.PlayFormStart();
            }
            else
            {
                star.tc.PlayFormEnd();
            }
        }
    }


}
