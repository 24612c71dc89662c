// Stand-in for the Appodeal ads plug-in (AppodealAds.Unity.Api / .Common). Not the plug-in's code: ads are not
// rebuilt here. It keeps and logs what is initialized and shown; showing an interstitial or a rewarded video
// calls the registered listener's callbacks in their natural order, the rewarded video finishing.
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(int amount, string name);
        void onRewardedVideoClosed(bool finished);
    }
}

namespace AppodealAds.Unity.Api
{
    using AppodealAds.Unity.Common;

    public static class Appodeal
    {
        public const int INTERSTITIAL = 3;
        public const int BANNER = 4;
        public const int BANNER_BOTTOM = 8;
        public const int BANNER_TOP = 16;
        public const int REWARDED_VIDEO = 128;

        static IInterstitialAdListener interstitialListener;
        static IRewardedVideoAdListener rewardedListener;

        /// <summary>The ad types initialized, and the banner shown (0 for none).</summary>
        static int initialized;
        static int shownBanner;

        static void Log(string line) { Debug.Log("[Appodeal] " + line); }

        public static void setTesting(bool test) { Log("testing " + test); }

        /// <summary>
        /// Empty here, as is setSmartBanners; the plug-in passes both settings on to the native ad
        /// SDK.
        /// </summary>
        public static void disableLocationPermissionCheck() { }

        public static void setSmartBanners(bool value) { }

        /// <summary>
        /// The app key is ignored here; the plug-in needs it to register the app with the ad
        /// service.
        /// </summary>
        public static void initialize(string appKey, int adTypes)
        {
            initialized = adTypes;
            Log("initialize " + adTypes);
        }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener) { interstitialListener = listener; }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { rewardedListener = listener; }

        public static bool show(int adTypes)
        {
            // The callbacks below run at once inside show, while the plug-in fires them later, as
            // the ad loads and as the user closes it.
            if (adTypes == BANNER_TOP || adTypes == BANNER_BOTTOM)
            {
                if ((initialized & BANNER) != BANNER) return false;
                shownBanner = adTypes;
                Log("show banner " + (adTypes == BANNER_TOP ? "top" : "bottom"));
                return true;
            }
            if (adTypes == INTERSTITIAL)
            {
                if ((initialized & INTERSTITIAL) != INTERSTITIAL) { interstitialListener?.onInterstitialFailedToLoad(); return false; }
                Log("show interstitial");
                interstitialListener?.onInterstitialLoaded(false);
                interstitialListener?.onInterstitialShown();
                interstitialListener?.onInterstitialClosed();
                return true;
            }
            if (adTypes == REWARDED_VIDEO)
            {
                if ((initialized & REWARDED_VIDEO) != REWARDED_VIDEO) { rewardedListener?.onRewardedVideoFailedToLoad(); return false; }
                Log("show rewarded video");
                rewardedListener?.onRewardedVideoLoaded();
                rewardedListener?.onRewardedVideoShown();
                rewardedListener?.onRewardedVideoFinished(1, "reward");
                rewardedListener?.onRewardedVideoClosed(true);
                return true;
            }
            return false;
        }

        public static void hide(int adTypes)
        {
            if ((adTypes & BANNER) == BANNER && shownBanner != 0)
            {
                shownBanner = 0;
                Log("hide banner");
            }
        }
    }
}
