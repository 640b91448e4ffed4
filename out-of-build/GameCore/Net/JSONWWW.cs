/*
 * Sends one HTTP request through Unity's WWW and turns the reply into a JSON object for the
 * caller. The constructor adds the player's token to the address and starts the download, unless
 * another request still holds the shared static command_current slot. The caller then polls
 * processing until it returns false, reads GetResponse and calls Dispose. processing also retries
 * failed downloads and drops slow or replaced ones. The static fields hold timing figures shared
 * by all requests.
 */
using System;
using UnityEngine;

namespace GameCore.Net
{
	public class JSONWWW
	{
		[Flags]
		public enum Options
		{
			SkipCollisionCheck = 1,
			WithUniqueIdSend   = 2,
			ErrorNotReturnNull = 4
		}

		/// <summary>
		/// The one request that holds the collision slot. Any request built without
		/// SkipCollisionCheck takes the slot, and the request it replaces is ended by its own next
		/// processing check.
		/// </summary>
		private static JSONWWW command_current    = null;
		private static float   command_start_time = 0;

		private        bool                has_lag;
		private        UnityEngine.WWW     downloader;
		private        string              url_copy;
		private        UnityEngine.WWWForm form_copy;

		[NonSerialized]
		public  bool    isCheckPing                     = true;
		private Options options;
		private int     retry_counter                   = 3;
		private static float timeout                    = 6f;
		private static float timeout_long               = 20f;
		private float   command_start_current           = 0;
		private static float   V_time_last_request = 0;
		private static int ResponseNum; //< Статистика
		private static bool is_money_error_shown;

		public JSONWWW(string url) : this(url, null, 0)
		{
		}

		public JSONWWW(string url, UnityEngine.WWWForm form) : this(url, form, 0)
		{
		}

		public JSONWWW(string url, UnityEngine.WWWForm form, Options options)
		{
			try
			{
				V_time_last_request = Time.realtimeSinceStartup;
				command_start_current = Time.realtimeSinceStartup;

				// log_url keeps the address from before UrlFinalizer, so the log line never shows
				// the token parameter.
				string log_url = url;
				url = UrlFinalizer(url);
			
				url_copy  = url;
				form_copy = form;

				this.options = options;

				// A new request starts when the slot is free, when its holder began more than
				// timeout * 0.25 = 1.5 seconds ago, or when the caller skips the check. A
				// SkipCollisionCheck request neither takes nor frees the slot. A blocked request
				// leaves downloader null, so its processing returns false at once and GetResponse
				// returns null.
				if (command_current == null || Time.realtimeSinceStartup - command_start_time > timeout * 0.25f || (options & Options.SkipCollisionCheck) == Options.SkipCollisionCheck)
				{
					if ((options & Options.SkipCollisionCheck) != Options.SkipCollisionCheck)
					{
						command_current = this;
						command_start_time = Time.realtimeSinceStartup;
					}

					GameCore.Common.Log.Write("WWW запрос: " + log_url);
					downloader = form != null ? new WWW(url, form) : new WWW(url);
				}
				else
				{
					GameCore.Common.Log.Write("command already running");
				}
			}
			catch (Exception ex)
			{
				// On an exception downloader stays null, which processing treats as already
				// finished.
				GameCore.Common.Log.Write(ex.Message);
			}
		}

		public static string UrlFinalizer(string url)
		{
			if (!String.IsNullOrEmpty(GameCore.Data.Player.token))
			{
				url = GameCore.Tools.NetHelper.AddGetParam(url, "token", GameCore.Data.Player.token);
			}

			return url;
		}

		/// <summary>
		/// Seconds since the slot's holder started, or 0 when the slot is free; SkipCollisionCheck
		/// requests never touch this clock.
		/// </summary>
		public static float RequestTime
		{
			get
			{
				if (command_current != null)
				{
					return Time.realtimeSinceStartup - command_start_time;
				}
				else
				{
					return 0;
				}
			}
		}

		public static float TimeFromLastRequest { get { return Time.realtimeSinceStartup - V_time_last_request; } }

		public bool processing
		{
			get
			{
				if (downloader == null)
				{
					Debug.Log("downloader стал нулевым");
					return false;
				}

				// Ends the request once another request has taken the slot (checked only for
				// requests that use the slot) or 20 seconds after it was built, retries included.
				// The download is then disposed in the background and dropped.
				if ((options & Options.SkipCollisionCheck) != Options.SkipCollisionCheck && command_current != this || Time.realtimeSinceStartup - command_start_current > timeout_long)
				{
					GameCore.Common.Log.Write(string.Concat("processing, command time out ", Time.realtimeSinceStartup - command_start_current));
					GameCore.Tools.NetHelper.DisposeWWWInBackground(downloader);
					downloader = null;

					return false;
				}

				if (!string.IsNullOrEmpty(downloader.error))
				{
					GameCore.Common.Log.Write("processing error = " + downloader.error);

					// A failed download is rebuilt from the saved address and form up to three
					// times; each retry returns true, so the caller keeps polling.
					if (retry_counter > 0)
					{
						--retry_counter;
						downloader = form_copy != null ? new WWW(url_copy, form_copy) : new WWW(url_copy);
						GameCore.Common.Log.Write("=================RETRY REQUEST==================");
					}
					else
					{
						GameCore.Common.Log.Write("=================RETRY EXUSTED==================");
						return false;
					}

					return true;
				}

				if (!downloader.isDone)
					return true;

				if (string.IsNullOrEmpty(downloader.text))
				{
					GameCore.Common.Log.WriteToScreen("ОШИБКА - ответ сервера не содержит никакой информации");
				}

				// Only a finished download frees the slot. An empty reply is reported but still
				// ends polling.
				if ((options & Options.SkipCollisionCheck) != Options.SkipCollisionCheck)
					command_current = null;

				return false;
			}
		}

		public void Dispose()
		{
			if (downloader != null)
			{
				downloader.Dispose();
				downloader = null;
			}
		}

		public MiniJSON.JSONObject GetResponse()
		{
			// Returns null until the download has finished without a transport error and its text
			// parses as JSON.
			if (downloader != null && downloader.isDone)
			{
				if (!string.IsNullOrEmpty(downloader.error))
				{
					GameCore.Common.Log.Write("INOE: " + downloader.error);
					return null;
				}

				ResponseNum++;
				Debug.Log("[" + ResponseNum + "] " + downloader.text);

				MiniJSON.JSONObject result = MiniJSON.JSONObject.Parse(downloader.text);
				if (result == null)
				{
					GameCore.Common.Log.Write("result is not json");
					return null;
				}

				if (result.ContainsKey("error"))
				{
					GameCore.Common.Log.WriteToScreen("Error: " + result.GetInt("error"));

					bool capture_error = false;
					if ((options & Options.ErrorNotReturnNull) == Options.ErrorNotReturnNull)
					{
						capture_error = true;
					}

					if (!capture_error)
						// Если пришла ошибка - вернуть NULL для подтверждения
						return null;
				}

				// A reply with a user object refreshes the player's inFight flag. This includes
				// error replies kept by ErrorNotReturnNull.
				if (result.ContainsKey("user"))
				{
					MiniJSON.JSONObject user = result.GetObject("user");
					GameCore.Data.Player.inFight = user.GetBoolean("inFight");
				}

				return result;
			}
			return null;
		}

		private void ServerServicing()
		{
			Debug.Log("Server is in service. Please wait and try again...");
		}
	}
}
