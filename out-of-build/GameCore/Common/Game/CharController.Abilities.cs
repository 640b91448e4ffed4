/*
 * Part of CharController that derives stun, death and effective movement speed from the bound
 * player's state. It also plays the cage animation for the spawn point the character currently
 * hangs on.
 */
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.UI.Common;
using GameCore.UI.Map;

using UnityEngine;

namespace GameCore.Common.Game
{
	partial class CharController
	{
		public void ShowHangAnimation()
		{
			if (_hang != null)
				_hang.transform.parent.GetComponent<CageController>().PlayAnimation();
		}

		public bool stunned
		{
			get
			{
				return playerObject.stunned.value;
			}
		}

		public bool dead
		{
			get
			{
				return state.state.value == PlayerState.Dead;
			}
		}

		public float speed
		{
			get
			{
				// The multiplier is clamped to 0–1.5 and forced to 0 under a StunEffect. For
				// example, data.speed 4 with multiplier 2 gives 6. Every read of this getter for
				// the local player also pushes the value to the map UI.
				var multiplier = Mathf.Clamp(playerObject.speedMultiplier, 0f, 1.5f);

				if (playerObject.HasEffect<StunEffect>())
					multiplier = 0f;

				if (playerObject.isOurPlayerObject)
					UIMap.SetSpeedValue(data.speed * multiplier);

				return data.speed * multiplier;
			}
		}
	}
}
