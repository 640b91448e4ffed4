/*
 * Times and logs the purchase flow for each product. PurchaseStart or PurchaseRestore records a
 * start time in _started. Every later step goes through Write, which adds the seconds since that
 * start. PurchaseFinish, or a send error marked consumed, removes the entry. A step for a product
 * with no entry still logs, but without an elapsed time; handlers that pass a null id also log
 * without the id prefix. Every line goes to UILogList under the Purchase tag.
 */
using System.Collections.Generic;
using GameCore.UI;
using Prime31;
using UnityEngine;

/// <summary>
/// Follows each purchase from the store's answer to the server's confirmation and writes every
/// step, with the seconds since the purchase began, to the purchase log.
/// </summary>
public static class PurchaseMonitor
{
    private static readonly Dictionary<string, float> _started = new Dictionary<string, float>();

    public static void PurchaseStart(string productId)
    {
        // Overwrites any earlier start, so a repeated purchase of the same product is timed from
        // the newest one.
        _started[productId] = Time.realtimeSinceStartup;
        Write(productId, "purchase started");
    }

    public static void PurchaseCompleteEvent(GooglePurchase purchase)
    {
        Write(purchase.productId, "paid in the store");
    }

    public static void PurchaseFailedEvent(string error, int response)
    {
        Write(null, "store purchase failed (" + response + "): " + error);
    }

    public static void PurchaseRestore(GooglePurchase purchase)
    {
        // Keeps an existing start, so only a product that is not already being timed starts
        // counting from the restore.
        if (!_started.ContainsKey(purchase.productId))
            _started[purchase.productId] = Time.realtimeSinceStartup;
        Write(purchase.productId, "unconfirmed purchase found in the store");
    }

    public static void PurchaseProcessStart(GooglePurchase purchase)
    {
        Write(purchase.productId, "sent to the server");
    }

    public static void PurchaseSendError(string productId, string error, bool consumed)
    {
        Write(productId, "server refused the purchase" + (consumed ? " (dropped): " : ": ") + error);
        // Only a consumed refusal ends the timing; otherwise the entry stays and later lines keep
        // counting from the same start.
        if (consumed)
            _started.Remove(productId);
    }

    public static void PurchaseFinish(string productId)
    {
        Write(productId, "confirmed by the server");
        _started.Remove(productId);
    }

    public static void PurchaseConsumeSucceededEvent(GooglePurchase purchase)
    {
        Write(purchase.productId, "consumed in the store");
    }

    public static void PurchaseConsumeFailedEvent(string error)
    {
        Write(null, "store consume failed: " + error);
    }

    public static void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Write(null, "store listed " + (skus == null ? 0 : skus.Count) + " products, " + purchases.Count + " unconfirmed purchases");
    }

    public static void queryInventoryFailedEvent(string error)
    {
        Write(null, "store listing failed: " + error);
    }

    private static void Write(string productId, string text)
    {
        float started;
        if (productId != null && _started.TryGetValue(productId, out started))
            text = productId + ": " + text + " after " + (Time.realtimeSinceStartup - started).ToString("0.0") + " s";
        else if (productId != null)
            text = productId + ": " + text;
        UILogList.Log("PurchaseMonitor: " + text, UILogList.Tag.Purchase, false);
    }
}
