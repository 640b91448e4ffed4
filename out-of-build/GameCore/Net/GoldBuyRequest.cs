/*
 * Reports a completed Google Play purchase to the game server and, once the server answers with a
 * pay result, consumes the product and records the purchase. SendBuy builds a POST to the google
 * pay endpoint with the purchase JSON, its signature and the product id. It adds currency and
 * price only when collected product data has both. It then queues the request on the shared
 * NetSystem with RequestProcess as its finish handler. RequestProcess reads the reply from the
 * shared NetSystem.json field, not from the request object. ProcessRequestGoogle is a separate
 * coroutine path over QueueWWW that parses the reply itself and tells server errors from success.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using GameCore.UI;
using GameCore.UI.Shop;

namespace GameCore.Net
{
	public class GoldBuyRequest : MonoBehaviour {
		public static void SendBuy(string json, string signature, string product_id, bool restore)
		{
			UILogList.Log(string.Format("product_id = {0}",product_id), UILogList.Tag.Purchase);

			var request = new global::Net.RequestClass("api/pay/google");
			request.AddToken();
			request.AddParamsPost("bill", json);
			request.AddParamsPost("sig", signature);
			request.AddParamsPost("productId", product_id);
			
			var data = PurchaseDataCollector.GetData(product_id);
			// Price and currency are sent together or not at all. A missing product record, a
			// price of zero or less, or an empty currency code leaves both out. The invariant
			// culture makes a price like 0.99 go out with a dot, whatever the device locale.
			if (data != null && data.price > 0 && !string.IsNullOrEmpty(PurchaseDataCollector.ProductData.currency_code))
			{
				request.AddParamsPost("currency", PurchaseDataCollector.ProductData.currency_code);
				request.AddParamsPost("price", data.price.ToString(CultureInfo.InvariantCulture));
			}

		    // The lambda captures product_id so the finish handler knows which product to consume;
		    // it is registered before AddRequest so it is in place when the request completes.
		    EventDelegate.Add(request.onFinish, () => RequestProcess(product_id));
		    global::Net.NetSystem.inst.AddRequest(request);
        }

	    private static void RequestProcess(string product_id)
	    {
	        // The presence of the payResult key alone selects the success path; any other reply
	        // leaves the purchase unconsumed and unrecorded.
	        if (global::Net.NetSystem.json.ContainsKey("payResult"))
	        {
	            var payResult = global::Net.NetSystem.json.GetObject("payResult");

	            UIShop_Gold.PurchaseSuccess(product_id);
	            UILogList.Log("consumeProduct = "+product_id, UILogList.Tag.Purchase);
	            Prime31.GoogleIAB.consumeProduct(product_id);

	            // Decrements the purchase counter kept in PlayerPrefs; an absent key reads as 0,
	            // so the first decrement stores -1.
	            var buyConsumable = string.Format("{0}_purchase", "Player.id");
	            int purchCount = PlayerPrefs.GetInt(buyConsumable, 0);
	            PlayerPrefs.SetInt(buyConsumable, purchCount - 1);

	            PurchaseDataCollector.TrackData(product_id);
	            PurchaseMonitor.PurchaseFinish(product_id);
	        }
	    }

	    private IEnumerator ProcessRequestGoogle(string url, WWWForm form, string product_id, bool restore)
		{
			Debug.Log(url);
			QueueWWW www_ = QueueWWW.GetInstance(string.Format("purchase_{0}",product_id), url, form);
			// A null instance ends the coroutine without reporting anything; the key embeds the
			// product id, so requests are keyed per product.
			if (www_ == null)
			{
				Debug.Log("ProcessRequestGoogle уже посылаем запрос с таким ключем");
				yield break;
			}

			// Polls once per frame until the request finishes.
			while(www_.processing) 
			{
				yield return 0;
			}

			// Transport errors are reported to PurchaseMonitor as non-fatal and leave the product
			// unconsumed.
			if(!string.IsNullOrEmpty(www_.error))
            {
            	Debug.Log(www_.error);
            	PurchaseMonitor.PurchaseSendError(product_id, www_.error, false);
				yield break;
            }
			Debug.Log(www_.text);
			var response = MiniJSON.JSONObject.Parse(www_.text);
			if (response == null)
				yield break;

			if (response.ContainsKey("payResult"))
			{
				MiniJSON.JSONObject payResult = response.GetObject("payResult");
				if (payResult.ContainsKey("error"))
				{
					MiniJSON.JSONObject error = payResult.GetObject("error");
					int errorCode = error.GetInt("code");
					// Only error code 400 consumes the product, and it is reported with the fatal
					// flag set. Any other error that carries a message is reported as non-fatal,
					// and the product stays unconsumed. An error with neither code 400 nor a
					// message ends the coroutine without a report.
					if(errorCode == 400)
					{
						Debug.Log("purchace fatal error");
						PurchaseMonitor.PurchaseSendError(product_id, "Ошибка 400", true);
						Prime31.GoogleIAB.consumeProduct(product_id);
					}
					else if(error.ContainsKey("message"))
					{
						//вообще только ошибка 400 нужна для расхода продукта
						Debug.Log(string.Format("error={0}", error));
						PurchaseMonitor.PurchaseSendError(product_id, error.GetString("message"), false);
					}
					yield break;
				}

				// A success flag of true updates the counter, tracking and monitor as
				// RequestProcess does, but this path calls neither consumeProduct nor
				// UIShop_Gold.PurchaseSuccess.
				if (payResult.ContainsKey("success"))
				{
					bool success = payResult.GetBoolean("success");
					if(success == true)
					{
						var buyConsumable = string.Format("{0}_purchase", "Player.id");
						int purchCount = PlayerPrefs.GetInt(buyConsumable, 0);
						PlayerPrefs.SetInt(buyConsumable, purchCount - 1);

						PurchaseDataCollector.TrackData(product_id);
						PurchaseMonitor.PurchaseFinish(product_id);
					}
				}
			}
			yield break;
		}
	}
}
