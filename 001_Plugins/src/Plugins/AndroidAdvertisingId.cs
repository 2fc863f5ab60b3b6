using System;
using UnityEngine;

namespace Plugins
{
    /// <summary>
    /// The Android advertising id, asked of Google Play services.
    /// </summary>
    public static class AndroidAdvertisingId
    {
        public static void RequestId(Action<string> callback)
        {
            using (var client = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient"))
            {
                callback(client.CallStatic<string>("getAdvertisingId"));
            }
        }
    }
}
