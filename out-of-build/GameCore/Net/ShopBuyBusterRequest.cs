/*
 * Sends a single shop request for a fixed booster endpoint. A coroutine polls JSONWWW every frame
 * until it stops processing, then takes the parsed response and disposes the request object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Items;
using GameCore.UI.Shop;
using GameCore.Tools;

namespace GameCore.Net
{
	public class ShopBuyBusterRequest : MonoBehaviour
	{
		public void Send(int id)
		{
			string url = "/api/shop/buy_booster";
			StartCoroutine(ProcessRequest(url));
		}

		private IEnumerator ProcessRequest(string url)
		{
			Debug.Log(url);
			JSONWWW jwww = new JSONWWW(url);
			while (jwww.processing)
			{
				yield return 0;
			}
			JSONObject json = jwww.GetResponse();
			jwww.Dispose();
			if (json != null)
			{
			}
		}
	}
}
