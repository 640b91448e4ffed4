/*
 * Builds shop API URLs with query parameters and sends each one through a shared coroutine. The
 * coroutine appends a market parameter, waits on JSONWWW until it stops processing, then reads and
 * disposes the response. The static in_process flag is raised while any request from any instance
 * is running, so other code can poll it. With two overlapping requests, the first one to finish
 * clears it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Items;
using GameCore.UI.Shop;
using GameCore.Tools;

namespace GameCore.Net
{
	public class ShopMainRequest : MonoBehaviour
	{
		/// <summary>
		/// Shared across all instances; it is true from the start of ProcessRequest until that
		/// request's response has been read.
		/// </summary>
		public static bool in_process = false;
		private System.Action end_action;

		public void Send()
		{
			Send(null);
		}

		public void Send(System.Action action)
		{
			end_action = action;
			// The plain shop listing uses the option without the unique id, while every purchase
			// call below sends one.
			StartCoroutine(ProcessRequest("/api/shop", JSONWWW.Options.WithoutUniqueIdSend));
		}

		public void SendBuyBuster(int id)
		{
			string url = "/api/shop/buy_booster";
			url = NetHelper.AddGetParam(url, "booster_id", id.ToString());
			StartCoroutine(ProcessRequest(url, JSONWWW.Options.WithUniqueIdSend));
		}

		public void SendBuyBusters(int id)
		{
			string url = "/api/shop/buy_boosters";
			url = NetHelper.AddGetParam(url, "booster_id", id.ToString());
			StartCoroutine(ProcessRequest(url, JSONWWW.Options.WithUniqueIdSend));
		}

		public void SendTrainCard(int card_id, bool price_in_gold, bool x100)
		{
			string url = "/api/shop/buy_card";
			url = NetHelper.AddGetParam(url, "card_id", card_id.ToString());
			// bool.ToString gives "True" or "False", so ToLower yields the "true" or "false" form
			// placed in the query.
			url = NetHelper.AddGetParam(url, "addition", price_in_gold.ToString().ToLower());
			url = NetHelper.AddGetParam(url, "x100", x100.ToString().ToLower());
			StartCoroutine(ProcessRequest(url, JSONWWW.Options.WithUniqueIdSend));
		}

		public void SendBuyAbility(int type_id, bool price_in_gold)
		{
			string url = "/api/shop/buy_ability";
			url = NetHelper.AddGetParam(url, "type_id", type_id.ToString());
			url = NetHelper.AddGetParam(url, "addition", price_in_gold.ToString().ToLower());
			StartCoroutine(ProcessRequest(url, JSONWWW.Options.WithUniqueIdSend));
		}

		public void SendBuyPremium(int id, int hours)
		{
			string url = "/api/shop/buy_premium";
			url = NetHelper.AddGetParam(url, "premiumId", id.ToString());
			url = NetHelper.AddGetParam(url, "hours", hours.ToString());
			StartCoroutine(ProcessRequest(url, JSONWWW.Options.WithUniqueIdSend));
		}

		private IEnumerator ProcessRequest(string url, JSONWWW.Options option)
		{
			in_process = true;
			// Every platform other than Android is reported as "appstore", including the editor
			// and desktop.
			string market = (Application.platform == RuntimePlatform.Android) ? "google" : "appstore";
			url = NetHelper.AddGetParam(url, "market", market);
			JSONWWW jwww = new JSONWWW(url, null, option);
			while (jwww.processing)
			{
				yield return 0;
			}
			MiniJSON.JSONObject response = jwww.GetResponse();
			jwww.Dispose();
			in_process = false;
		}
	}
}
