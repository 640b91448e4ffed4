/*
 * Requests the device advertising identifier at Awake and keeps it in the static AdvertisingId,
 * which stays empty until the callback supplies one.
 */
using UnityEngine;
using GameCore.Common;

namespace GameCore.Tools
{
    public class AdvertIdHelper : MonoBehaviour
    {
        public static string AdvertisingId = string.Empty;

        private void Awake()
        {
            Application.RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback);
        }

        private void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg)
        {
            // With tracking disabled, nothing is stored or logged, errors included.
            if (!trackingEnabled)
                return;
            if (!string.IsNullOrEmpty(advertisingId))
            {
                AdvertisingId = advertisingId;
                Log.Write("AdvertIdHelper Id = {0}", advertisingId);
            }
            if (!string.IsNullOrEmpty(errorMsg))
            {
                Log.Write("AdvertIdHelper error {0}", errorMsg);
            }
        }
    }
}
