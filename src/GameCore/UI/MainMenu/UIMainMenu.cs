/*
 * Drives the main menu screen. Awake formats the build number into the version label and binds
 * profile offer state to the special-offer plus icon and the limited-offer timer. It also wires
 * the menu buttons so each click plays a sound and opens its screen or popup. A tap counter shared
 * by several handlers opens the log list only after six secretBtn taps with no resetting button in
 * between. SetButtonEnableStatus locks a button by greying it and showing a sibling Lock object,
 * whose click plays a blocked sound and a localized tooltip. The static instance gives other code,
 * including the quit dialog helper, access to the one menu in the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.GameCore.UI.PopupManager;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.Tools;
using GameCore.UI.CharacterSelection;
using GameCore.UI.Common;
using GameCore.UI.Shop;
using GameCore.UI.Shop.LimitOffer;
using GameCore.UI.Prefab;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.MainMenu
{
    public class UIMainMenu : MonoBehaviour, IUIRootNode
    {
        #region fields

        public static Color colorEnabled = new Color(0.5f, 0.5f, 0.5f, 1f);
        /// <summary>
        /// Tint given to both the sprite and the label of a locked button in SetButtonEnableStatus.
        /// </summary>
        public static Color colorDisabled = new Color(0.37f, 0.37f, 0.37f, 1f);
        /// <summary>
        /// Cached by the instance getter; null until the first access finds a menu.
        /// </summary>
        private static UIMainMenu _inst = null;
        public UIGrid grid;
        public UIButton exitButton;
        public UIButton settingsButton;
        public UIButton helpButton;
        public UIButton playManiacButton;
        public UIButton playSurvivorButton;
        public UIButton workshopManiacButton;
        public UIButton workshopSurvivorButton;
        public UIButton playWithFriendsButton;
        public UIButton ratings;
        public UIButton questsButton;
        public UIButton specialOffer;
        public UIButton limitOffer;
        public GameObject specialOfferPlusIcon;
        public GameObject limitOfferParent;
        public GalvaroSimpleButton secretBtn;
        public GalvaroSimpleButton otherBtn;
        public UILabel labelQuestCounter;
        public UILabel labelVersion;
        public UILabel limitOffer_timer;

        private ConnectionCollector _connections = new ConnectionCollector();
        private ConnectionCollector _offerConnections = new ConnectionCollector();

        /// <summary>
        /// Consecutive secretBtn taps; Init and the exit, settings, help, play and otherBtn
        /// handlers set it back to zero.
        /// </summary>
        private int countTap;

        #endregion

        #region props

        public static UIMainMenu instance
        {
            // Finds the first UIMainMenu in the scene and caches it; while none exists, every
            // access searches again and returns null.
            get { return _inst ?? (_inst = FindObjectOfType<UIMainMenu>()); }
        }

        #endregion

        #region methods

        public static void ShowQuiteDialog()
        {
            // activeSelf ignores parents, so only deactivating the menu object itself suppresses
            // the quit dialog; otherwise the call does nothing.
            if (instance.gameObject.activeSelf)
            {
                PopupManager.Instance.InitializeSimpleDialog(Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.PopupType.SimpleDialogOfQuit);
            }
        }

        private void Awake()
        {
            var build = RestClient.Inst.build;
            // Splits the build number into decimal fields, e.g. build 10203 gives 10203/10000 = 1,
            // 10203%10000/100 = 2 and 10203%100 = 3, shown as "v 1.2.3".
            var digit0 = build/10000;
            var digit1 = build%10000/100;
            var digit2 = build%100;
            labelVersion.text = "v " + digit0 + "." + digit1 + "." + digit2;
            // Non-release builds get a (TEST) suffix and a fully opaque label; release builds show
            // the label dimmed to 0.6 alpha.
            if (!ActionManager.Instance.isReleaseVersion)
            {
                labelVersion.text += " (TEST)";
                labelVersion.alpha = 1f;
            }
            else
            {
                labelVersion.alpha = 0.6f;
            }

            // Holds the binding of the current free offer so it can be disposed when FreeOffer
            // changes; this closure shares it across every profile update.
            IDisposable connection = null;
            Profile.Inst.Bind(
                profile =>
                {
                    // A null profile leaves the plus icon and the limited-offer block as they are.
                    if (profile == null)
                    {
                        return;
                    }

                    profile.DailySpecialOffers.FreeOffer.Bind(offer =>
                                                              {
                                                                  // Drops the previous offer's binding first, so only
                                                                  // the newest offer drives the plus icon.
                                                                  if (connection != null)
                                                                  {
                                                                      connection.Dispose();
                                                                      connection = null;
                                                                  }

                                                                  if (offer == null)
                                                                  {
                                                                      return;
                                                                  }

                                                                  // The merged value is 0 only for an unused offer
                                                                  // with 0 time left: isUsed true yields 1, otherwise
                                                                  // timeLeft passes through. So an unused offer with 0
                                                                  // seconds shows the icon, and every other
                                                                  // combination hides it.
                                                                  connection = offer.IsUsed
                                                                                    .Merge(offer.TimeLeft, (isUsed, timeLeft) => isUsed ? 1 : timeLeft)
                                                                                    .Bind(val => specialOfferPlusIcon.SetActiveSafe(val == 0));
                                                              });
                    // The limited-offer block is visible only while the profile has active limited
                    // offers; when they become active, the countdown label is bound to their
                    // remaining seconds.
                    profile.LimitedSpecialOffers.HasActiveOffers.Bind(val =>
                                                                      {
                                                                          limitOfferParent.SetActiveSafe(val);
                                                                          if (val)
                                                                          {
                                                                              profile.LimitedSpecialOffers.TimeLeft.Bind(seconds => limitOffer_timer.text = StringTools.SecondsToCooldownLocalize(seconds));
                                                                          }
                                                                      });
                });

            // Each menu handler plays the click sound before acting; the ones that zero countTap
            // break a running secret tap sequence.
            EventDelegate.Add(exitButton.onClick, delegate ()
                                                  {
                                                      countTap = 0;
                                                      AudioManager.Play("menu_click");
                                                      ShowQuiteDialog();
                                                  });

            EventDelegate.Add(specialOffer.onClick, delegate
                                                    {
                                                        AudioManager.Play("menu_click");
                                                        UIShop.instance.OpenSpecialOfferFolderForce();
                                                    });

            EventDelegate.Add(workshopManiacButton.onClick, () =>
                                                            {
                                                                AudioManager.Play("menu_click");
                                                                UIWorkShop.instance.Init(Role.Maniac);
                                                            });

            EventDelegate.Add(workshopSurvivorButton.onClick, () =>
                                                              {
                                                                  AudioManager.Play("menu_click");
                                                                  UIWorkShop.instance.Init(Role.Survivor);
                                                              });

            EventDelegate.Add(settingsButton.onClick, delegate
                                                      {
                                                          countTap = 0;
                                                          AudioManager.Play("menu_click");
                                                          PopupManager.Instance.InitializeDialog<UISettings>("SettingsAndroid", Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.PopupType.Unique);
                                                      });

            EventDelegate.Add(helpButton.onClick, delegate
                                                  {
                                                      countTap = 0;
                                                      AudioManager.Play("menu_click");
                                                      PopupManager.Instance.InitializeDialog<UIHelp>(Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.PopupType.Unique);
                                                  });

            EventDelegate.Add(playManiacButton.onClick, delegate
                                                        {
                                                            countTap = 0;
                                                            AudioManager.Play("menu_click");
                                                            UICharacterSelection.instance.InitScreen(Role.Maniac);
                                                        });

            EventDelegate.Add(playSurvivorButton.onClick, delegate
                                                          {
                                                              countTap = 0;
                                                              AudioManager.Play("menu_click");
                                                              UICharacterSelection.instance.InitScreen(Role.Survivor);
                                                          });

            EventDelegate.Add(limitOffer.onClick, delegate
                                                  {
                                                      // Opens the first limited offer; indexing offers[0]
                                                      // needs at least one offer to exist when the button
                                                      // is clicked.
                                                      var offers = Profile.Inst.value.LimitedSpecialOffers.GetOffers();
                                                      InitLimitOffer(offers[0]);
                                                  });

            EventDelegate.Add(secretBtn.onClick, delegate
                                                 {
                                                     // The log list opens on the sixth consecutive tap
                                                     // (countTap > 5) and counting restarts from zero:
                                                     // taps 1 to 5 only count, tap 6 opens it.
                                                     countTap++;
                                                     if (countTap > 5)
                                                     {
                                                         countTap = 0;
                                                         AudioManager.Play("menu_click");
                                                         UILogList.instance.Init(UILogList.Tag.All);
                                                     }
                                                 });

            EventDelegate.Add(otherBtn.onClick, delegate
                                                {
                                                    // otherBtn's only handler resets the secret tap
                                                    // count.
                                                    countTap = 0;
                                                });

            // The quests button ends up locked: the next call overrides this unlocked state and
            // gives it its own tooltip tag.
            SetButtonEnableStatus(questsButton, true);

            const string denyTag2 = "MainMenu_PlayWithFriends_Quest";
            SetButtonEnableStatus(questsButton, false, denyTag2);

            const string denyTag1 = "MainMenu_PlayWithFriends_Stub";
            // The play-with-friends and ratings buttons are locked; tapping their Lock overlay
            // shows the localized text for the given tag.
            SetButtonEnableStatus(playWithFriendsButton, false, denyTag1);

            const string denyTag = "MainMenu_Rating_message";
            SetButtonEnableStatus(ratings, false, denyTag);
        }

        public void Init()
        {
            // Sets up the shared reference resources and restarts the secret tap count on each
            // call.
            UIReferenceResources.Instance.Init();
            countTap = 0;
        }

        private void OnDestroy()
        {
            _connections.Dispose();
        }

        private void SetButtonEnableStatus(UIButton btn, bool isActive)
        {
            // Overload without a tooltip tag, used here only for unlocking.
            SetButtonEnableStatus(btn, isActive, null);
        }

        private void SetButtonEnableStatus(UIButton btn, bool isActive, string denyTag)
        {
            // Relies on the button's parent having children named "Label" (with a UILabel) and
            // "Lock" (with a GalvaroSimpleButton). Find returns null for a missing child, and the
            // GetComponent call on it then throws.
            if (isActive)
            {
                btn.GetComponent<UI2DSprite>().color = btn.defaultColor = Color.white;
                // Colour works out to RGB about 0.847, with alpha 0.847 + 0.15 = 0.997 because
                // Color.black has alpha 1, so the next line forces alpha back to 1.
                btn.transform.parent.Find("Label").GetComponent<UILabel>().color = Color.white*0.84705883f + Color.black*0.15f;
                btn.transform.parent.Find("Label").GetComponent<UILabel>().alpha = 1f;
            }
            else
            {
                var lockBtn = btn.transform.parent.Find("Lock").GetComponent<GalvaroSimpleButton>();
                // Clearing first keeps repeated lock calls from stacking several tooltip handlers
                // on the same Lock button.
                lockBtn.onClick.Clear();
                EventDelegate.Add(lockBtn.onClick, delegate
                                                   {
                                                       AudioManager.Play("menu_blocked");
                                                       var txt = UII2Localize.Inst.GetLocalization(denyTag);
                                                       // The tooltip bubble is anchored to the label, lasts
                                                       // 2 seconds and is offset 200 units upward.
                                                       TooltipManager.instance.SetSpeachText(btn.transform.parent.Find("Label").gameObject, txt, 2f, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up*200f);
                                                   });
                // Setting defaultColor as well keeps the NGUI button's own colour transitions on
                // the disabled tint.
                btn.GetComponent<UI2DSprite>().color = btn.defaultColor = colorDisabled;
                btn.transform.parent.Find("Label").GetComponent<UILabel>().color = colorDisabled;
            }
            // A disabled UIButton no longer reacts to clicks; for a locked button the Lock object
            // shown below takes the taps instead.
            btn.enabled = isActive;
            btn.transform.parent.Find("Lock").gameObject.SetActive(!isActive);
            btn.transform.parent.Find("Label").GetComponent<UILabel>().UpdateNGUIText();
        }

        private void InitLimitOffer(ISpecialOffer offer)
        {
            // Wraps the offer in a LimitOfferDTO and opens the limited-offer popup as a Unique
            // dialog.
            var instance = PopupManager.Instance;
            var data = new Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO.LimitOfferDTO {SpecialOffer = offer};
            instance.InitializeDialog<UILimitOffer>(Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.PopupType.Unique, dto: data);
        }

        private IEnumerator RefreshGrid()
        {
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            grid.Reposition();
        }

        #endregion
    }
}
