using UnityEngine;

namespace InMobiAds.Platforms.Android
{
    /// <summary>
    /// InMobi plugin signiture file
    /// </summary>
    class Utils
    {
        /// <summary>
        /// InMobi plugin instance java file.
        /// </summary>
        public const string InMobiPluginClassName = "com.unity.inmobi.plugin.InMobiPlugin";

        /// <summary>
        /// Dummy listener for while banner or interstitial is created afte Init ().
        /// </summary>
        public const string InMobiPluginDummyListener = "com.unity.inmobi.plugin.InMobiPluginDummyListener";

        /// <summary>
        /// InMobi banner plugin java file.
        /// </summary>
        public const string BannerAdClassName = "com.unity.inmobi.plugin.Banner";

        /// <summary>
        /// InMobi banner plugin listener java file.
        /// </summary>
        public const string BannerAdListenerClassName = "com.unity.inmobi.plugin.UnityBannerAdListener";

        /// <summary>
        /// InMobi interstitial plugin java file.
        /// </summary>
        public const string InterstitialAdClassName = "com.unity.inmobi.plugin.Interstitial";

        /// <summary>
        /// InMobi interstitial plugin listener java file.
        /// </summary>
        public const string InterstitialAdListenerClassName = "com.unity.inmobi.plugin.UnityInterstitialAdListener";
    }
}
