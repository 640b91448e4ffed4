/*
 * Drives one floating map button that offers an ability against a single game target such as a
 * generator, player or cage. Init registers the button in static lookups, styles it from the
 * ability and its carrier's role, and subscribes to the target status. Progress drives the border
 * fill, status flags drive colour, visibility and label, and completion plays a done animation
 * when this is the player's current ability. DoneAction drops the status bindings while that
 * animation runs, and FinishingTweens restores them. Clicks are checked against the start timer,
 * ability activity and the selected target status before going to the player's movement input.
 */
using System;
using System.Collections.Generic;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Controller;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.UI.Common;
using GameCore.UI.Common.Gizmos;
using GameCore.UI.Prefab;
using ResourceCollection;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Map.Abilities
{
    public class UIAbilityButton : MonoBehaviour
    {
        #region fields

        /// <summary>
        /// Edge lengths of the cubic button collider: the small size when idle, the large one while
        /// this ability is current (see Update).
        /// </summary>
        private const float sizeMin = 140f;
        private const float sizeMax = 420f;

        public GameInstance target;
        public BaseAbility ability;
        public IAbilityTargetStatus status;
        public GameObject container;
        public UIButton button;
        public UI2DSprite border;
        public UILabel text;
        public TweenAlpha tweenAlphaMain;
        public TweenAlpha tweenAlphaEffect;
        public TweenScale tweenScaleContainer;
        public TweenScale tweenScaleEffect;
        public TweenFill tweenFill;

        /// <summary>
        /// Set only when the target is a non-maniac player; while it is null, Update returns at
        /// once.
        /// </summary>
        private PlayerObject survivalTarget;
        /// <summary>
        /// Last progress handled by the tween-fill branch; starts at 0 and is compared with each
        /// new value to choose an animated or an instant fill.
        /// </summary>
        private float lastProgress;
        private BoxCollider btnColliderValue;
        private UIFollowTarget followValue;

        /// <summary>
        /// Shared by every button: the dictionary keeps the first button initialised for each
        /// target, which PlayNumericAnimation uses to place numbers; the list holds each
        /// initialised button once.
        /// </summary>
        private static Dictionary<GameInstance, UIAbilityButton> dictionaryElements = new Dictionary<GameInstance, UIAbilityButton>();
        private static List<UIAbilityButton> listOfElements = new List<UIAbilityButton>();

        /// <summary>
        /// Holds the visibility, colour and text bindings so DoneAction can drop them without
        /// touching the progress subscription kept in tails.
        /// </summary>
        private ConnectionCollector _showStatusConnector = new ConnectionCollector();
        private ConnectionCollector tails = new ConnectionCollector();

        #endregion

        #region props

        /// <summary>
        /// Caches the button's BoxCollider on first access so Update does not look it up every
        /// frame.
        /// </summary>
        private BoxCollider btnCollider
        {
            get
            {
                if (btnColliderValue == null)
                {
                    btnColliderValue = button.GetComponent<BoxCollider>();
                }
                return btnColliderValue;
            }
        }

        private UIFollowTarget follow
        {
            get
            {
                if (followValue == null)
                {
                    followValue = gameObject.GetComponent<UIFollowTarget>();
                }
                return followValue;
            }
        }

        #endregion

        #region methods

        public void Init(GameInstance target, BaseAbility ability)
        {
            if (!dictionaryElements.ContainsKey(target))
            {
                dictionaryElements.Add(target, this);
            }
            if (!listOfElements.Contains(this))
            {
                listOfElements.Add(this);
            }

            // Cleared first so a button re-initialised for a non-survivor target stops the stun
            // and collider handling in Update.
            survivalTarget = null;
            this.target = target;
            this.ability = ability;
            status = ability.GetAbilityTargetStatus(target);
            text.text = UII2Localize.Inst.GetLocalization(ability.ability.title);
            // Colour depends on the carrier, not the target: colorGood only when the carrier is a
            // Survivor.
            text.color = ability.carrier.playerData.role != Role.Survivor ? UIMapNumericAnimation.inst.colorBad : UIMapNumericAnimation.inst.colorGood;
            button.normalSprite2D = Resources.Load<Sprite>("Textures/Actions/" + ability.ability.name);
            // The border sprite name is the role's enum name appended to Border.
            border.sprite2D = Resources.Load<Sprite>("Textures/Actions/Border" + ability.carrier.playerData.role.ToString("G"));
            EventDelegate.Add(button.onClick, OnClick);

            // Two fill modes: with useTweenFillProgress, shrinking fill is tweened and growing
            // fill jumps; otherwise fill follows progress directly. revertUIProgress makes fill
            // equal progress, otherwise fill is 1 minus progress.
            status.Progress.ListenUpdates(val =>
                                          {
                                              if (ability.useTweenFillProgress)
                                              {
                                                  // Repeated values are ignored so an unchanged
                                                  // progress does not restart the tween.
                                                  if (val == lastProgress)
                                                  {
                                                      return;
                                                  }
                                                  if (ability.revertUIProgress)
                                                  {
                                                      if (val < lastProgress)
                                                      {
                                                          tweenFill.from = border.fillAmount;
                                                          tweenFill.to = val;
                                                          // The tween time scales with the distance the fill
                                                          // moves: a duration of 4 and a move from 0.7 to 0.2
                                                          // gives a 2 second tween.
                                                          tweenFill.duration = ability.duration*(Mathf.Abs(tweenFill.to - lastProgress));
                                                          // Rewinding to factor 0 and sampling makes the tween
                                                          // start from the current fill before it plays
                                                          // forward.
                                                          tweenFill.tweenFactor = 0f;
                                                          tweenFill.Sample(0f, false);
                                                          tweenFill.PlayForward();
                                                          tweenFill.enabled = true;
                                                      }
                                                      else
                                                      {
                                                          // Growing fill is applied at once and any running
                                                          // tween is stopped so it cannot overwrite it.
                                                          border.fillAmount = val;
                                                          tweenFill.enabled = false;
                                                      }
                                                  }
                                                  else
                                                  {
                                                      if (val > lastProgress)
                                                      {
                                                          tweenFill.from = border.fillAmount;
                                                          tweenFill.to = 1f - val;
                                                          // Measured on the inverted scale: with duration 4
                                                          // and progress going from 0.25 to 0.75, the fill
                                                          // target moves from 0.75 to 0.25, giving a 2 second
                                                          // tween.
                                                          tweenFill.duration = ability.duration*(Mathf.Abs(tweenFill.to - (1f - lastProgress)));
                                                          tweenFill.tweenFactor = 0f;
                                                          tweenFill.Sample(0f, false);
                                                          tweenFill.PlayForward();
                                                          tweenFill.enabled = true;
                                                      }
                                                      else
                                                      {
                                                          border.fillAmount = 1f - val;
                                                          tweenFill.enabled = false;
                                                      }
                                                  }
                                                  lastProgress = val;
                                              }
                                              else if (!tweenAlphaMain.enabled && !status.IsDone.value || !container.activeSelf)
                                              {
                                                  // Reached when no done animation is playing and the
                                                  // status is not done, or whenever the container is
                                                  // hidden, since && binds tighter than ||; during the
                                                  // done animation the fill is held at 0 instead.
                                                  if (ability.revertUIProgress)
                                                  {
                                                      border.fillAmount = val;
                                                  }
                                                  else
                                                  {
                                                      border.fillAmount = 1f - val;
                                                  }
                                              }
                                              else
                                              {
                                                  border.fillAmount = 0f;
                                              }
                                          })
                  .AddTo(tails);
            // Bound after the progress subscription; these bindings live in _showStatusConnector
            // so DoneAction can release them separately.
            BindToStatus();

            status.IsDone.ListenUpdates(val =>
                                        {
                                            // Only a button whose ability is the player's current
                                            // one plays the done animation; others ignore
                                            // completion.
                                            if (val && LevelController.me.PlayerAbilities.CurrentAbility.value == ability)
                                            {
                                                DoneAction();
                                            }
                                        });

            // Clears the stun offset from Update; relativePosition then lifts the button by target
            // kind: generator 80, maniac 100, other player 150, cage 250. Any other target keeps
            // its previous height.
            follow.offsetPosition = Vector3.zero;

            var generator = target as Generator;
            if (generator != null)
            {
                follow.relativePosition = Vector3.up * 80f;
            }
            else
            {
                var porter = target as PlayerObject;
                if (porter != null)
                {
                    if (porter.playerData.role == Role.Maniac)
                    {
                        follow.relativePosition = Vector3.up * 100f;
                    }
                    else
                    {
                        // Only non-maniac players are tracked, so Update can raise the button
                        // while they are stunned.
                        survivalTarget = porter;
                        follow.relativePosition = Vector3.up * 150f;
                    }
                }
                else
                {
                    var cage = target as Cage;
                    if (cage != null)
                    {
                        follow.relativePosition = Vector3.up * 250f;
                    }
                }
            }
        }

        private void BindToStatus()
        {
            status.StatusObjectHasToBeColored.BindGraph(val =>
                                                        {
                                                            // False selects the gray shader for both the border
                                                            // and the button sprite.
                                                            border.shader = !val ? ShadersCollection.inst.shaderGray : ShadersCollection.inst.shaderColored;
                                                            button.GetComponent<UI2DSprite>().shader = !val ? ShadersCollection.inst.shaderGray : ShadersCollection.inst.shaderColored;
                                                        })
                  .AddTo(_showStatusConnector);
            status.StatusObjectHasToBeShown.BindGraph(show =>
                                                      {
                                                          // Tweens are reset only on an actual change of
                                                          // visibility, not on every repeated value.
                                                          if (container.activeSelf != show)
                                                          {
                                                              if (!show)
                                                              {
                                                                  OnDisable();
                                                              }
                                                              else
                                                              {
                                                                  OnEnable();
                                                                  // Restores the fill to the current progress in the
                                                                  // same orientation the progress listener uses, so a
                                                                  // reshown button does not show a stale fill.
                                                                  border.fillAmount = !ability.revertUIProgress ? 1f - status.Progress.value : status.Progress.value;
                                                              }
                                                          }
                                                          container.SetActiveSafe(show);
                                                      })
                  .AddTo(_showStatusConnector);
            status.StatusObjectHasToShowText.BindGraph(showtext => text.SetActiveSafe(showtext))
                  .AddTo(_showStatusConnector);
        }

        private void DoneAction()
        {
            // Dropping the status bindings keeps a hide signal from cutting the done animation
            // short; FinishingTweens binds them again.
            _showStatusConnector.Dispose();
            container.SetActiveSafe(true);
            AudioManager.Play("menu_click");
            GalvaroTweensAnimator.PlayFormStart(tweenAlphaMain, tweenScaleContainer, tweenAlphaEffect, tweenScaleEffect);
            border.fillAmount = 0f;
            // Freezing the follow holds the button in place while the effect plays; OnEnable
            // unfreezes it.
            follow.isFreezed = true;
        }

        /// <summary>
        /// Recreates the visibility, colour and text bindings released by DoneAction.
        /// </summary>
        public void FinishingTweens()
        {
            BindToStatus();
        }

        /// <summary>
        /// Hiding and showing reset the same state: all four tweens cleared and following resumed.
        /// Both are also called from the visibility binding.
        /// </summary>
        private void OnDisable()
        {
            OnEnable();
        }

        private void OnEnable()
        {
            GalvaroTweensAnimator.SetNull(tweenAlphaMain, tweenScaleContainer, tweenAlphaEffect, tweenScaleEffect);
            follow.isFreezed = false;
        }

        private void Update()
        {
            // Everything below runs only for a live non-maniac player target in a level that is
            // not being torn down, so the collider sizing also applies only to such targets.
            if (survivalTarget == null || survivalTarget.Disposed || survivalTarget.level == null || survivalTarget.level.Disposing)
            {
                return;
            }

            if (survivalTarget != null && !follow.isFreezed)
            {
                // A stunned target lifts the button a further 100 units on top of its relative
                // position, unless DoneAction has frozen it.
                if (survivalTarget.state.value == PlayerState.Stunned)
                {
                    follow.offsetPosition = Vector3.up*100f;
                }
                else
                {
                    follow.offsetPosition = Vector3.zero;
                }
            }

            // The collider grows only from exactly sizeMin while this ability is current and has a
            // target status; in every other case it snaps back to sizeMin.
            if (ability.CurrentTargetStatus != null && LevelController.me.PlayerAbilities.CurrentAbility.value == ability)
            {
                var size = btnCollider.size;
                if (size.x == sizeMin)
                {
                    btnCollider.size = Vector3.one * sizeMax;
                }
            }
            else
            {
                if (btnCollider.size.x != sizeMin)
                {
                    btnCollider.size = Vector3.one * sizeMin;
                }
            }
        }

        private void OnDestroy()
        {
            // Unhooks the click handler added in Init.
            EventDelegate.Remove(button.onClick, OnClick);
        }

        private void OnClick()
        {
            // Clicks are ignored silently while the start timer is still running.
            if (LevelController.me.startTimer.value > 0f)
            {
                return;
            }
            if (!ability.IsActive.value)
            {
                AudioManager.Play("menu_blocked");
                // The message gets a colour-tag prefix ahead of the localised reason the ability
                // is disabled.
                UIDialogs.AddMessageToList("[8F8F8FFF]" + UII2Localize.Inst.GetLocalization(ability.LocalizationTagOfDisabledAbility));
                return;
            }
            // Re-clicking the target status that is already selected only plays the blocked sound.
            if (LevelController.me.PlayerAbilities.CurrentAbilityTargetStatus.value == status)
            {
                AudioManager.Play("menu_blocked");
                return;
            }

            AudioManager.Play("game_ability_issue");

            // The ability is not used here directly; it is handed with the target to the local
            // character's movement input.
            var moveController = LevelController.instance.characterController.gameObject.GetComponent<MoveController>();
            moveController.playerObject.PlayerMovement.Input(ability, target);
        }

        public static void PlayNumericAnimation(GameInstance target, float value)
        {
            // Zero values and targets with no registered button are ignored.
            if (value != 0f && dictionaryElements.ContainsKey(target))
            {
                // The value is treated as a fraction and shown as a whole percent: 0.12 becomes
                // 12.
                var val = Mathf.RoundToInt(value*100f);
                // Both branches pass 50 plus 5 times the absolute percent: 12 gives 110 and -30
                // gives 200. A value such as 0.004 rounds to 0, takes the else branch with 50, and
                // counts as non-negative.
                if (val > 0)
                {
                    UIMapNumericAnimation.inst.Init(val.ToString(), 50 + 5 * val, dictionaryElements[target].transform, val >= 0);
                }
                else
                {
                    UIMapNumericAnimation.inst.Init(val.ToString(), 50 - 5 * val, dictionaryElements[target].transform, val >= 0);
                }
            }
        }

        #endregion
    }
}
