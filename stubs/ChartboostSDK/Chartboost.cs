// Ad service stand-in: Chartboost interstitials; caching always succeeds and a shown ad plays to its close.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public static class Chartboost
    {
        static bool autoCache = true;
        static readonly HashSet<CBLocation> cached = new HashSet<CBLocation>();

        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;

        public static void setAutoCacheAds(bool autoCacheAds) { autoCache = autoCacheAds; }

        public static bool hasInterstitial(CBLocation location) { return cached.Contains(location); }

        /// <summary>
        /// No didFailToLoadInterstitial event exists here, though the Chartboost SDK raises it when
        /// caching fails.
        /// </summary>
        public static void cacheInterstitial(CBLocation location)
        {
            AdFrames.Next(() => {
                cached.Add(location);
                Debug.Log("Chartboost: interstitial cached at " + location);
                if (didCacheInterstitial != null) didCacheInterstitial(location);
            });
        }

        public static void showInterstitial(CBLocation location)
        {
            cached.Remove(location);
            Debug.Log("Chartboost: showing interstitial at " + location);
            AdFrames.Next(() => {
                Debug.Log("Chartboost: interstitial closed at " + location);
                if (didCloseInterstitial != null) didCloseInterstitial(location);
                if (autoCache) cacheInterstitial(location);
            });
        }
    }
}
