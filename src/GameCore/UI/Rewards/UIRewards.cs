/*
 * Builds and animates the end-of-match reward popup. Awake creates a fixed pool of twelve row
 * elements once. Init reads the finished match from LevelController, fills rows with per-action
 * stats, an optional rank bonus, a rating row and a premium row, then sets titles, backgrounds and
 * sounds by role and end reason and starts the reward counter tweens. The exp and silver fields
 * keep the shown totals, so later bonuses from an ad or premium (via AppointBonus) tween up from
 * them. The close button returns to character selection and unlocks the action queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galvaro.Tools;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.RateUs;
using GameCore.UI.Common;
using GameCore.UI.CharacterSelection;
using GameCore.UI.Map;
using GameCore.UI.Shop;
using UnityEngine;
using Assets.Scripts.GameCore.UI.PopupManager;

namespace GameCore.UI.Rewards
{
	/// <summary>
	/// УИ рангов.
	/// </summary>
	public class UIRewards : MonoBehaviour, IUIPopUpWindow
	{

		/// <summary>
		/// Resolved through the panel pool on every access rather than cached in a field.
		/// </summary>
		public static UIRewards instance { get {
				return StateMachine.PanelPool.GetPopup<UIRewards>();
			}
		}

		/// <summary>
		/// Read only by the rate-us check in Init: a survivor who escapes after being injured
		/// triggers the prompt.
		/// </summary>
		public bool GotInjured { get; set; }

		#region Неразбериха
		public TweenAlpha blackBackTA;
		public TweenScale backgroundTS;

		public UI2DSprite silverClock;
		public UI2DSprite goldClock;

		public UILabel labelTitle;
		public UILabel labelTitleSecond;
		public UILabel labelTime;

		public List<UnityEngine.ParticleSystem> listOfRewardParticles = new List<UnityEngine.ParticleSystem>();
		public GameObject prefabRewardElement;
		public UIGrid grid;

		/// <summary>
		/// Set in Init from the player's data; the close handler looks up the character with it, so
		/// it stays -1 until Init has run.
		/// </summary>
		private int charId = -1;

		private List<UIRewards_Element> listOfElements = new List<UIRewards_Element>();

		[Header("Опыт", order = 1)]
		public TweenValue rewardTV;
		public TweenScale rewardTS;

		[Header("Золото", order = 1)]
		public GameObject goldObj;
		public TweenValue rewardGoldTV;
		public TweenScale rewardGoldTS;

		[Header("Серебро", order = 1)]
		public TweenValue rewardSilverTV;
		public TweenScale rewardSilverTS;

		public UIButton btnClose;
		public UIButton btnWatchADS;

		public UILabel labelWatchADS;

		public GameObject backSurvivalsWin;
		public GameObject backManiakWin;
		public GameObject backLose;

		public UILabel labelDayGoldLimit;

		public Sprite bgIconFrame;

		public Sprite enableBtn;
		public Sprite disabledBtn;

		public Color titleColorWin;
		public Color titleColorLose;

		public Sprite PremiumBackground_active;
		public Sprite PremiumBackground_disactive;
		public Sprite PremiumIcon_active;
		public Sprite PremiumIcon_disactive;

		[SerializeField]
		private UIRewardsRangElement survivalRang;
		[SerializeField]
		private UIRewardsRangElement maniakRang;

		/// <summary>
		/// Totals after any rank bonus, stored by Init as the base from which both AppointBonus
		/// overloads compute and tween.
		/// </summary>
		private int silver;
		private int exp;


		private bool isAwaked;

		/// <summary>
		/// Set when the ad reward callback fires and cleared by Init; it stops the premium bonus
		/// from replacing the ad bonus animation.
		/// </summary>
		private bool _watchedADS;

		private bool inPlus;

		#endregion

		private void Awake()
		{
			// Init calls Awake directly so the pool exists even before Unity has activated the
			// object; the flag keeps the second call from building the grid twice.
			if(isAwaked)
				return;

			isAwaked = true;

			listOfElements.Add(prefabRewardElement.GetComponent<UIRewards_Element>());

			// Builds a 3 by 4 grid with 155-unit spacing. Cell (0,0) is the prefab itself, so 11
			// clones are added, for 12 elements in all. For example, row 1, column 2 sits 310
			// right of and 155 below the prefab.
			for(int i = 0; i < 3; i++)
			{
				for(int k=0;k<4;k++)
				{
					if(i + k == 0)
					{
						continue;
					}
					var rewardElement = NGUITools.AddChild(prefabRewardElement.transform.parent.gameObject, prefabRewardElement).GetComponent<UIRewards_Element>();
					rewardElement.transform.localPosition = prefabRewardElement.transform.localPosition + Vector3.right * (k * 155) + Vector3.down * (i * 155);
					listOfElements.Add(rewardElement);
				}
			}


			EventDelegate.Add(btnClose.onClick, delegate {
				AudioManager.Play("menu_buy_item");

                // Restores character selection for the role of the character shown in this popup
                // before hiding it.
                UICharacterSelection.instance.InitScreen(Profile.Inst.value.Characters.Get(charId).Role);

                ReactiveUI.SetActiveSafe(gameObject,false);

				// Released after hiding so queued actions held while the popup was up can proceed.
				ActionQueueController.Inst.Unlock();
			});

			EventDelegate.Add(btnWatchADS.onClick, delegate
			{
				AudioManager.Play("menu_blocked");

				// The button sound plays even when the double reward is no longer available.
				if(Profile.Inst.value.DoubleRewardAvailable.value == false)
				{
					return;
				}


				// The completion callback requests the bonus from the server with AppointBonus as
				// the result handler, then marks the ad as watched.
				AdsController.Show(
					 AdsPlacement.MatchReward,
					Config.Inst.GetCommonProp(CommonProp.RewardX2AdsValue),
					() => {
						RestClient.Inst.CallGetBonusReward(AppointBonus);
						AudioManager.Play("menu_buy_item");
						_watchedADS = true;
					});
			});
		}

		public static void BackButtonAction()
		{
			AudioManager.Play("menu_click");

			StateMachine.State = StateMachine.GameState.CharacterSelection;
		}

		public void Prepare(int charId)
		{
			survivalRang.Prepare(charId);
			maniakRang.Prepare(charId);
		}

		public void AppointBonus(bool watchedADS)
		{
			if(watchedADS == false)
			{
				return;
			}
			#region F tween

			// Adds the configured percentage to the stored totals and tweens from the old value to
			// the new one, e.g. exp 200 at 50 percent gives 300. The stored fields themselves stay
			// unchanged.
			float bonus = Config.Inst.GetCommonProp(CommonProp.RewardX2Percent) / 100f;
			var expTotal = (int)(exp * (1 + bonus));
			var silverTotal = (int)(silver * (1 + bonus));

			PrepareTweenReward(rewardTV, rewardTS, exp, expTotal);
			PrepareTweenReward(rewardSilverTV, rewardSilverTS, silver, silverTotal);
			PlaySound();

			GalvaroTweensAnimator.PlayFormEnd(btnWatchADS.GetComponent<TweenScale>());

			#endregion
		}

		public void AppointBonus(int bonus)
		{
			// Skipped once an ad was watched so the premium bonus cannot overwrite the ad bonus
			// tween.
			if(_watchedADS == true)
			{
				return;
			}
			#region F tween

			// Same scaling as the ad overload but with the given percentage: exp 200 at 25 gives
			// 250, with the int cast truncating any fraction.
			var b = bonus / 100f;
			var expTotal = (int)(exp * (1 + b));
			var silverTotal = (int)(silver * (1 + b));

			PrepareTweenReward(rewardTV, rewardTS, exp, expTotal);
			PrepareTweenReward(rewardSilverTV, rewardSilverTS, silver, silverTotal);
			PlaySound();

			// The ad button is hidden for premium players, so its tween is only played when it is
			// showing.
			if(btnWatchADS.isActiveAndEnabled == true)
			{
				GalvaroTweensAnimator.PlayFormEnd(btnWatchADS.GetComponent<TweenScale>());
			}

			#endregion
		}

		public void Init()
		{
			Awake();

			UIMap.inst.SetActiveSafe(false);

			// Emission is set to zero so particles from an earlier display stop spawning.
			ResetParticles();

			_watchedADS = false;

			PopupManager.Instance.CloseNonPriorityPopupDialogs();

			UIDialogs.inst.ForcedFinish();

			var pd = LevelController.me.playerData;
			charId = pd.characterId;
			bool isManiak=pd.role == Role.Maniac;

			// Every pooled row is cleared first because only the rows needed for this match are
			// filled again below.
			foreach (var res in listOfElements)
			{
				res.SetNull();
			}


			int listIndex = 0;

			{

				var res = LevelController.gameResult;

				var partOfTotalGold = res.Stats;

				int expPercent = Config.Inst.GetCommonProp(CommonProp.RewardX2Percent);

				// Experience is summed over every stat entry, not only the ones shown as rows.
				int AllExp = partOfTotalGold.Sum(val => val.Value.Exp);

				int AllGold = LevelController.gameResult.Gold;

				int silver = LevelController.gameResult.Silver;

				// Falls back to zero escaped survivors when no level object is present.
				int escapedSurvivors = LevelController.level == null ? 0 : LevelController.level.escapedSurvivors.value;


				goldObj.SetActiveSafe(AllGold != 0);


				var dayGoldLimit = Profile.Inst.value.DailyGoldAvailable.value;

				// The limit notice is shown only when no daily gold remains; the format then
				// receives max minus 0, i.e. max, for both placeholders.
				labelDayGoldLimit.SetActiveSafe(dayGoldLimit == 0);

				if(dayGoldLimit == 0)
				{
					var max = Config.Inst.GetCommonProp(CommonProp.DailyGoldRewardLimit);
					var text = UII2Localize.Inst.GetLocalization("Reword_GoldLimit");

					labelDayGoldLimit.text = string.Format(text, max - dayGoldLimit, max);
				}


				grid.Reposition();

				if((AllExp > 0) || (silver > 0))
				{
					PlaySound();
				}

				{
					var text = UII2Localize.Inst.GetLocalization("Reward_ADSBonus");

					labelWatchADS.text = string.Format(text, expPercent);
				}

				// Each role reads seven fixed keys in a fixed display order. When any stat exists,
				// all seven keys of that role must be present, since the indexer is used directly.
				// AddStat skips rows with no exp and no gold, so listIndex ends between 0 and 7.
				if(partOfTotalGold.Keys.Count > 0)
				{
					if(isManiak != true)
					{
						AddStat( 7,partOfTotalGold[3], "PlayerStat_SurvivorRepair", ref listIndex );
						AddStat( 6, partOfTotalGold[1], "PlayerStat_SurvivorHeal", ref listIndex );
						AddStat( 9, partOfTotalGold[2], "PlayerStat_SurvivorFree", ref listIndex );
						AddStat( 17, partOfTotalGold[4], "PlayerStat_SurvivorOpenGate", ref listIndex );
						AddStat( 10, partOfTotalGold[6], "PlayerStat_SurvivorEscapeOther", ref listIndex );
						AddStat( 8, partOfTotalGold[5], "PlayerStat_SurvivorEscape", ref listIndex );
						AddStat( 18, partOfTotalGold[7], "PlayerStat_SurvivorWin", ref listIndex );
					}
					else
					{
						AddStat( 2, partOfTotalGold[101], "PlayerStat_ManiacHit", ref listIndex );
						AddStat( 3, partOfTotalGold[102], "PlayerStat_ManiacCatch", ref listIndex );
						AddStat( 1, partOfTotalGold[103], "PlayerStat_ManiacKill", ref listIndex );
						AddStat( 13, partOfTotalGold[104], "PlayerStat_ManiacDoor", ref listIndex );
						AddStat( 14, partOfTotalGold[105], "PlayerStat_ManiacGenerator", ref listIndex );
						AddStat(19, partOfTotalGold[107], "PlayerStat_ManiacGate", ref listIndex);
						AddStat( 8, partOfTotalGold[106], "PlayerStat_ManiacWin", ref listIndex );
					}
				}



				{
					var win = res.Win;
					var condition = (GameSimulation.Core.EndGameReason)res.Reason;

					// Only PlayerLeft and NoAliveSurvivors set the maniac titles. For
					// NoAliveSurvivors the escaped count from 0 to 4 picks the text pair, and any
					// other count leaves both lines empty.
					if(isManiak)
					{
						switch(condition)
						{
							case GameSimulation.Core.EndGameReason.PlayerLeft:
								labelTitle.text = UII2Localize.Inst.GetLocalization("Rewards_message_youGotOut");
								labelTitleSecond.text = string.Empty;
								break;
							case GameSimulation.Core.EndGameReason.NoAliveSurvivors:

                                string labelTitlelocale = string.Empty;
                                string labelTitleSecondlocale = string.Empty;

                                switch(escapedSurvivors)
								{
									case 0:
                                        
										labelTitlelocale = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitle_youKilledEveryone");
										labelTitleSecondlocale = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitleSecond_youKilledEveryone");
										break;

									case 1:
										labelTitlelocale = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitle_oneSurvived");
										labelTitleSecondlocale = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitleSecond_oneSurvived");
										break;

									case 2:
										labelTitlelocale = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitle_twoSurvived");
										labelTitleSecondlocale = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitleSecond_twoSurvived");
										break;

									case 3:
										labelTitlelocale = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitle_threeSurvived");
										labelTitleSecondlocale = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitleSecond_threeSurvived");
										break;

									case 4:
										labelTitlelocale = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitle_allSurvived");
										labelTitleSecondlocale = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitleSecond_allSurvived");
										break;
								}

								labelTitle.text = labelTitlelocale;
								labelTitleSecond.text = labelTitleSecondlocale;
								break;
						}

						backManiakWin.SetActiveSafe(win);
						backLose.SetActiveSafe(!win);
						backSurvivalsWin.SetActiveFast(false);
					}
					else
					{
						switch(condition)
						{
							case GameSimulation.Core.EndGameReason.PlayerLeft:
                                
								labelTitle.text = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitle_youLeft");
								labelTitleSecond.text = string.Empty;
								break;
							case GameSimulation.Core.EndGameReason.ManiacLeft:
                                
								labelTitle.text = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitle_maniacLeft");
								labelTitleSecond.text = string.Empty;
								break;
							case GameSimulation.Core.EndGameReason.Escaped:
                                
								labelTitle.text = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitle_youSaved");

								// Subtracting one before matching means 3 escaped selects the
								// two-survivor text, while 1 escaped, or 5 or more, leaves the
								// second line empty.
								switch(escapedSurvivors - 1)
								{
                                    case 1:
										labelTitleSecond.text = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitleSecond_AndOneSurvivorEscaped");
										break;

									case 2:
										labelTitleSecond.text = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitleSecond_AndTwoSurvivorEscaped");
										break;

									case 3:
										labelTitleSecond.text = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitleSecond_AndThreeSurvivorEscaped");
										break;
									default:
										labelTitleSecond.text = string.Empty;
										break;
								}

								break;
							case GameSimulation.Core.EndGameReason.Dead:
                                
								labelTitle.text = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitle_youDead");
                                
								// Unlike the Escaped case the count is used as is, so 1 escaped
								// selects the one-survivor text.
								switch(escapedSurvivors)
								{
									case 1:
										labelTitleSecond.text = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitleSecond_ButOneSurvivorEscaped");
										break;

									case 2:
										labelTitleSecond.text = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitleSecond_ButTwoSurvivorEscaped");
										break;

									case 3:
										labelTitleSecond.text = UII2Localize.Inst.GetLocalization("Rewards_message_labelTitleSecond_ButThreeSurvivorEscaped");
										break;

									default:
										labelTitleSecond.text = string.Empty;
										break;
								}

								break;
						}

						backSurvivalsWin.SetActiveSafe(win);
						backLose.SetActiveFast(!win);
						backManiakWin.SetActiveSafe(false);
					}

					if(win)
					{
						labelTitle.color = titleColorWin;
						labelTitleSecond.color = titleColorWin;

						AudioManager.Play(isManiak == false ? "rewards_win_surv" : "rewards_win_man");
					}
					else
					{
						labelTitle.color = titleColorLose;
						labelTitleSecond.color = titleColorLose;

						AudioManager.Play(isManiak == false ? "rewards_loose_surv" : "rewards_loose_man");
					}



					{
						// rate us :3

						bool shouldShowRateUs =
							(isManiak  && (AllExp > Config.Inst.GetCommonProp(CommonProp.ShowRateUsMinExpManiac))) ||
							(isManiak == false && GotInjured && condition == GameSimulation.Core.EndGameReason.Escaped);

						// Shown for a maniac whose total experience exceeds the configured
						// minimum, or for a survivor who escaped after being injured.
						if(shouldShowRateUs)
						{
							RateUsController.ShowRateUs();
						}


						// Pre-bonus experience is kept for the rating message, which reports base
						// and bonus separately.
						int AllExp_old = AllExp;

						// A rank bonus uses one row and scales both totals, but only when
						// something was earned: 150 exp at 20 percent becomes 180, giving deltaExp
						// 30.
						if(res.BonusPercents > 0)
						{
							if((AllExp > 0) || (silver > 0))
							{
								listOfElements[listIndex].InitRankBonus(listIndex, res.BonusPercents, pd.role);

								float bonus = res.BonusPercents * .01f;

								AllExp = (int)(AllExp * (1 + bonus));
								silver = (int)(silver * (1 + bonus));

								listIndex++;
							}
						}

						var deltaExp = AllExp - AllExp_old;


						// Stored after the rank bonus so later ad or premium bonuses build on the
						// boosted totals.
						exp = AllExp;
						this.silver = silver;

						PrepareTweenReward(rewardTV, rewardTS, 0, AllExp);
						PrepareTweenReward(rewardGoldTV, rewardGoldTS, 0, AllGold);
						PrepareTweenReward(rewardSilverTV, rewardSilverTS, 0, silver);

						StateMachine.Instance.ActivatePopup(typeof(UIRewards));

						GalvaroTweensAnimator.PlayFormStart(backgroundTS);
						GalvaroTweensAnimator.PlayFormStart(blackBackTA);


						// Extra delay for the close button when the ad button animates in first.
						float buttonADSDelay = 0;

						bool s_BonusADS_button = Profile.Inst.value.DoubleRewardAvailable.value && (AllExp > 0 || silver > 0);
						bool premiumActive = Profile.Inst.value.PremiumActive.value;

						TweenScale tsADS = btnWatchADS.GetComponent<TweenScale>();
						GalvaroTweensAnimator.SetNull(tsADS);
						tsADS.enabled = false;

						// Premium players never see the ad button, but its tween still starts
						// whenever the ad bonus condition holds.
						btnWatchADS.SetActiveSafe(premiumActive == true ? false : s_BonusADS_button);
						if(s_BonusADS_button)
						{
							tsADS.enabled = true;
							// PrepareTweenReward set the experience tween's delay to 0.4, so the
							// ad button starts at 0.4 plus that tween's duration, right as the
							// counter finishes.
							tsADS.delay = rewardTV.delay + rewardTV.duration;
							GalvaroTweensAnimator.PlayFormStart(tsADS);

							buttonADSDelay = .45f;
						}

						{

							TweenScale ts = btnClose.GetComponent<TweenScale>();
							// Without the ad button, the close button appears when the experience
							// counter finishes; with it, 0.45 s later.
							ts.delay = rewardTV.delay + rewardTV.duration + buttonADSDelay;
							GalvaroTweensAnimator.PlayFormStart(ts);

							var text = UII2Localize.Inst.GetLocalization("Rewaeds_NextButton_label_pickUp");
							btnClose.transform.GetChild(0).GetComponent<UILabel>().text = text;


							// делаем таблицу
							listOfElements[listIndex].Init(listIndex);
							// The row at listIndex was just initialised and becomes the rating row
							// below. Both rating widgets receive Init, but only the one whose role
							// matches reacts.
							survivalRang.Init(isManiak, win, charId);
							maniakRang.Init(isManiak, win, charId);


							int rankPointDelta = 0;

							if(isManiak == false)
							{
								rankPointDelta = survivalRang.GetRankDelta();
								listOfElements[listIndex].InitRating(listIndex, survivalRang);
								// Max rating is reported when the league equals 100 and the rank
								// did not change. The delta is read right after Init, while the
								// widget still holds the pre-match values as previous.
								SendMessageRang(listIndex, rankPointDelta, AllExp_old, deltaExp, survivalRang.currentLeague == 100 && rankPointDelta == 0, isManiak);

							}
							else
							{
								rankPointDelta = maniakRang.GetRankDelta();
								listOfElements[listIndex].InitRating(listIndex, maniakRang);
								SendMessageRang(listIndex, rankPointDelta, AllExp_old, deltaExp, maniakRang.currentLeague == 100 && rankPointDelta == 0, isManiak);
							}

							//prem
							if(Config.Inst.GetCommonProp(CommonProp.PremiumActivateMod) != 0)
							{
								// Integer division truncates: exp 180 at 10 percent gives 18.
								var exp_prem = (exp * UIShop_Premium.BonusPercent) / 100;
								var silver_prem = (silver * UIShop_Premium.BonusPercent) / 100;

								// Pre-increment places the premium row after the rating row.
								// Indices peak at 9 (seven stats, rank bonus, rating, premium),
								// within the 12 pooled rows.
								listOfElements[++listIndex].InitPremiun(listIndex, exp_prem, silver_prem);
								if(Profile.Inst.value.PremiumActive.value)
								{

									// For premium players, WaitAnim applies the bonus once the
									// row's animation time has passed.
									StartCoroutine(WaitAnim(listOfElements[listIndex++].TimeAnimation));
								}
							}
							SetGameTime(win, res.Time);
						}
					}
				}

			}
		}

		private void SendMessageRang(int idElement, int rankDelta, int basicExp, int bonusExp, bool maxRank, bool isManiac)
		{
			string text = string.Empty;
			string locale = string.Empty;
			// Max rating takes precedence; otherwise the text includes bonus experience only if
			// the rank bonus added some.
			if(maxRank)
			{
				text = UII2Localize.Inst.GetLocalization("Rewards_message_maxRating");

			}
			else if(bonusExp > 0)
			{
				locale = isManiac == false ? "Rewards_message_survivorBonus" : "Rewards_message_maniacBonus";
				locale = UII2Localize.Inst.GetLocalization(locale);
				text = string.Format(locale, rankDelta, basicExp, bonusExp);
				
			}
			else
			{
				locale = isManiac == false ? "Rewards_message_survivorNoBonus" : "Rewards_message_maniacNoBonus";
				locale = UII2Localize.Inst.GetLocalization(locale);
				text = string.Format(locale, rankDelta, basicExp);
			}

			listOfElements[idElement].thisDescription = text;

		}

		private void SetGameTime(bool isWin, float time)
		{
			if(isWin)
			{
				labelTime.color = titleColorWin;
			}
			else
			{
				labelTime.color = titleColorLose;
			}

			goldClock.SetActiveSafe(isWin);
			silverClock.SetActiveSafe(!isWin);

			// TimeSpan.Minutes drops hours, so 125.7 s shows 2:05 and 3725 s also shows 2:05.
			TimeSpan ts = TimeSpan.FromSeconds(time);

			labelTime.text = $"{ts.Minutes}:{ts.Seconds:D2}";
		}

		private void AddStat(int iconId, EndGameMessage.Types.Stat stat, string text, ref int counter)
		{
			if(stat.Exp > 0 || stat.Gold > 0)
			{
				// The indexer's counter++ is evaluated before the arguments, so counter - 1 passes
				// the index of the row just filled.
				listOfElements[counter++].Init(iconId, stat.Exp, stat.Gold, text, counter - 1);
			}
		}

		private void PrepareTweenReward(TweenValue tv, TweenScale ts, int from, int to)
		{
			tv.from = from;
			tv.to = to;
			// A fixed 0.4 s delay; the ad and close buttons time their entrance from this.
			tv.delay = .4f;
			GalvaroTweensAnimator.PlayFormStart(tv);
			GalvaroTweensAnimator.SetNull(ts);
		}

		private void PlaySound()
		{
			// Cleared before adding so repeated calls do not stack handlers on the experience
			// tween.
			rewardTV.onFinished.Clear();
			EventDelegate.Add(rewardTV.onFinished, delegate
			{
			});

		}

		public IEnumerator WaitAnim(float time)
		{
			yield return new WaitForSeconds(time);

			// Does nothing if an ad was watched in the meantime, because AppointBonus(int) checks
			// _watchedADS.
			AppointBonus( UIShop_Premium.BonusPercent );
		}

		#region Частицы

		private void ResetParticles()
		{
			UpdateParticles(0);
		}

		#pragma warning disable
		private void UpdateParticles(int emmision)
		{
			foreach(ParticleSystem ps in listOfRewardParticles)
			{
				ps.emissionRate = emmision;
			}
		}
		#pragma warning restore
		#endregion
	}



}
