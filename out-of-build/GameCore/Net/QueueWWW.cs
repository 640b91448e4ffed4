/*
 * Throttles and queues HTTP requests by key, using a shared static table that records the start
 * time of the newest instance for each key. GetInstance refuses a key that was registered less
 * than 5 seconds ago. Each instance starts its request only when no older keyed entry is still
 * waiting. Callers poll processing until it returns false, then read error or text, and call
 * Dispose to release the request and the key. Failed requests are retried with growing delays.
 * Entries older than 20 seconds are purged, so a stuck key cannot hold up the queue forever.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Net
{
	public class QueueWWW : IDisposable
	{
		private const float timeout = 5.0f;
		private const float timeout_long = 20.0f;

		private string url;
		private string log_url;
		private WWWForm form;
		private string key;
		private WWW downloader;
		private float time_start;
		private float time_download;
		private bool restart_download;
		private float restart_time;
		/// <summary>
		/// Number of retries left, so 10 allows up to ten restarts. It is set to zero once this
		/// instance no longer owns its key, which turns retrying off.
		/// </summary>
		private int try_counter = 10;

		/// <summary>
		/// Maps each key to the start time of the instance that last took it. A null or empty key
		/// is never stored, so such requests skip the queue.
		/// </summary>
		private static Dictionary<string, float> downloaders = new Dictionary<string, float>();

		private QueueWWW(string key, string url, UnityEngine.WWWForm form)
		{
			time_start = Time.realtimeSinceStartup;
			if (!String.IsNullOrEmpty(key))
			{
				// A later instance with the same key overwrites this entry. The older one notices
				// this because the stored time no longer equals its time_start.
				downloaders[key] = time_start;
			}

			this.key = key;
			this.log_url = url;
			url = GameCore.Net.JSONWWW.UrlFinalizer(url);
			this.url = url;
			this.form = form;
			downloader = null;
		}

		public static QueueWWW GetInstance(string key, string url)
		{
			return GetInstance(key, url, null);
		}

		public static QueueWWW GetInstance(string key, string url, UnityEngine.WWWForm form)
		{
			if (CanBeQueued(key))
			{
				return new QueueWWW(key, url, form);
			}
			else
			{
				return null;
			}
		}

		private static bool CanBeQueued(string key)
		{
			if (String.IsNullOrEmpty(key))
			{
				return true;
			}

			if (!downloaders.ContainsKey(key))
			{
				return true;
			}

			// Example: a key registered at 3.0 s and checked at 9.0 s gives 6 > 5, so a new
			// instance may take the key over.
			if (downloaders.ContainsKey(key) && Time.realtimeSinceStartup - downloaders[key] > timeout)
			{
				return true;
			}

			return false;
		}

		private bool IsReadyToDownload(string key)
		{
			if (String.IsNullOrEmpty(key))
			{
				return true;
			}

			List<string> row = new List<string>();

			foreach (string k in downloaders.Keys)
			{
				if (Time.realtimeSinceStartup - downloaders[k] > timeout_long)
				{
					row.Add(k);
				}
			}

			foreach (string k in row)
			{
				downloaders.Remove(k);
			}

			// The request waits while any other key started earlier. With entries at 1.0 s and 2.0
			// s, the instance started at 2.0 s waits until the first entry is removed or purged.
			foreach (string k in downloaders.Keys)
			{
				if (k != key && downloaders[k] < time_start)
				{
					return false;
				}
			}

			// The key was purged or taken by a newer instance, so retries are disabled.
			if (!downloaders.ContainsKey(key))
			{
				try_counter = 0;
			}

			if (downloaders.ContainsKey(key) && downloaders[key] != time_start)
			{
				try_counter = 0;
			}

			return true;
		}

		public bool processing
		{
			get
			{
				// Until its turn comes, this only rechecks the queue, and processing keeps
				// reporting true.
				if (downloader == null && IsReadyToDownload(key))
				{
					GameCore.Common.Log.Write("[{1}] QueueWWW загрузка запущена: url = {0}", log_url, Time.realtimeSinceStartup);
					downloader = form != null ? new WWW(url, form) : new WWW(url);
					time_download = Time.realtimeSinceStartup;
				}

				if (restart_download)
				{
					// A pending retry is dropped once the key is gone or owned by another
					// instance. Processing then returns false while still holding the failed
					// request, so error reports that failure.
					if (String.IsNullOrEmpty(key) || !downloaders.ContainsKey(key))
					{
						try_counter = 0;
						restart_download = false;
						return false;
					}

					if (downloaders.ContainsKey(key) && downloaders[key] != time_start)
					{
						try_counter = 0;
						restart_download = false;
						return false;
					}

					if (Time.realtimeSinceStartup < restart_time)
					{
						return true;
					}

					GameCore.Common.Log.Write("[{0}] QueueWWW загрузка перезапущена: url = {1}", Time.realtimeSinceStartup, log_url);
					restart_download = false;
					--try_counter;
					downloader = form != null ? new WWW(url, form) : new WWW(url);
				}

				if (downloader != null)
				{
					if (downloader.isDone)
					{
						if (!String.IsNullOrEmpty(downloader.error))
						{
							// Восстановление дозагрузки
							if (try_counter > 0)
							{
								restart_download = true;
								// The delay grows by half a second per retry. The first retry
								// (try_counter 10) starts at once, the next after 0.5 s, and so on
								// up to 4.5 s before the tenth.
								restart_time = Time.realtimeSinceStartup + ((10 - try_counter) * 0.5f);
								return true;
							}
						}
						else
						{
							// Снятие метки успешной загрузки
							if (!String.IsNullOrEmpty(key) && downloaders.ContainsKey(key))
							{
								// Removing the key on success lets the instances queued behind it
								// start. After a final failure the key stays until Dispose or the
								// 20 second purge.
								downloaders.Remove(key);
							}
						}
					}

					return downloader.isDone == false;
				}

				return true;
			}
		}

		public string error
		{
			get
			{
				if (downloader != null)
				{
					return downloader.error;
				}
				else
				{
					return "Загрузка не была произведена по неизвестной причине";
				}
			}
		}

		public string text
		{
			get
			{
				if (downloader != null)
				{
					return downloader.text;
				}
				else
				{
					return string.Empty;
				}
			}
		}

		public void Dispose()
		{
			if (downloader != null)
			{
				downloader.Dispose();
			}
			if (!String.IsNullOrEmpty(key) && downloaders.ContainsKey(key))
			{
				downloaders.Remove(key);
			}
		}

		public static int DownloadInQueue { get { return downloaders.Count; }}
	}
}
