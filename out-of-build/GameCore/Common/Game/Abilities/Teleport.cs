/*
 * Ability that fills a stunned survivor's teleportProgress cell over time. Each time the value
 * passes 1, the survivor is damaged through ActionManager and the progress is reset to zero.
 * ProcessInner loops while Check() holds. A target is valid only when stunned and counts as done
 * once locked, and candidates come from GameLogic.survivors.
 */
using System.Collections;

using GameCore.Data;
using GameCore.Data.Abilities;
using GameCore.Server.Game;
using UnityEngine;

namespace GameCore.Common.Game.Abilities
{
	using System.Collections.Generic;

	public class Teleport : BaseAbility
	{
		public Teleport(AbilityData data) : base(data)
		{
		}

		public override ICell<float> GetProgressCell(IMapObject target)
		{
			// The cast assumes every target is a PlayerObject.
			return ((PlayerObject)target).teleportProgress;
		}

		protected override IEnumerator ProcessInner()
		{
			Recover(recover);

			var player = (PlayerObject)target;
			carrier.specialActionStream.Send("Evil Lift");

			while (Check())
			{
				if (player.teleportProgress.value <= 1f)
				{
					// With duration 4 at 60 frames per second, each frame adds about 0.0042, so
					// the value passes 1 after roughly 4 seconds.
					player.teleportProgress.value += Time.deltaTime / duration;
					yield return null;
				}
				else
				{
					// This branch does not yield, so after the reset the loop rechecks Check() and
					// resumes filling within the same frame.
					ActionManager.Input(carrier, player, ActionManager.PlayerAction.Damage, new object[] { false });
					player.teleportProgress.value = 0f;
				}
			}
		}

		public override bool CheckTarget(IMapObject target, bool checkDistance = true)
		{
			var player = (PlayerObject)target;

			return
				base.CheckTarget(target, checkDistance) &&
				player.CheckState(PlayerState.Stunned);
		}

		public override bool CheckDone(IMapObject target)
		{
			var player = (PlayerObject)target;

			return
				base.CheckDone(target) &&
				player.CheckState(PlayerState.Locked);
		}

		protected override List<IMapObject> GetTargets()
		{
			return GameLogic.survivors.ConvertAll<IMapObject>(val => val);
		}
	}
}
