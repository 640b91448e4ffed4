/*
 * Runs the shop panel, which has four tabs: gold, silver, special offer and premium. Awake wires
 * the back button and each tab button to play a click sound and open its tab. Opening a tab sets
 * the shared UIShop_Folders.activeFolder, which restyles the tabs. InitFrame then shows the
 * matching container, and the gold, silver and premium tabs also initialise their content. The
 * Force variants switch StateMachine to the Shop state first. The back action returns to the
 * silver tab and restores the static lastState. OnEnable shows or hides the premium tab from the
 * FreePurchase config value.
 */
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using GameCore.Common;
using static GameCore.Common.StateMachine;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.UI.Common;
using UnityEngine;
using I2.Loc;

namespace GameCore.UI.Shop
{
	public class UIShop : MonoBehaviour, IUIRootNode
	{ 
		/// <summary>
		/// Static, so it is shared by every UIShop; BackButtonAction switches StateMachine back to
		/// this state.
		/// </summary>
		public static GameState lastState;

		#region var
		[Header(" == Ссылки на компоненты == ", order = 1)]
		public UILabel labelFolderName;
		public UIButton btnBack;

        [Header("tab Folder")]
		public UIGrid folderGrid;
		public UIShop_Folders folderGold;
		public UIShop_Folders folderSilver;
        public UIShop_Folders folderspecialOffer;
        public UIShop_Folders folderPremium;

		[Header("Container")]
		public GameObject objFrameGold;
		public GameObject objFrameSilver;
        public GameObject objSpecialOffer;
        public GameObject objPremium;
        [Header("PremiumPrefab")]
        public UIShop_Premium Premium_pref;
        public UIShop_Premium UIShop_CurrentPremium;
        [Header(" == Спрайты == ", order = 1)]
		public UI2DSprite sprFolderActive;
		public UI2DSprite sprFolderDisactive;

		/// <summary>
		/// Holds the container most recently passed to InitFrame.
		/// </summary>
		public GameObject lastStateShop;

		private Localize headerLocal;

		/// <summary>
		/// Disposed in OnDestroy.
		/// </summary>
		ConnectionCollector _connections = new ConnectionCollector();
		#endregion

		#region Property

		/// <summary>
		/// Resolved through the panel pool on every access rather than cached in a field.
		/// </summary>
		public static UIShop instance
		{
			get
			{
				return StateMachine.PanelPool.Get<UIShop>();
			}
		}

		#endregion

		#region Method

		/// <summary>
		/// Init runs before the state change, so the silver tab is selected for the next visit. If
		/// silver is already the active tab, Init changes nothing.
		/// </summary>
		public static void BackButtonAction()
		{
			instance.Init();
			StateMachine.State = lastState;
		}

	    private const float TimeOfProcessingRequestToStore = 45f;
        /// <summary>
        /// StandbyOfResponceFromStore resets this to false before each wait, so a true left over
        /// from an earlier store request does not carry over to the standby screen.
        /// </summary>
        public Cell<bool> ResponseReceivedFromStore = new Cell<bool> { value = false };

        public void StandbyOfResponceFromStore()
        {
            ResponseReceivedFromStore.value = false;
            PopupManager.Instance.InitializeStandbyScreen(PopupType.StandbyOfProcessingRequestToStore, ResponseReceivedFromStore, TimeOfProcessingRequestToStore, PriorityOfPopupDialog.StandbyScreen);
        }

        #region MonoBehaviour

        /// <summary>
        /// Each tab object must carry a GalvaroSimpleButton, because the handler is attached to
        /// that component's onClick.
        /// </summary>
        void Awake()
		{
            EventDelegate.Add(btnBack.onClick, () =>
            {
                AudioManager.Play("menu_click");
                BackButtonAction();
            });

			EventDelegate.Add(folderGold.GetComponent<Galvaro.Tools.GalvaroSimpleButton>().onClick, () =>
			{
                AudioManager.Play("menu_click");
                OpenGoldFolder();
			});

			EventDelegate.Add(folderSilver.GetComponent<Galvaro.Tools.GalvaroSimpleButton>().onClick, () =>
			{
                AudioManager.Play("menu_click");
                OpenSilverFolder();
			});

            EventDelegate.Add(folderspecialOffer.GetComponent<Galvaro.Tools.GalvaroSimpleButton>().onClick, () =>
            {
                AudioManager.Play("menu_click");
                OpenSpecialOfferFolder();
            });

            EventDelegate.Add(folderPremium.GetComponent<Galvaro.Tools.GalvaroSimpleButton>().onClick, () =>
            {
                AudioManager.Play("menu_click");
                OpenPremiumFolder();
            });
            // Instantiates the premium prefab as a child of the premium container once and keeps
            // that copy in UIShop_CurrentPremium.
            UIShop_CurrentPremium = NGUITools.AddChild(objPremium.gameObject,Premium_pref.gameObject).GetComponent<UIShop_Premium>();
        } 

		/// <summary>
		/// Runs on every enable: a FreePurchase value of 0 hides the premium tab, and any other
		/// value shows it.
		/// </summary>
		void OnEnable()
		{
            if (Config.Inst.GetCommonProp(CommonProp.FreePurchase) == 0)
                SetFolderActive(folderPremium, false);
            else
                SetFolderActive(folderPremium, true);
		}


        void OnDestroy()
        {
            _connections.Dispose();
        }
		#endregion


		#region Folders actions *
		/// <summary>
		/// For callers outside the shop: it enters the Shop state first, then selects the gold tab.
		/// </summary>
		public void OpenGoldFolderForce()
		{
			StateMachine.State = GameState.Shop;
			OpenGoldFolder();
		}
		public void OpenGoldFolder()
		{
			// Re-selecting the tab that is already active does nothing, so the gold list is not
			// rebuilt on a repeated click.
			if(UIShop_Folders.activeFolder != folderGold)
			{
				UIShop_Folders.activeFolder = folderGold;

				InitFrame(objFrameGold);

				UIShop_Gold.inst.Init();
			}
		}
		public void OpenSilverFolderForce()
		{
			StateMachine.State = GameState.Shop;
			OpenSilverFolder();
		}
		public void OpenSilverFolder()
		{
			if(UIShop_Folders.activeFolder != folderSilver)
			{
				UIShop_Folders.activeFolder = folderSilver;

				InitFrame(objFrameSilver);

				UIShop_Silver.inst.Init();
			}
		}

        public void OpenSpecialOfferFolderForce()
        {
            StateMachine.State = GameState.Shop;
            OpenSpecialOfferFolder();
        }

        public void OpenSpecialOfferFolder()
        {
            // Unlike the other tabs, this one only swaps the visible container and calls no
            // content Init.
            if(UIShop_Folders.activeFolder != folderspecialOffer)
            {
                UIShop_Folders.activeFolder = folderspecialOffer;

                InitFrame(objSpecialOffer);
            }
        }

        public void OpenPremiumForce()
        {
            StateMachine.State = GameState.Shop;
            OpenPremiumFolder();
        }

        public void OpenPremiumFolder()
        {
            if(UIShop_Folders.activeFolder != folderPremium)
            {
                UIShop_Folders.activeFolder = folderPremium;

                InitFrame(objPremium);
                UIShop_Premium.Inst.Init();
            }
        }

		/// <summary>
		/// Selects the silver tab, unless silver is already active, in which case nothing happens.
		/// </summary>
		public void Init()
		{
			OpenSilverFolder();
		}

		/// <summary>
		/// Exactly one container stays active, the one equal to currentFrame. An object that is
		/// none of the four hides all of them.
		/// </summary>
		public void InitFrame(GameObject currentFrame)
		{
			objFrameGold.SetActiveSafe(objFrameGold == currentFrame);
			objFrameSilver.SetActiveSafe(objFrameSilver == currentFrame);
            objSpecialOffer.SetActiveSafe(objSpecialOffer == currentFrame);
            objPremium.SetActiveSafe(objPremium == currentFrame);

			lastStateShop = currentFrame;
		}

		/// <summary>
		/// Re-enables the grid after toggling the tab so that the NGUI grid repositions the
		/// remaining visible tabs.
		/// </summary>
		public void SetFolderActive(UIShop_Folders folder, bool active)
		{
			folder.gameObject.SetActive(active);
			folderGrid.enabled = true;
		}
		#endregion
		#endregion
	}
}
