/*
 * Queues a player info request tagged "player"; its response handler only logs the returned JSON
 * as a warning.
 */
using UnityEngine;
using GameCore.Common.AudioSystem;

namespace Net
{
	public class PlayerRequests : MonoBehaviour
	{
		public static void Send()
		{
			NetSystem.inst.AddRequest(new RequestClass("api/player/info", "player", ResponseMain));
		}

		private static void ResponseMain()
		{
			Debug.LogWarning("Player response = " + NetSystem.json);
		}
	}
}
