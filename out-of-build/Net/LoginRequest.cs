/*
 * Keeps the client logged in and reports sessions. On Awake it tracks the first install once,
 * using a PlayerPrefs flag, and requests player info. Each frame it resends the login request
 * every 5 s while there is no token and no login request is pending. It reports a new session when
 * frames with a token resume after more than 15 minutes. The login response stores the token and
 * player id in NetSystem.
 */
using System;
using UnityEngine;
using GameCore.Net;
using GameCore.Common.AudioSystem;
using GameCore.Common;

namespace Net
{
	public class LoginRequest : MonoBehaviour
	{
		private const double minutesNewSession = 15;

		/// <summary>
		/// Set far in the past so the first frame that has a token counts as a new session.
		/// </summary>
		private static DateTime lastTime = new DateTime(1990, 1, 1);
		private static float timerToResend = 0f;
		private const string requestTag = "login";

		private void Awake()
		{
			CheckInstall();

			PlayerRequests.Send();
		}

		private void Update()
		{
			CheckTag();
			CheckNewSession();
		}

		private static void CheckInstall()
		{
			if (!PlayerPrefs.HasKey("TrackInstall"))
			{
				PlayerPrefs.SetInt("TrackInstall", 1);

				SendUTM();
			}
		}
		private static void CheckTag()
		{
			if (timerToResend > 0f)
			{
				timerToResend -= Time.deltaTime;
			}

			bool flag = NetSystem.inst.checkRequestWithTag(requestTag);
			if (!flag && string.IsNullOrEmpty(NetSystem.token) && timerToResend <= 0f)
			{
				timerToResend = 5f;
				Send();
			}
		}

		private static void CheckNewSession()
		{
			if (!string.IsNullOrEmpty(NetSystem.token))
			{
				TimeSpan span = DateTime.UtcNow.Subtract(lastTime);
				if (span.TotalMinutes > minutesNewSession)
				{
					StatisticRequest.Send(14);
					StatisticRequest.SendNewSession();
				}
				// Updated on every frame that has a token, so the gap only exceeds 15 minutes when
				// Update stops running for that long.
				lastTime = DateTime.UtcNow;
			}
		}

		private static void Send()
		{
			NetSystem.inst.AddRequest(new RequestClass("api/auth/start", requestTag, ResponseMain));
		}

		private static void ResponseMain()
		{
			Debug.Log("Login response received");
			NetSystem.token = NetSystem.json.GetString("token");
			if (NetSystem.json.ContainsKey("user"))
			{
				NetSystem.playerId = NetSystem.json.GetObject("user").GetInt("id");
			}
			GameCore.PurchaseDataCollector.ClearData();
		}

		private static void SendUTM()
		{
			RequestClass reqClass = new RequestClass("api/auth/trackInstall", "utm", ResponseUTM);
			reqClass.AddToken();
			reqClass.AddParamsPost(GameCore.Net.SavePartnerRequest.CookFormData(null, AppsFlyerDataManager.CallbackStates.DataRecieved));
			NetSystem.inst.AddRequest(reqClass);
		}

		private static void ResponseUTM()
		{
			Debug.Log("Login UTM = " + NetSystem.json);
		}
	}
}
