/*
 * Asks the server which Google Play products the player has paid for and requests store data for
 * them. RestorePayments starts the coroutine only when the player's purchase counter in
 * PlayerPrefs is exactly 1. ProcessRequest builds the full URL and waits on a QueueWWW request. It
 * then collects each returned product id into an array for the IAP module.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Collections;
using System.Linq;
using GameCore.Tools;
using GameCore.UI;

namespace GameCore.Net
{
	public class RestorePaymentRequest : MonoBehaviour {
		public void RestorePayments() {
			var buyConsumable = string.Format("{0}_purchase", Data.Player.id);
			UILogList.Log("RestorePayments = " + Data.Player.id, UILogList.Tag.Purchase);
			// Any other counter value, including an absent key, skips the restore.
			if(PlayerPrefs.HasKey(buyConsumable) && PlayerPrefs.GetInt(buyConsumable) == 1) {
				Debug.Log("Payment restoration process");
				StartCoroutine(ProcessRequest("/api/gold?payment_type=google_play"));
			}
		}

		private IEnumerator ProcessRequest(string url) {
			url = global::Net.NetSystem.inst.urlServer + url;
			
			url = JSONWWW.UrlFinalizer(url);
			var www_ = QueueWWW.GetInstance("GP_payment_restore", url);
			
			while(www_.processing) {
				yield return 0;
			}

			if (!string.IsNullOrEmpty(www_.error)) {
				Debug.Log(www_.error);
				yield break;
			}
			
			var json = MiniJSON.JSONObject.Parse(www_.text);
			// The request is disposed as soon as its text is parsed; everything after works on the
			// parsed JSON.
			www_.Dispose();
			
			// A response carrying an error stops silently, and one without payment_products ends
			// without requesting product data.
			var response = json.GetObject("response");
			if (response.ContainsKey("error")) {
				yield break;
			}

			if (response.ContainsKey("payment_products")) {
				var products = response.GetArray("payment_products");

				var consumables = new List<string>();
			    // A null product array still leads to a request, with an empty id list.
			    if (products != null) {
			        foreach (object product in products) {
			            var obj = new MiniJSON.JSONObject(product);
			            consumables.Add(obj.GetString("id"));
			        }
			    }
			    UILogList.Log("### =============== RestorePaymentsRequest => IAPModule_v02.RequestProductData", UILogList.Tag.Purchase);
				Prime31.IAPModule_v02.RequestProductData(consumables.ToArray(), null);
			}
		}

		private void DoNothing(List<Prime31.IAPProduct> list) {

		}
	}
}
