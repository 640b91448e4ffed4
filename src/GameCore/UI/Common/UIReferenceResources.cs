/*
 * Drives the top resource bar, whose level, gold, silver and fragment labels follow the player
 * profile through bindings made in Awake. Once setup is done, a currency change plays a count
 * tween on the label from the old value to the new one. Awake also wires the level and currency
 * buttons to the profile popup and the shop folders, and admin buttons that call REST endpoints or
 * cycle the offline debug map. Init anchors the bar to the main menu and shows it.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Multiplayer;
using GameCore.Net.Rest;
using GameCore.UI.MainMenu;
using GameCore.UI.PlayerProfile;
using GameCore.UI.Rewards;
using GameCore.UI.Shop;
using I2.Loc;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Common
{
    public class UIReferenceResources : MonoBehaviour, IUIRootNode
    {
        /// <summary>
        /// Set in Awake; until then, Instance fetches the panel from the state machine's panel
        /// pool.
        /// </summary>
        private static UIReferenceResources _inst;
        public GameObject objProfile;

        //Ресурсы
        public GameObject objGold, objSilver, objFragments;
        public UILabel levelLabel, goldLabel, silverLable, fragmentsLable;
        public UIButton levelButton, goldButton, silverButton;
        public UIWidget rootWidget;

        public GalvaroSimpleButton adminSkip10Min;
        public GalvaroSimpleButton adminSkip30Min;
        public GalvaroSimpleButton btnAddGold;
        public GalvaroSimpleButton adminChangeMap;


        int level;
        int gold, silver, fragments;
        /// <summary>
        /// False while the profile bindings are being registered, so values delivered during that
        /// Bind call are written straight to the labels and not tweened.
        /// </summary>
        private bool _inited;

        public static UIReferenceResources Instance { get { return _inst ?? (_inst = StateMachine.Instance.panel_pool.Get<UIReferenceResources>()); } }

        public int Level
        {
            get
            {
                return level;
            }
            set
            {
                // Level never tweens; the label is always set directly.
                levelLabel.text = string.Empty + value;
                level = value;
            }
        }
        
        public int Gold
        {
            get
            {
                return gold;
            }
            set
            {
                if(_inited)
                {
                    // The label's TweenValue counts from the stored gold to the new value, so gold
                    // must still hold the old amount here. That is why the field is assigned only
                    // after the tween is set up.
                    TweenValue tweenValue = goldLabel.GetComponent<TweenValue>();
                    tweenValue.GetComponent<TweenValue>().from = gold;
                    tweenValue.GetComponent<TweenValue>().to = value;
                    GalvaroTweensAnimator.PlayFormStart(tweenValue); 
                }
                else
                {
                    goldLabel.text = string.Empty + value;
                }
                
                // Always updated, tweened or not, so the next change starts its tween from this
                // value.
                gold = value;
            }
        }

        public int Silver
        {
            get
            {
                return silver;
            }
            set
            {
                if (_inited)
                {
                    TweenValue tweenValue = silverLable.GetComponent<TweenValue>();
                    tweenValue.GetComponent<TweenValue>().from = silver;
                    tweenValue.GetComponent<TweenValue>().to = value;
                    GalvaroTweensAnimator.PlayFormStart(tweenValue);
                }
                else
                {
                    silverLable.text = string.Empty + value;
                }
                silver = value;
            }
        }

        public int Fragments
        {
            get
            {
                return fragments;
            }
            set
            {
                if (_inited)
                {
                    TweenValue tweenValue = fragmentsLable.GetComponent<TweenValue>();
                    tweenValue.GetComponent<TweenValue>().from = fragments;
                    tweenValue.GetComponent<TweenValue>().to = value;
                    GalvaroTweensAnimator.PlayFormStart(tweenValue);
                }
                else
                {
                    fragmentsLable.text = string.Empty + value;
                }
                // Like Gold and Silver, this is assigned after the tween reads the old value as
                // its starting point.
                fragments = value;
            }
        }

        public void Init()
        {
            // Anchors the bar's root widget to the main menu and refreshes the anchors at once, so
            // the bar is positioned before it is made active.
            var mainMenu = UIMainMenu.instance.gameObject;
            rootWidget.SetAnchor(mainMenu);
            rootWidget.ResetAndUpdateAnchors();
            ReactiveUI.SetActiveSafe(gameObject, true);
        }

        void Awake()
        {
            _inst = this;
            // A null profile is skipped. Each non-null profile gets its four value bindings routed
            // through the property setters, so both the label and the stored field update.
            Profile.Inst.Bind(profile =>
            {
                if(profile == null)
                    return;

                profile.Level.Bind(val => Level = val);
                profile.Gold.Bind(val => Gold = val);
                profile.Silver.Bind(val => Silver = val);
                profile.Fragments.Bind(val => Fragments = val);
            });

            // Set after the profile binding is registered, so only later changes animate.
            _inited = true;

            goldButton.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                UIShop.instance.Init();
                UIShop.instance.OpenGoldFolderForce();
            }));

            silverButton.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                UIShop.instance.Init();
                UIShop.instance.OpenSilverFolderForce();
            }));

            levelButton.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                PopupManager.Instance.InitializeDialog<UIPlayerProfile>(Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.PopupType.Unique, Assets.Scripts.GameCore.UI.PopupManager.PriorityOfPopupDialog.Normal);
            }));

            // The label text is written here in code, so it replaces whatever the scene set. This
            // button passes 1800 to the skip call, and the next one passes 86400.
            adminSkip10Min.GetComponentInChildren<UILabel>().text = "+30 минут";
            adminSkip10Min.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                RestClient.Inst.CallAdminSkipTime(1800);
            }));
            adminSkip30Min.GetComponentInChildren<UILabel>().text = "+24 часа";
            adminSkip30Min.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                RestClient.Inst.CallAdminSkipTime(86400);
            }));

            btnAddGold.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                // Scales a base of 1000 by the rank bonus, which is read as a percentage. For
                // example, a bonus of 25 gives 1.0 + 0.25 = 1.25 and a reward of 1250. The int
                // cast truncates any fraction.
                float factoryBonus = GameHost.GetRankBonus() / 100.0f;
                float totalBonus = 1.0f + factoryBonus;
                int reward = (int)(1000 * totalBonus);

                // The same reward value is passed as both the second and third arguments.
                RestClient.Inst.CallAdminAddCurrency(5, reward, reward, 0);
            }));

            adminChangeMap.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                // Cycles mapDebug through 0, 1, 2, 3 and back to 0. For example, 3 becomes (3 + 1)
                // % 4 = 0, which is labelled "Random map". Any other value is cast to Data.Map and
                // shown by its enum name.
                var newMap = (OfflineMultiplayer.mapDebug + 1) % 4;
                adminChangeMap.GetComponentInChildren<UILabel>().text = newMap == 0 ? "Random map" : ((Data.Map)newMap).ToString("G");
                OfflineMultiplayer.mapDebug = newMap;
            }));
        }

        IEnumerator GetInfoCoro()
        {
            var apiCall = RestClient.Inst.CallUserInfo();
            // Polls the REST call every 0.1 seconds until it reports done, then opens the rewards
            // screen.
            while (!apiCall.IsDone)
            {
                yield return new WaitForSeconds(0.1f);
            }

            UIRewards.instance.Init();
        }
    }
}
