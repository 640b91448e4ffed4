/*
 * Connects the game to Google Play billing through Prime31's GoogleIAB, subscribing to every
 * GoogleIABManager event and initialising billing the first time any static member is touched. A
 * purchase goes from PurchaseProduct to a server check of payment availability, then to the store.
 * The store's success event, or a pending purchase found by an inventory query, is sent to the
 * game server by ProcessGooglePurchase together with the cached price and currency. Each event
 * handler logs the event, marks the shop's store response where relevant, and forwards to
 * PurchaseMonitor.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GameCore.Data;
using Assets.Scripts.GameCore.UI.PopupManager;

namespace Prime31
{
	public static class IAPModule_v02
	{
		/// <summary>
		/// Replaced as a whole by the purchases list of each successful inventory query.
		/// </summary>
		public static List<GooglePurchase> androidPurchasedItems = new List<GooglePurchase>();

		private static string public_key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

		public static List<string> product_sku_buffer = null;

		static IAPModule_v02()
		{
			// listen for all billing events
            GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
            GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
            GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

			// is_awaken turns true only after GoogleIAB.init has returned.
			init();
			is_awaken = true;
		}

		public static void init()
		{
			GoogleIAB.init(public_key);
			// With on-device verification off, the purchase signature is passed to the server in
			// Payment.Sig instead.
			GoogleIAB.setAutoVerifySignatures(false);
        }

		// This can be called to request to a list of IAPProducts, which was created from the provided product IDs
		public static void RequestProductData(string[] product_ids, System.Action<List<IAPProduct>> completionHandler)
		{
			// A null handler keeps the previously registered one, which then receives this query's
			// result.
			if (completionHandler != null)
			{
				_productListReceivedAction = completionHandler;
			}

			// product_ids must not be null, because the List constructor throws on null.
			product_sku_buffer = new List<string>(product_ids);
			GoogleIAB.queryInventory(product_ids);
        }

		// this can be called to begin a purchase
		public static void PurchaseProduct(string sku, string payload, bool skipPayment)
		{
			// A broken partner flag stops the purchase before any network call. The same dialog
			// appears when the server reports that payment is unavailable.
			if (GameCore.Data.Profile.Inst.value.PartnerBroken.value)
			{
				PopupManager.Instance.InitializeErrorDialog(
					Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.PopupType.ErrorOfBrokenPartner, null, null, null,
					PriorityOfPopupDialog.ErrorDialog);

				return;
			}

			GameCore.Net.Rest.Market market = GameCore.Net.Rest.Market.Google;
			// The store purchase starts only from this callback, so it always follows the server's
			// answer.
			GameCore.Net.Rest.RestClient.Inst.CallCheckPaymentAvailable(sku, market, (success) =>
			{
				if (!success)
				{
					PopupManager.Instance.InitializeErrorDialog(
						Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.PopupType.ErrorOfBrokenPartner, null, null, null,
						PriorityOfPopupDialog.ErrorDialog);

					return;
				}

				Purchase(sku, payload, skipPayment);
			});
		}

		private static void Purchase(string sku, string payload, bool skipPayment)
		{
			// With skipPayment, the payment is reported straight to the server with
			// Market.NoMarket and no bill or signature, and the store is never opened.
			if (skipPayment)
			{
				var data = GameCore.Net.Rest.RestClient.Inst;
				var p = new GameCore.Net.Rest.Payment();
				p.ProductId = sku;
				p.Market = GameCore.Net.Rest.Market.NoMarket;
				// The price is sent as text, so a cached price of 0.99 becomes "0.99".
				p.Price = string.Empty + GameCore.PurchaseDataCollector.GetData(sku).price;
				p.Currency = GameCore.PurchaseDataCollector.ProductData.currency_code;
				data.CallPaymentProcess(p);

				return;
			}

			// The store answers asynchronously through purchaseSucceededEvent or
			// purchaseFailedEvent.
			GameCore.UI.Shop.UIShop.instance.StandbyOfResponceFromStore();
			PurchaseMonitor.PurchaseStart(sku);
			GoogleIAB.purchaseProduct(sku, payload);
		}

		public static void ProcessGooglePurchase(GooglePurchase purchase, bool restore)
		{
			// Статистика по покупкам
			GameCore.Data.ProfileModel.GoldProduct gp 
				= GameCore.Data.Profile.Inst.value.GoldProducts.Products.FirstOrDefault(val => val.Id == purchase.productId);

			if (gp != null)
			{
				// Purchases are bucketed by gold amount: 100 or less is low, 1100 or more is high,
				// and 525 to 1099 is middle. An amount from 101 to 524, such as 500, sends no
				// event, and neither does a product id missing from GoldProducts.
				if (gp.Gold <= 100)
				{
					Assets.Scripts.GameCore.Statistics.Statistic.Send("af_payment_low");
				}
				else if (gp.Gold >= 1100)
				{
					Assets.Scripts.GameCore.Statistics.Statistic.Send("af_payment_high");
				}
				else if (gp.Gold >= 525)
				{
					Assets.Scripts.GameCore.Statistics.Statistic.Send("af_payment_middle");
				}
			}


			PurchaseMonitor.PurchaseProcessStart(purchase);

			var data = GameCore.Net.Rest.RestClient.Inst;
			var p = new GameCore.Net.Rest.Payment();
			p.ProductId = purchase.productId;
			p.Bill = purchase.originalJson;
			p.Sig = purchase.signature;
			p.Market = GameCore.Net.Rest.Market.Google;
			p.Price = string.Empty + GameCore.PurchaseDataCollector.GetData(purchase.productId).price;
			p.Currency = GameCore.PurchaseDataCollector.ProductData.currency_code;
			data.CallPaymentProcess(p);
		}

        // Billing SERVICE is not supported
        static void billingNotSupportedEvent(string error)
        {
            GameCore.UI.UILogList.Log("billing Not Supported Event = error = " + error, GameCore.UI.UILogList.Tag.Purchase, true);
            UnityEngine.Debug.Log("billingNotSupportedEvent, error = " + error);
        }

        // Billing SERVICE is supported
        static void billingSupportedEvent()
        {
            GameCore.UI.UILogList.Log("billing Supported Event !!!", GameCore.UI.UILogList.Tag.Purchase, true);
            UnityEngine.Debug.Log("billingSupportedEvent");
            is_billing_supported = true;
        }

        // SKU query succeeded
        static void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            GameCore.UI.UILogList.Log("query Inventory Succeeded Event", GameCore.UI.UILogList.Tag.Purchase, true);
            UnityEngine.Debug.Log("queryInventorySucceededEvent");

            androidPurchasedItems = purchases;
            // The product list is delivered only when the store returned at least one SKU;
            // otherwise the handler is not called.
            if (_productListReceivedAction != null && skus != null && skus.Count > 0)
            {
                var iAPProductList = new List<IAPProduct>();
                foreach(var sku in skus)
                {
                    iAPProductList.Add(new IAPProduct(sku));
                }

                _productListReceivedAction(iAPProductList);
            }

			GameCore.UI.UILogList.Log("purchaseList count = " + purchases.Count, GameCore.UI.UILogList.Tag.Purchase, true);
            UnityEngine.Debug.Log("purchaseList.count = " + purchases.Count);

			// Пытаемся зачесть покупки
            foreach (GooglePurchase purchase in purchases)
            {
				// Because of the break, only the first pending purchase is restored per inventory
				// query, and the rest stay in androidPurchasedItems.
				GameCore.UI.UILogList.Log("RESTORE PURCHASES !", GameCore.UI.UILogList.Tag.Purchase, true);
				PurchaseMonitor.PurchaseRestore(purchase);
				ProcessGooglePurchase(purchase, true);
                break;
            }

			// цепляем вьюху
			PurchaseMonitor.queryInventorySucceededEvent(purchases, skus);
			GameCore.UI.UILogList.Log("query Inventory Succeeded Event Finished", GameCore.UI.UILogList.Tag.Purchase, true);
        }


		static void queryInventoryFailedEvent(string error)
		{
			GameCore.UI.UILogList.Log("query Inventory Failed Event = error = " + error, GameCore.UI.UILogList.Tag.Purchase, true);
            UnityEngine.Debug.Log("queryInventoryFailedEvent, error = " + error);
			
			PurchaseMonitor.queryInventoryFailedEvent(error);
		}

        // Purchase SUCCESS
        static void purchaseSucceededEvent(GooglePurchase purchase)
        {
			// Every store reply handler sets this flag, both here and in the failure and consume
			// handlers.
			GameCore.UI.Shop.UIShop.instance.ResponseReceivedFromStore.value = true;
			GameCore.UI.UILogList.Log("purchase Succeeded Event", GameCore.UI.UILogList.Tag.Purchase, true);
            UnityEngine.Debug.Log("purchaseSucceededEvent");

			// цепляем вьюху
			PurchaseMonitor.PurchaseCompleteEvent(purchase);

			// Высчитываем % удачно пройденных покупок с первой попытки
			{
				// The format argument is the literal text "Player.id", so the key is always
				// "Player.id_purchase" and the same counter counts every purchase on the device.
				string str_purhase =  string.Format("{0}_purchase", "Player.id");
				int count_purchase = UnityEngine.PlayerPrefs.GetInt(str_purhase, 0);
				UnityEngine.PlayerPrefs.SetInt(str_purhase, count_purchase + 1);
			}

			// Обработка покупки
			ProcessGooglePurchase(purchase, false);
        }

        // Purchase FAILURE
        static void purchaseFailedEvent(string error, int response)
        {
			GameCore.UI.Shop.UIShop.instance.ResponseReceivedFromStore.value = true;
			GameCore.UI.UILogList.Log("purchaseFailedEvent, error = " + error + ", int_param = " + response, GameCore.UI.UILogList.Tag.Purchase, true);
            UnityEngine.Debug.Log("purchaseFailedEvent, error = " + error + ", int_param = " + response);
			
			// цепляем вьюху
			PurchaseMonitor.PurchaseFailedEvent(error, response);
		}

		// Consumable purchase SUCCESS
        static void consumePurchaseSucceededEvent(GooglePurchase purchase)
        {
			GameCore.UI.Shop.UIShop.instance.ResponseReceivedFromStore.value = true;
			GameCore.UI.UILogList.Log("consumePurchaseSucceededEvent" , GameCore.UI.UILogList.Tag.Purchase, true);
            UnityEngine.Debug.Log("consumePurchaseSucceededEvent");

			// цепляем вьюху
			PurchaseMonitor.PurchaseConsumeSucceededEvent(purchase);
		}

		// Consumable purchase FAILURE
		static void consumePurchaseFailedEvent(string error)
        {
			GameCore.UI.Shop.UIShop.instance.ResponseReceivedFromStore.value = true;
			GameCore.UI.UILogList.Log("consumePurchaseFailedEvent, error = " + error, GameCore.UI.UILogList.Tag.Purchase, true);
            UnityEngine.Debug.Log("consumePurchaseFailedEvent, error = " + error);

			// цепляем вьюху
			PurchaseMonitor.PurchaseConsumeFailedEvent(error);
        }

        // Организация кэширования для покупок
        #region Organization pre download license

        public static bool is_awaken = false;
        private static List<GooglePurchase> sku_data_cache = null;
        #endregion

		public static bool is_billing_supported = false;
	    static System.Action<List<IAPProduct>> _productListReceivedAction;
	    static System.Action<bool, string> _purchaseCompletionAction;
	    static System.Action<string> _purchaseRestorationAction;
	}

	public class IAPProduct
	{
		public IAPProduct(GoogleSkuInfo prod){
	        productId = prod.productId;
	        title = prod.title;
	        price = prod.price;
	        description = prod.description;
	        currencyCode = prod.priceCurrencyCode;
	        // Google Play gives prices in micro-units, one millionth of the currency unit, so a
	        // price of 0.99 arrives as 990000.
	        price_amount_micros = prod.priceAmountMicros;
	    }

		public string productId { get; private set; }
        public string title { get; private set; }
		/// <summary>
		/// Unlike the other properties, price has a public setter, so code outside this class can
		/// replace the store's formatted price.
		/// </summary>
		public string price { get; set; }
        public string description { get; private set; }
        public string currencyCode { get; private set; }
		public long price_amount_micros { get; private set; }

		public override string ToString() { return string.Format("[IAPProduct[: productId: {0}, title: {1}, price: {2}, description: {3}, priceCurrencyCode: {4}]", productId, title, price, description, currencyCode); }
	}
}
