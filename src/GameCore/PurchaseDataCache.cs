/*
 * Saves product prices and the shared currency code to PlayerPrefs as one JSON string, and
 * rebuilds the price table from it. Put writes an object shaped like {"sku": {"p": 0.99}, "c":
 * currency}. Get reads that back, sets the static currency code, and returns null for missing,
 * empty or malformed data, or on any exception.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

namespace GameCore
{
	public class PurchaseDataCache
    {
		#region Keys

		private const string key = "PRICE_DATA";
		private const string json_key_price = "p";
		private const string json_key_currency = "c";

		public PurchaseDataCache()
		{
		}

		#endregion

		

		#region Set-get

		public void Put(Dictionary<string, PurchaseDataCollector.ProductData> data)
		{
			// Null or empty input leaves the previously saved JSON in place.
			if (data == null || data.Count == 0)
			{
				return;
			}

			Dictionary<string, object> serializator = new Dictionary<string, object>();
			foreach (string sku in data.Keys)
			{
				Dictionary<string, object> dataElement = new Dictionary<string, object>();

				PurchaseDataCollector.ProductData model = data[sku];
				dataElement.Add(json_key_price, model.price);

				serializator.Add(sku, dataElement);
			}
			// The currency shares the top level with the SKUs, so a SKU named "c" makes this Add
			// throw. Get also skips that key when reading.
			serializator.Add(json_key_currency, PurchaseDataCollector.ProductData.currency_code);
			string json = MiniJSON.Json.Serialize(serializator);
			PlayerPrefs.SetString(key, json);
			Debug.Log("PurchaseDataCache.Set json = " + json);
		}

		public Dictionary<string, PurchaseDataCollector.ProductData> Get()
		{
			try
			{
				if (!PlayerPrefs.HasKey(key))
				{
					return null;
				}

				string serialized = PlayerPrefs.GetString(key, string.Empty);
				if (string.IsNullOrEmpty(serialized))
				{
					return null;
				}

				Debug.Log("PurchaseDataCache.Get json = " + serialized);
				JSONObject deserializer = MiniJSON.JSONObject.Parse(serialized);
				if (deserializer == null)
				{
					return null;
				}

				if (!deserializer.ContainsKey(json_key_currency))
				{
					return null;
				}

				Dictionary<string, PurchaseDataCollector.ProductData> dataCache = new Dictionary<string, PurchaseDataCollector.ProductData>();
				// The static currency code is set before the items are checked, so it stays
				// changed even when a bad item later makes Get return null.
				PurchaseDataCollector.ProductData.currency_code = deserializer.GetString(json_key_currency);
				foreach (KeyValuePair<string, object> val in deserializer)
				{
					if (string.IsNullOrEmpty(val.Key))
					{
						continue;
					}

					if (val.Key.Equals(json_key_currency))
					{
						continue;
					}

					PurchaseDataCollector.ProductData dataElement = new PurchaseDataCollector.ProductData();

					JSONObject subVal = deserializer.GetObject(val.Key);
					// A single bad element discards the whole table instead of being skipped.
					if (subVal == null)
					{
						return null;
					}

					if (!subVal.ContainsKey(json_key_price))
					{
						return null;
					}

					dataElement.price = (float)subVal.GetNumber(json_key_price);
					dataCache.Add(val.Key, dataElement);
				}

				return dataCache;
			}
			catch (Exception)
			{
				return null;
			}
		}

		#endregion
	}
}
