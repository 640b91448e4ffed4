/*
 * Chooses which of three camera setups the shared dynamic camera copies, and points the follow
 * targets at the shown player. Awake fits each field of view to the screen aspect and binds
 * cameraState, so that a new value reparents dynamicCamera and copies the chosen camera's
 * settings. Update picks that value every frame and switches the lights on or off by the local
 * player's role.
 */
using System.Collections.Generic;
using GameCore.Common.Game.Controller;
using GameCore.Data;
using GameCore.Tools;
using GameCore.Tools.CameraFollow;
using GameCore.UI.Map;
using ZergRush;
using UnityEngine;
using GameCore.Common;
using GameCore;

namespace GameCore.Common.Game
{
	/// <summary>
	///   Контроллер камеры
	/// </summary>
	public class CameraController : MonoBehaviour
	{
		public List<MoveController> players;
		public MoveController currentPlayer;
		public SmoothFollow oldContainer;
		public SmoothFollow newContainer;
		public Light flashlight;
		public Light pointlight;
		public Camera dynamicCamera;
		public Camera thirdPersonCamera;
		public Camera firstPersonCamera;
		public Camera oldCamera;
		public bool NeedSetStartPosition;

		private FollowPlayerController _followPlayer;
		[System.NonSerialized]
		private Cell<int> cameraState = new Cell<int>();

		private void Awake()
		{
			var screenAspect = Screen.width / (float)Screen.height;
			// Field of view shrinks as the aspect widens: at 16:9, 1920 / 1.778 ≈ 1080, which
			// gives 10.8 here and 64.8 for first person.
			thirdPersonCamera.fieldOfView = (1920 / screenAspect) / 100;
			firstPersonCamera.fieldOfView = (1920 / screenAspect) / 100 * 6;
			oldCamera.fieldOfView = (1920 / screenAspect) / 100;
			_followPlayer = LevelController.instance.levelData.FollowPlayer.GetComponent<FollowPlayerController>();
			cameraState.Bind(val =>
			{
				Camera current = null;
				switch (val)
				{
					case 0:
						current = oldCamera;
						break;
					case 1:
						current = thirdPersonCamera;
						break;
					default:
						current = firstPersonCamera;
						break;
				}
				dynamicCamera.transform.parent = current.transform.parent;
				dynamicCamera.CopyFrom(current);
			});
		}

		private void Update()
		{
			if (currentPlayer != null)
			{
				// The old-camera map setting takes priority. Otherwise a Locked player gets first
				// person and every other state gets third person.
				cameraState.value = GameCore.UI.Map.UIMap.oldCamera ? 0 : (currentPlayer.playerObject.state.value == PlayerState.Locked ? 2 : 1);
				ReactiveUI.SetActiveSafe(flashlight, SettingsController.instance.EnableFlashLight && LevelController.me.data.role == Role.Survivor);
				ReactiveUI.SetActiveSafe(pointlight, SettingsController.instance.EnableFlashLight && LevelController.me.data.role == Role.Maniac);
			}
		}

		public void AddPlayer(MoveController player)
		{
			players.Add(player);
		}

		public void ShowPlayer(MoveController player)
		{
			currentPlayer = player;
			_followPlayer.target = currentPlayer;
			oldContainer.target = currentPlayer;
			newContainer.target = currentPlayer;
			PlayerStatusbarManager.inst.SetCurrentPlayer(player.playerObject);
			var endPosition = dynamicCamera.transform.localPosition;
			// The dynamic camera slides to height 45 over half a second.
			endPosition.y = 45f;
			TweenPosition.Begin(dynamicCamera.gameObject, 0.5f, endPosition);
			// Removing and re-adding the shown player moves it to the end of the list.
			players.Remove(player);
			players.Add(player);
			// Start positions are set once, on the first ShowPlayer call after the flag is raised.
			if (NeedSetStartPosition)
			{
				NeedSetStartPosition = false;
				oldContainer.SetStartPosition();
				newContainer.SetStartPosition();
			}
		}

		public void Reset()
		{
			players.Clear();
		}
	}
}
