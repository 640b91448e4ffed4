/*
 * Shows one role's rating for a character and animates its change after a match. Prepare records
 * the pre-match rating and league as the previous values. Init reads the updated profile, compares
 * the combined sums and plays a win or lose animation, whose bang callback redraws the label and
 * copies the current values into previous. Init then re-runs every 0.8 s through ReInit until both
 * sums match.
 */
using System.Collections.Generic;
using GameCore.Data;
using GameCore.UI.Common;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Rewards
{
	public class UIRewardsRangElement : MonoBehaviour
	{
		public bool isManiak;

		public Sprite sprWinState;
		public Sprite sprLoseState;

		public Sprite sprMainWin;
		public Sprite sprMainLose;

		public UIRatingStars stars;

		[SerializeField]
		private UILabel labelRank;

		[SerializeField]
		List<GalvaroAnimationGlowSparks> winAnimationList;
		[SerializeField]
		List<GalvaroAnimationGlowSparks> loseAnimationList;

		#region

        public int previousLeague = -1;
        public int previousRankPoints = -1;
        public int currentLeague = -1;
        public int currentRankPoints = -1;

        /// <summary>
        /// A league is worth three points: league 2 with 1 point gives 7.
        /// </summary>
        public int previousSum { get { return previousLeague * 3 + (previousRankPoints); } }
        public int currentSum { get { return currentLeague * 3 + (currentRankPoints); } }

		/// <summary>
		/// Must run before the profile is updated with match results, since these values become the
		/// baseline Init compares against.
		/// </summary>
		public void Prepare(int charId)
		{
			DrawValues(Profile.Inst.value.Characters.Get(charId).Rating.value, Profile.Inst.value.Characters.Get(charId).League.value);
		}

		private void DrawValues()
		{
			DrawValues(currentRankPoints, currentLeague);
		}

		private void DrawValues(int rankPoints, int league)
		{
			previousRankPoints = rankPoints;
			previousLeague = league;
			labelRank.text = rankPoints.ToString();
		}
		#endregion
		private bool lastA;
		private bool lastB;
		private int lastC;


         public void Init(bool isManiakReward, bool isWin, int charId)
        {
            lastA    = isManiakReward;
            lastB = isWin;
            lastC = charId;

            // Each widget handles only its own role; lastA to lastC are still stored so ReInit
            // repeats the same call.
            if (isManiakReward != isManiak)
                return;

            // исходные данные - предыдущие значения. Обновляем данные уже из нового профайла.
            {
                currentRankPoints = Profile.Inst.value.Characters.Get(charId).Rating.value;
                currentLeague = Profile.Inst.value.Characters.Get(charId).League.value;
            }

            // Получилось меньше звёзд, чем было до этого.
            if (currentSum < previousSum)
            {
                loseAnimationList[0].Play();
                // On bang, DrawValues copies current into previous, so the next ReInit hits the
                // equal branch and stops.
                loseAnimationList[0].actionOnBang = DrawValues;
            }
            else if (currentSum > previousSum)
            {
                winAnimationList[0].Play();
                winAnimationList[0].actionOnBang = DrawValues;
            }
            else
            {
                DrawValues();

                return;
            }

            // invoke чтобы дошло до аними таймера
            Invoke("ReInit", 0.8f);
        }

        #region ReInit & get methods

        public int GetRangPoint()
        {
            return previousSum;
        }

        /// <summary>
        /// Going from league 2 with 2 points (8) to league 3 with 0 points (9) gives 1. The result
        /// only shows the change until the animation copies current into previous.
        /// </summary>
        public int GetRankDelta()
        {
            return currentSum - previousSum;
        }

        /// <summary>
        /// Looks up league config by the previous league, so it reflects the pre-match league until
        /// the animation settles.
        /// </summary>
        public int GetMinExp()
        {
            return Config.Inst.Leagues[previousLeague].decExp;
        }

        public int GetMaxExp()
        {
            return Config.Inst.Leagues[previousLeague].incExp;
        }

        public int GetMax2Exp()
        {
            return Config.Inst.Leagues[previousLeague].inc2Exp;
        }

        void ReInit()
		{
			Init( lastA, lastB, lastC );
		}

        #endregion
    }
}
