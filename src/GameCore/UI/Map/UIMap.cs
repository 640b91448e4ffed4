/*
 * Root map HUD panel, fetched lazily from the state machine's panel pool and cached in a static
 * field. Set prepares it for a match: it resets the tweens, fades in the main panel, initializes
 * the top and bottom lines for the role, and shows the big ping warning whenever the relay reports
 * high ping or the carrier reports a bad connection. Awake wires the exit button to a confirm
 * dialog and the settings button to a quality switch. Update writes the relay RTT into the ping
 * label every frame.
 */
using System.Collections.Generic;
using DG.Tweening;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game;
using GameCore.Data;
using GameCore.UI.Common;
using UnityEngine;
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using GameCore.Multiplayer;

namespace GameCore.UI.Map
{
	public class UIMap : MonoBehaviour, IUIRootNode
    {
		private static UIMap _inst;
		/// <summary>
		/// True only once inst has been accessed and has stored the pooled panel.
		/// </summary>
		public static bool isReady { get { return _inst != null; } }
		public static UIMap inst { get { return _inst ?? (_inst = StateMachine.Instance.panel_pool.Get<UIMap>()); } }

		public GameObject panelMain;
		public Transform trAudioPointer;

		public UIButton btnExit;
		public UIButton btnSettings;
		public UIJoyStick joystick;
		public UI2DSprite flashbang;
		public TweenAlpha fadeout;
		public UILabel ping;
		public GameObject bigPing;
		public TweenAlpha blackOut;
		public GameObject blockerUI;

		public void Set(Role plRole)
        {
			bigPing.SetActiveSafe(false);

			Galvaro.Tools.GalvaroTweensAnimator.SetNull(fadeout); // if game restarted
			Galvaro.Tools.GalvaroTweensAnimator.SetNull(blackOut);
			blockerUI.SetActiveSafe(false);

			blackOut.PlayForward();
			panelMain.SetActive(true);

			Galvaro.Tools.GalvaroTweensAnimator.PlayFormStart(panelMain.GetComponent<TweenAlpha>());
			panelMain.GetComponent<UIPanel>().alpha = 0.02f;


			UIMapTopLine.inst.Init();
			// Passing true for a survivor enables the bottom line's heartbeat and observer
			// handling.
			UIMapBottomLine.inst.Init(plRole == Role.Survivor);
			joystick.Reset();

			// The merged cell is true when either source is true. Its listener is disposed with
			// the local player's tails.
			LevelController.me.PlayerRelay.badConnection.Merge(MultiplayerCarrier.instance.badConnection, (highPing, disconnected) => highPing || disconnected)
				.ListenUpdates((val) =>
				{
					bigPing.SetActiveSafe(val);
				}).AddTo(LevelController.me.tails);
		}

		void Awake ()
		{
			EventDelegate.Add(btnExit.onClick, () =>
				{
					AudioManager.Play("menu_click");

				    // show warning
				    PopupManager.Instance.InitializeSimpleDialog(PopupType.SimpleDialogOfQuitMatch, null, null, null,
				        PriorityOfPopupDialog.High, new Dictionary<ButtonType, System.Action>()
				        {
				            {ButtonType.ButtonNegative, Quit}
				        });

				});

			EventDelegate.Add(btnSettings.onClick, () =>
				{
					AudioManager.Play("menu_click");
					QualityController.Switch ();
				});
		}
		
		void Update ()
		{
			// Skips frames before a local player exists.
			if (LevelController.me == null)
			{ return; }
			
			ping.text = "Ping: " + LevelController.me.PlayerRelay.RTT.value;
		}

		public void Quit()
		{
			LevelController.instance.Output(ActionManager.GameAction.Quit);
			// Blocks input after quitting until Set turns the blocker off again.
			inst.blockerUI.SetActiveSafe(true);
		}

		/// <summary>
		/// Restarts the fadeout tween from its start with the given length in seconds.
		/// </summary>
		public void TweenLight(float duration)
		{
			fadeout.duration = duration;
			Galvaro.Tools.GalvaroTweensAnimator.PlayFormStart(fadeout);
		}

		public void TweenReloadAnimation()
		{
			Galvaro.Tools.GalvaroTweensAnimator.SetNull(blackOut);
		}

		public static bool oldCamera = true;
	}
}
