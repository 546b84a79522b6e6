// Stand-in for the Together ad service's SDK (Together.TGSDK): no network and no real ads. PreloadAd
// makes one ad ready; showing it uses it up and grants the reward at once.
using System;

namespace Together {
    public static class TGSDK {
        static bool adReady;

        public static Action<string> AdShowFailedCallback { get; set; }
        public static Action<string> AdRewardSuccessCallback { get; set; }
        public static Action<string> AdRewardFailedCallback { get; set; }

        public static void Initialize(string appId) {
            adReady = false;
        }

        public static void PreloadAd() {
            adReady = true;
        }

        public static bool CouldShowAd(string sceneId) {
            return adReady;
        }

        public static void ShowAd(string sceneId) {
            if (adReady) {
                adReady = false;
                AdRewardSuccessCallback?.Invoke(sceneId);
            } else {
                AdShowFailedCallback?.Invoke(sceneId);
            }
        }
    }
}
