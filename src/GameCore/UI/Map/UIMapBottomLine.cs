/*
 * Bottom HUD strip. Init toggles the survivor-only elements and, for survivors, binds the local
 * player's isActive: while inactive it shows the observer eye, mixes relay players and hides the
 * joystick and items; once active it switches to the next survivor and shows the items. Every
 * frame Update maps the camera survivor's fear to the heartbeat tween's speed and scale and drives
 * the tween by hand through UpdateHeartbeat, which plays one sound per beat. When the camera
 * watches someone other than the player's own character, Update also puts that player's name in
 * the top line status. Awake wires the four switch buttons to ShowNextPlayer.
 */
using GameCore.Common;
using GameCore.Common.Game;
using GameCore.Common.Game.Controller;
using GameCore.Data;
using GameCore.UI.Map.Abilities;
using UnityEngine;
using Assets.Scripts.GameCore.UI.PopupManager;

namespace GameCore.UI.Map
{
	public class UIMapBottomLine : MonoBehaviour
	{
		/// <summary>
		/// Beat period in seconds: fear 1 gives 0.4 and fear near 0 gives 2.
		/// </summary>
		const float minHeartbit = 0.4f;
		const float maxHeartbit = 2f;

		/// <summary>
		/// Scale peak: fear 1 gives 1.3 and fear near 0 gives 1.1.
		/// </summary>
		const float minHeartbitAmplitude = 1.3f;
		const float maxHeartbitAmplitude = 1.1f;

		public UI2DSprite sprSurvivalHeartbit;
		public UI2DSprite sprSurvivalEye;
		public UI2DSprite sprSurvivalEyeTemp;
		public UI2DSprite sprManiacEyeTemp;
		public UIItems Items;
		public GameObject eyeObserver;
		public GameObject objCatchedText;

		public UIButton btnSwitch;
		public UIButton btnSwitchSurvivor;
		public UIButton btnSwitchManiac;
		public UIButton btnSwitchObserverChar;

		bool useHeart;
		
		bool isHeartbeat;
		/// <summary>
		/// Phase of the current beat, from 0 to 1, sampled into the scale tween.
		/// </summary>
		float currentHeartFactor;

		/// <summary>
		/// Ensures the heartbeat sound plays at most once per beat.
		/// </summary>
		bool isAudioPlayd;

		public static UIMapBottomLine inst
		{
			get { return GameCore.Common.StateMachine.PanelPool.Get<UIMap>().GetComponent<UIMapBottomLine>(); }
		}
		
		public void Init(bool isSurvival)
		{
			useHeart = isSurvival;
			objCatchedText.SetActive(isSurvival);

			sprSurvivalHeartbit.gameObject.SetActive(useHeart);
			sprSurvivalEye.gameObject.SetActive(false);

			eyeObserver.SetActiveSafe(false);
			Items.SetActiveSafe(true);
			Items.ClearItem();
			Items.Init();

			if (isSurvival)
			{
				// Disposed with the local player's tails.
				LevelController.me.isActive.Bind(active =>
				{
					if (!active)
					{
						LevelController.instance.MixRelayPlayer();
					}
					else
					{
						LevelController.instance.ShowNextPlayer(Role.Survivor, false);
					}

					eyeObserver.SetActiveSafe(!active);
					UIMap.inst.joystick.SetActiveSafe(active);

					if (active)
					{
						Items.Show();
					}
					else
					{
						Items.Hide();
					}
				}).AddTo(LevelController.me.tails);
			}
		}

		void Awake()
		{
			EventDelegate.Add(btnSwitch.onClick, () =>
				{
					GameCore.Common.AudioSystem.AudioManager.Play("menu_click");
					LevelController.instance.ShowNextPlayer(Role.Survivor, false);
				});

			EventDelegate.Add(btnSwitchSurvivor.onClick, () =>
			{
				GameCore.Common.AudioSystem.AudioManager.Play("menu_click");
				LevelController.instance.ShowNextPlayer(Role.Survivor, true);
			});

			EventDelegate.Add(btnSwitchManiac.onClick, () =>
			{
				GameCore.Common.AudioSystem.AudioManager.Play("menu_click");
				LevelController.instance.ShowNextPlayer(Role.Maniac, true);
			});

			EventDelegate.Add(btnSwitchObserverChar.onClick, () =>
			{
				GameCore.Common.AudioSystem.AudioManager.Play("menu_click");
				LevelController.instance.ShowNextPlayer(Role.Survivor, false);
			});

			// The temporary eye sprites appear only outside release builds.
			sprSurvivalEyeTemp.gameObject.SetActive(!ActionManager.Instance.isReleaseVersion);
			sprManiacEyeTemp.gameObject.SetActive(!ActionManager.Instance.isReleaseVersion);
		}



		void Update()
		{
			MoveController c = LevelController.instance.cameraController.currentPlayer;
			
			if (c != null && c.playerData.role == Role.Survivor)
			{
				// With fear 0.6, x is 0.4, so the period is 0.4+1.6*0.4=1.04s and the scale is
				// 1.3-0.2*0.4=1.22.
				if (useHeart &&
				    c.playerObject.fear.value > 0.1f)
				{
					float x = 1 - c.playerObject.fear.value;
					float time = minHeartbit + (maxHeartbit - minHeartbit) * x;
					float amp = minHeartbitAmplitude + (maxHeartbitAmplitude - minHeartbitAmplitude) * x;
					sprSurvivalHeartbit.GetComponent<TweenScale>().duration = time;
					sprSurvivalHeartbit.GetComponent<TweenScale>().to = Vector3.one * amp;
					// Beating continues only in the Normal, Wounded or Locked state and while fear
					// is below 1.
					UpdateHeartbeat(x > 0 && c.playerObject.CheckState(PlayerState.Normal, PlayerState.Wounded, PlayerState.Locked));
				}
				// True while the camera follows a character other than the player's own
				// controller.
				bool hardcoreRage = c != LevelController.instance.characterController;
				
				objCatchedText.SetActive(false);
				sprSurvivalHeartbit.gameObject.SetActive(useHeart);

				// setting status
				if (hardcoreRage)
				{
					string text = UII2Localize.Inst.GetLocalization("Map_message_watchingThePlayer");
					// The status is refreshed every frame while spectating.
					UIMapTopLine.inst.SetStatus(string.Format(text + " {0}", c.playerData.username), 0.075f);
				}
			}
		}

		void UpdateHeartbeat(bool isState)
		{
			isHeartbeat = isState;
			// After beating stops, the factor keeps advancing until the current beat finishes,
			// then it rests at 0.
			if (isHeartbeat || currentHeartFactor != 0)
			{
				currentHeartFactor += Time.deltaTime / sprSurvivalHeartbit.GetComponent<TweenScale>().duration;
				
				if (currentHeartFactor > 1)
				{
					if (isHeartbeat)
					{
						// Keeps the overshoot, so 1.03 becomes 0.03 and the next beat starts
						// smoothly.
						currentHeartFactor %= 1;
					}
					else
					{
						currentHeartFactor = 0;
					}
					isAudioPlayd = false;
				}
				else if (!isAudioPlayd && currentHeartFactor >= 0.2f)
				{
					// The sound plays 20% into each beat.
					isAudioPlayd = true;
					// Stays silent while the sprite is hidden or the match is still preparing.
					if (sprSurvivalHeartbit.gameObject.activeSelf && !LevelController.instance.preparingToStart.value)
					{
						GameCore.Common.AudioSystem.AudioManager.Play("game_heartbeat");
					}
				}
				// Sampling sets the scale directly, so the tween does not run by itself.
				sprSurvivalHeartbit.GetComponent<TweenScale>().Sample(currentHeartFactor, true);
			}
		}
	}
}
