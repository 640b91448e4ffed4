/*
 * A single reward tile on the rewards screen, set up through one of several Init variants:
 * experience and gold, empty rating, rank bonus, league rating with stars, or premium. Each
 * variant first calls ResetItem to restore default sizes, positions, background and texts, and to
 * destroy any stars copy left from an earlier setup. It then sets its own icon and labels, starts
 * the staggered scale-in through PlayAnimation, and replaces the button's click handler with a
 * tooltip or popup action. stepNum is the tile's place in the sequence and sets its appearance
 * delay. The rating variant also runs AnimStars, which moves the stars and changes the league
 * number through UpdateRatingCount.
 */
using UnityEngine;
using System;
using System.Collections;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.Tools;
using GameCore.UI;
using GameCore.UI.Common;
using GameCore.UI.Map;
using Galvaro.Tools;
using UnityEngine.Assertions;
using ZergRush;


namespace GameCore.UI.Rewards
{
    public class UIRewards_Element : MonoBehaviour
    {
        /// <summary>
        /// Returns the same UILabel as labelValue, so writing rank-bonus text overwrites the value
        /// text, and clearing either one clears both.
        /// </summary>
        public UILabel rankBonusLabel
        {
            get
            {
               return labelValue;
            }
        }

        /// <summary>
        /// Length of each tile's scale-in, in seconds.
        /// </summary>
        public const float duration = 0.5f;
        /// <summary>
        /// Gap between the start times of consecutive steps, in seconds.
        /// </summary>
        public const float delay = 0.4f;

        /// <summary>
        /// Time until this tile's scale tween ends, as tween delay plus duration, or 1 when the
        /// object has no TweenScale. After PlayAnimation(2) this is 1.2 + 0.5 = 1.7 seconds.
        /// </summary>
        public float TimeAnimation
        {
            get
            {
                var tween = this.gameObject.GetComponent<TweenScale>();
                if (tween != null)
                    return tween.delay + tween.duration;
                return 1;
            }
        }

        /// <summary>
        /// 0.5 - 0.1 = 0.4 seconds before step 0 appears; step n then starts at 0.4 + 0.4·n, so
        /// step 2 starts at 1.2 seconds.
        /// </summary>
        public const float startDelay = duration - 0.1f;

        /// <summary>
        /// Tooltip text for OnPressFrame, OnPressRatingFrame and OnPressRankBonusFrame. Only the
        /// tag Init and InitRankBonus assign it, and ResetItem does not clear it, so other variants
        /// show whatever an earlier setup left.
        /// </summary>
        public string thisDescription = String.Empty;

        public UI2DSprite blackout;
        public UI2DSprite sprIcon;
        public UILabel labelValue;
        public UILabel rankValue;

        /// <summary>
        /// Copy of the stars object made by InitRating; ResetItem destroys it so repeated setups do
        /// not pile up copies.
        /// </summary>
        UIRatingStars _stars;

        /// <summary>
        /// expCount and goldCount are passed to the progress tooltip in OnPressFrame.
        /// </summary>
        private int expCount;
        private int goldCount;
        private const string ACTIVE_PREMIUM_DESCRIPTION_TAG = "Rewards_premium_tooltip";
        /// <summary>
        /// League number currently shown in rankValue. InitRating sets it and UpdateRatingCount
        /// steps it.
        /// </summary>
        private int rang = 0;

        /// <summary>
        /// Turns on the blackout overlay, localizes tag and stores it as the tooltip text, then
        /// delegates with an empty rank text. ResetItem does not touch blackout, so the overlay
        /// stays on.
        /// </summary>
        public void Init(int iconCount, int exp, int gold, string tag, int stepNum)
        {
            ReactiveUI.SetActiveSafe(blackout, true);
            var description = UII2Localize.Inst.GetLocalization(tag);
            thisDescription = description;
            Init(iconCount, exp, gold, String.Empty, description, stepNum);
        }

        /// <summary>
        /// iconCount selects the reward icon. exp is shown as text and kept, along with gold, for
        /// the progress tooltip.
        /// </summary>
        public void Init(int iconCount, int exp, int gold, string rankText, string description, int stepNum)
        {
            ResetItem();
            ReactiveUI.SetActiveSafe(this.gameObject, true);
            sprIcon.transform.localPosition = new Vector3(0, 15, 0);
            sprIcon.sprite2D = ResourceCollection.MainResourcesCollection.GetReward_Icon(iconCount);
            labelValue.enabled = true;
            // Adding the int to an empty string converts it to text, so 250 becomes "250".
            labelValue.text = string.Empty + exp;
            rankValue.text = rankText;
            PlayAnimation(stepNum);
            this.expCount = exp;
            this.goldCount = gold;
            // Clear followed by Add leaves OnPressFrame as the only click handler.
            GetComponent<GalvaroSimpleButton>().onClick.Clear();
            EventDelegate.Add(GetComponent<GalvaroSimpleButton>().onClick, OnPressFrame);
        }

        /// <summary>
        /// Restores the default layout: a 115×115 icon at y 15, rank text at y -5, value text at y
        /// -55, the standard frame from UIRewards, white value text, empty texts and no click
        /// handlers. Every Init variant calls this first so settings from an earlier use of the
        /// same tile do not carry over. It leaves blackout and the active state unchanged.
        /// </summary>
        public void ResetItem()
        {
            var btn = GetComponent<GalvaroSimpleButton>();
            btn.onClick.Clear();
            sprIcon.width = 115;
            sprIcon.height = 115;
            sprIcon.fixedAspect = false;
            sprIcon.transform.localPosition = new Vector3(0,15);
            rankValue.transform.localPosition = new Vector3(0,-5);
            labelValue.transform.localPosition = new Vector3(0,-55);
            this.GetComponent<UI2DSprite>().sprite2D = UIRewards.instance.bgIconFrame;
            labelValue.color = Color.white;
            rankBonusLabel.text = string.Empty;
            rankValue.text = string.Empty;
            labelValue.text = string.Empty;
            if (_stars != null)
                Destroy(_stars.gameObject);
        }

        /// <summary>
        /// Empty rating tile: a larger, centred 160×160 icon with no sprite and the blackout
        /// hidden. A click plays the blocked sound and shows thisDescription as an earlier setup
        /// left it.
        /// </summary>
        public void Init(int stepNum)
        {
            ResetItem();
            sprIcon.width = 160;
            sprIcon.height = 160;
            sprIcon.transform.localPosition = Vector3.zero;
            ReactiveUI.SetActiveSafe(blackout, false);
            ReactiveUI.SetActiveSafe(this.gameObject, true);
            sprIcon.sprite2D = null;
            // Shifted from ResetItem's x of 0, so the label ends at (47, -55).
            labelValue.transform.localPosition += Vector3.right*47;
            labelValue.text = string.Empty;
            rankValue.text = string.Empty;

            PlayAnimation(stepNum);

            GetComponent<GalvaroSimpleButton>().onClick.Clear();
            EventDelegate.Add(GetComponent<GalvaroSimpleButton>().onClick, OnPressRatingFrame);
        }

        /// <summary>
        /// Rank-bonus tile. role selects the icon, the label shows the bonus (15 becomes "+15%")
        /// through the rankBonusLabel alias, and the tooltip text comes from the "RankBonusTooltip"
        /// term.
        /// </summary>
        public void InitRankBonus(int stepNum, int bonusPercents, Role role)
        {
            ResetItem();
            sprIcon.width = 160;
            sprIcon.height = 160;
            sprIcon.transform.localPosition = Vector3.zero;
            ReactiveUI.SetActiveSafe(blackout, true);
            ReactiveUI.SetActiveSafe(this.gameObject, true);
            sprIcon.sprite2D = ResourceCollection.MainResourcesCollection.GetRankBonus_Icon(role);
            this.rankBonusLabel.enabled = true;
            rankBonusLabel.text = "+" + bonusPercents + "%";
            thisDescription = UII2Localize.Inst.GetLocalization("RankBonusTooltip");
            PlayAnimation(stepNum);

            GetComponent<GalvaroSimpleButton>().onClick.Clear();
            EventDelegate.Add(GetComponent<GalvaroSimpleButton>().onClick, OnPressRankBonusFrame);
        }
        /// <summary>
        /// League tile. isManiak chooses the maniac or survivor icon and the offset of the rank
        /// text. A copy of rangElement's stars is placed under blackout, 76 units up, and set to
        /// previousRankPoints. rankValue starts at previousLeague, and AnimStars then plays the
        /// change.
        /// </summary>
        public void InitRating(int stepNum, UIRewardsRangElement rangElement)
        {
            var role = rangElement.isManiak ? Role.Maniac : Role.Survivor;
            ResetItem();
            sprIcon.width = 100;
            sprIcon.height = 100;
            sprIcon.transform.localPosition = new Vector2(0, 14);
            rankValue.transform.localPosition = role == Role.Survivor? new Vector2(2, 11) : new Vector2(-1 , 6);
            ReactiveUI.SetActiveSafe(blackout, true);
            ReactiveUI.SetActiveSafe(this.gameObject, true);
            sprIcon.sprite2D = ResourceCollection.MainResourcesCollection.GetRatingIcon_Icon(role);
            var starsGo = NGUITools.AddChild(blackout.gameObject, rangElement.stars.gameObject);
            starsGo.name = "stars";
            starsGo.transform.localPosition = new Vector2(0, 76);
            _stars = starsGo.GetComponent<UIRatingStars>();
            _stars.SetStateRewards(rangElement.previousRankPoints);
            // A positive rank delta selects the win background and a negative one the lose
            // background; a zero delta keeps ResetItem's default frame.
            if (rangElement.GetRankDelta()>0)
            {
                this.gameObject.GetComponent<UI2DSprite>().sprite2D = rangElement.sprMainWin;
            }
            else if (rangElement.GetRankDelta() < 0)
            {
                this.gameObject.GetComponent<UI2DSprite>().sprite2D = rangElement.sprMainLose;
            }

            rankBonusLabel.text = string.Empty;
            rang = rangElement.previousLeague;
            rankValue.text = string.Empty + rang;
            PlayAnimation(stepNum);
            // The stars start one stagger step after the tile's own tween delay. For stepNum 1 the
            // tile appears at 0.4 + 0.4 = 0.8 seconds and the stars start at 0.4 + 0.4·2 = 1.2
            // seconds.
            StartCoroutine(AnimStars(_stars, startDelay + delay*(stepNum + 1), rangElement.GetRankDelta()));

            GetComponent<GalvaroSimpleButton>().onClick.Clear();
            // The click shows thisDescription, which this method does not set.
            EventDelegate.Add(GetComponent<GalvaroSimpleButton>().onClick, OnPressRankBonusFrame);
        }

        /// <summary>
        /// Premium tile bound to the profile's PremiumActive value. Each time the callback runs, it
        /// clears the button and adds one handler. Active premium gets a gold-tinted
        /// "+BonusPercent%" label and a tooltip; inactive premium gets a gray "+0%" label and opens
        /// the purchase popup.
        /// </summary>
        public void InitPremiun(int stepNum, int expBonus, int silverBonus)
        {
            ResetItem();
            sprIcon.width = 115;
            sprIcon.height = 115;
            sprIcon.fixedAspect = true;
            labelValue.transform.localPosition = new Vector3(0, -52);
            sprIcon.transform.localPosition = new Vector2(0, 14);
            ReactiveUI.SetActiveSafe(this.gameObject, true);
            var background = this.GetComponent<UI2DSprite>();
            var btn = GetComponent<GalvaroSimpleButton>();
            Profile.Inst.value.PremiumActive.Bind(isActive =>
                                                      {
                                                          btn.onClick.Clear();
                                                          if (isActive)
                                                          {
                                                              sprIcon.sprite2D = UIRewards.instance.PremiumIcon_active;
                                                              background.sprite2D = UIRewards.instance.PremiumBackground_active;
                                                              labelValue.text = "+" + UI.Shop.UIShop_Premium.BonusPercent + "%";
                                                              labelValue.color = new Color(1, 0.8f, 0);
                                                              // Arguments follow OnPressPremiumActiveFrame's
                                                              // (silver, exp) order.
                                                              EventDelegate.Add(btn.onClick, () => OnPressPremiumActiveFrame(silverBonus, expBonus));
                                                          }
                                                          else
                                                          {
                                                              sprIcon.sprite2D = UIRewards.instance.PremiumIcon_disactive;
                                                              background.sprite2D = UIRewards.instance.PremiumBackground_disactive;
                                                              labelValue.text = "+" + 0 +"%";
                                                              labelValue.color = Color.gray;
                                                              EventDelegate.Add(btn.onClick, OnPressPremiumDisactiveFrame);
                                                          }
                                                      });
            PlayAnimation(stepNum);
        }

        /// <summary>
        /// Hides the tile; it can be shown again by any Init variant.
        /// </summary>
        public void SetNull()
        {
            ReactiveUI.SetActiveSafe(this.gameObject, false);
        }

        /// <summary>
        /// Fills the localized premium tooltip with exp as {0} and silver as {1}, plays a click,
        /// and shows the text in a bubble 75 units above the tile.
        /// </summary>
        void OnPressPremiumActiveFrame(int silver, int exp)
        {
            var localized = I2.Loc.LocalizationManager.GetTranslation(ACTIVE_PREMIUM_DESCRIPTION_TAG);
            localized = string.Format(localized, exp, silver);
            AudioManager.Play("menu_click");
            TooltipManager.instance.SetSpeachText(this.gameObject, localized, 5, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 75, true);
        }
        /// <summary>
        /// Inactive premium: plays a click and asks the popup manager for a unique, normal-priority
        /// UIPremiumPopup.
        /// </summary>
        void OnPressPremiumDisactiveFrame()
        {
            AudioManager.Play("menu_click");
            Assets.Scripts.GameCore.UI.PopupManager.PopupManager.Instance.InitializeDialog<UIPremiumPopup>(Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.PopupType.Unique, Assets.Scripts.GameCore.UI.PopupManager.PriorityOfPopupDialog.Normal);
        }
        /// <summary>
        /// Plays the blocked sound and shows thisDescription in a bubble 75 units above the tile;
        /// the 5 and true are passed through to TooltipManager.
        /// </summary>
        void OnPressRatingFrame()
        {
            AudioManager.Play("menu_blocked");
            TooltipManager.instance.SetSpeachText(this.gameObject, thisDescription, 5, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 75, true);
        }
        void OnPressRankBonusFrame()
        {
            AudioManager.Play("menu_blocked");
            TooltipManager.instance.SetSpeachText(this.gameObject, thisDescription, 5, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 75, true);
        }
        /// <summary>
        /// Progress tooltip built from the stored description, experience and gold.
        /// </summary>
        void OnPressFrame()
        {
            AudioManager.Play("menu_blocked");
            TooltipManager.instance.SetProgressText(this.gameObject, thisDescription, expCount, Vector3.up * 75, goldCount);
        }

        /// <summary>
        /// After startDelay, steps the stars once every 0.5 seconds, |addStars| times, backward
        /// when addStars is negative. When the stars read 0 while going backward, or 3 while going
        /// forward, the league number changes by one and count gains one, so a league boundary
        /// costs an extra step instead of one of the earned stars. With addStars +2 and the stars
        /// reading 3 on the second pass, the league rises by one and the loop runs three times.
        /// </summary>
        public IEnumerator AnimStars(UIRatingStars stars, float startDelay, int addStars)
        {
            yield return new WaitForSeconds(startDelay);
            var count = Mathf.Abs(addStars);
            // Mathf.Sign returns 1 for 0, but a zero delta gives count 0, so the loop does not
            // run.
            var dir = Mathf.Sign(addStars) < 0 ? DirectionAnimStars.Backward : DirectionAnimStars.Forward;
            while (count > 0)
            {
                if (stars.CountStar == 0 && dir == DirectionAnimStars.Backward)
                {
                    UpdateRatingCount(-1);
                    count ++;
                }
                else if (stars.CountStar == 3 && dir == DirectionAnimStars.Forward)
                {
                    UpdateRatingCount(1);
                    count ++;
                }
                stars.StartAnim(dir);
                count--;
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// Moves rang by delta, redraws the number, and replays the rank text's scale tween from
        /// the start as a pulse.
        /// </summary>
        public void UpdateRatingCount(int delta)
        {
            rang += delta;
            rankValue.text = string.Empty + rang;
            var scaleAnim = rankValue.GetComponent<TweenScale>();
            GalvaroTweensAnimator.PlayFormStart(scaleAnim);
        }

        /// <summary>
        /// Resets the tile's scale tween, sets its delay to delay·stepNum + startDelay (step 0
        /// starts at 0.4 seconds, step 3 at 1.6) and its duration to 0.5, replays it, and schedules
        /// the appear sound with the same delay. A tile without a TweenScale gets neither animation
        /// nor sound.
        /// </summary>
        private void PlayAnimation(int stepNum)
        {
            TweenScale scale = this.gameObject.GetComponent<TweenScale>();
            if (scale != null)
            {
                GalvaroTweensAnimator.SetNull(scale);
                scale.delay = delay*stepNum + startDelay;
                scale.duration = duration;
                GalvaroTweensAnimator.PlayFormStart(scale);
                AudioManager.Play("rewards_reward_appear",scale.delay);
            }
        }
    }
}
