/*
 * Shows a player's simulated position and path for debugging. Init attaches a sphere marker and
 * keeps this transform at the ground height under the player's position. OnDrawGizmos draws the
 * path being followed when LevelController.DebugMovement is on.
 */
using ZergRush;
using GameCore.Data;
using GameCore.Tools;
using UnityEngine;

namespace GameCore.Common.Game.Controller
{
	/// <summary>
	///   Контроллер движения
	/// </summary>
	public class DebugMoveController : MonoBehaviour
	{
		private PlayerObject _player;

		[System.NonSerialized]
		public ConnectionCollector tails = new ConnectionCollector();

		public void Init(PlayerObject playerObject)
		{
			_player = playerObject;

			var marker = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			marker.transform.SetParent(transform);
			marker.transform.localPosition = Vector3.up * 1.2f;
			marker.transform.localScale = Vector3.one * 0.6f;
			// The marker's collider is disabled so that it takes no part in physics.
			marker.GetComponent<Collider>().enabled = false;

			playerObject.position
			            .Bind(position => transform.position = GeomUtils.HeightRaycast(position))
			            .AddTo(tails);
		}

		private void OnDrawGizmos()
		{
			// Nothing is drawn for a missing or disposed player, for a level that is disposing, or
			// for a player not following a path.
			if (_player == null || _player.Disposed || _player.level.Disposing)
				return;
			if (!_player.PlayerMovement.followingPath)
				return;
			if (LevelController.instance == null || !LevelController.instance.DebugMovement)
				return;
			var defaultColor = Gizmos.color;
			Gizmos.color = Color.green;

			var beginPosition = GeomUtils.Convert2DToTopDown(_player.PlayerMovement.localPosition.value);
			var target = _player.PlayerMovement.CurrentTarget.value;

			var cursor = !target.empty ? GeomUtils.Convert2DToTopDown(target) : Vector3.zero;
			if (!target.empty)
			{
				Gizmos.DrawLine(beginPosition, cursor);
				Gizmos.DrawWireSphere(cursor, 0.1f);
			}

			var path = _player.PlayerMovement.Path;
			if (!path.IsEmpty)
			{
				// The path is drawn from the current target when one exists, and otherwise from
				// the player's position; each node gets a line and a small sphere.
				var previousPoint = !target.empty ? cursor : beginPosition;
				for (var node = path.Current; node != null; node = node.next)
				{
					var point = GeomUtils.Convert2DToTopDown(node.point);
					Gizmos.DrawLine(previousPoint, point);
					Gizmos.DrawWireSphere(point, 0.1f);
					previousPoint = point;
				}
			}

			// A red sphere marks the point GetAheadPoint returns for 0.25.
			var marker = _player.PlayerMovement.GetAheadPoint(0.25f);
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(GeomUtils.Convert2DToTopDown(marker), 0.25f);

			// Restores the previous Gizmos color for other drawers.
			Gizmos.color = defaultColor;
		}

		private void OnDestroy()
		{
			if (tails != null)
			{
				tails.Dispose();
				tails = null;
			}
		}
	}
}
