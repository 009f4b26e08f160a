// Stand-in for the Heyzap ad service: Fetch makes an ad ready, Show uses it up and records which ad
// was shown; an incentivized ad, once shown, reports its completion to the display listener.
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;
        public static List<string> Shown = new List<string>();
        public static void ShowDebugLogs() { }
        public static void Start(string publisherId, int options) { Debug.Log("Heyzap started"); }

        internal static void Show(string ad)
        {
            Shown.Add(ad);
            Debug.Log("Heyzap: " + ad + " ad shown");
        }
    }

    public class HZBannerShowOptions
    {
        public string Position;
    }

    public static class HZBannerAd
    {
        public static HZBannerShowOptions Options;
        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            Options = options;
            HeyzapAds.Show("banner");
        }
    }

    public static class HZInterstitialAd
    {
        static bool ready;
        public static void Fetch() { ready = true; }
        public static bool IsAvailable() { return ready; }
        public static void Show() { if (ready) { ready = false; HeyzapAds.Show("interstitial"); } }
    }

    public static class HZVideoAd
    {
        static bool ready;
        public static void Fetch() { ready = true; }
        public static bool IsAvailable() { return ready; }
        public static void Show() { if (ready) { ready = false; HeyzapAds.Show("video"); } }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);
        static AdDisplayListener listener;
        static bool ready;
        public static void SetDisplayListener(AdDisplayListener l) { listener = l; }
        /// <summary>
        /// The ad is ready at once; the Heyzap SDK loads it over the network first.
        /// </summary>
        public static void Fetch() { ready = true; }
        public static bool IsAvailable() { return ready; }

        public static void Show()
        {
            if (!ready) return;
            ready = false;
            HeyzapAds.Show("incentivized");
            // Only the completion state is sent, and at once; the SDK also reports states such as
            // show and hide.
            listener?.Invoke("incentivized_result_complete", "");
        }
    }
}
