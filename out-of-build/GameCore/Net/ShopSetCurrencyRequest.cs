/*
 * Tells the shop endpoint which currency and store market the client uses, and only logs the
 * reply. Send appends market and currency as query parameters and starts ProcessRequest.
 * ProcessRequest polls a QueueWWW request keyed shop_set_currency until it finishes, then disposes
 * it on both the error and the success path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameCore.Tools;
using UnityEngine;

namespace GameCore.Net
{
    public class ShopSetCurrencyRequest : MonoBehaviour
    {
        public void Send(String currency)
        {
            var url = "/api/shop";
            // Android maps to google; every other platform, including the editor, maps to
            // appstore.
            var market = Application.platform == RuntimePlatform.Android ? "google" : "appstore";

            url = NetHelper.AddGetParam(url, "market", market);
            url = NetHelper.AddGetParam(url, "currency", currency);

            StartCoroutine(ProcessRequest(url));
        }

        IEnumerator ProcessRequest(string url)
        {
            Debug.Log(String.Format("ShopSetCurrencyRequest, url = {0}", url));
            var www = QueueWWW.GetInstance("shop_set_currency", url);
            while (www.processing)
            {
                yield return 0;
            }

            if (!String.IsNullOrEmpty(www.error))
            {
                Debug.Log(String.Format("ShopSetCurrencyRequest error : {0}", www.error));
                www.Dispose();
                yield break;
            }

            Debug.Log(www.text);
            www.Dispose();
        }
    }
}
