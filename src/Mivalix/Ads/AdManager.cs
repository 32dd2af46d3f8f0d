/*
 * Static front for Heyzap interstitial and incentivized ads. Start initializes the SDK once and
 * registers one display listener per ad type. Those listeners relay fetch and reward results to
 * the static events with the ad tag, and on "hide" they unpause audio and clear isAdShown.
 * LoadInterstitial and LoadRewardAd fetch under a fresh tag only when their cooldown since the
 * last show has passed. ShowInterstitial and ShowRewarded mute audio and record the show time that
 * those cooldowns read.
 */
using System;
using UnityEngine;
using Mivalix;
using FyberPlugin;
using Heyzap;



namespace Mivalix.Ads {
    public class AdManager : MonoBehaviour {

        static bool initialized = false;
        /// <summary>
        /// Starting at -1000 lets the first fetch pass at once, since -1000 + 150 is below any
        /// realtimeSinceStartup.
        /// </summary>
        static float lastInterstitialShown = -1000;
        static float lastRewardAdShown = -1000;
        static string heyzapPubId = "YOUR_HEYZAP_PUBLISHER_ID";

        static float minInterstitialDisplayPeriodInSec =
            150;
        static float minRewardAdDisplayPeriodInSec =
            30;

        public static bool isAdShown = false;

        public static event Action<string> OnInterstitialLoaded;
        public static event Action<string> OnInterstitialFailedToLoad;
        public static event Action<string> OnRewardAdFecthed;
        public static event Action<string> OnRewardAdFailedToFetch;
        public static event Action<string> OnRewardAdComplete;
        public static event Action<string> OnRewardAdInComplete;

        /// <summary>
        /// Calls after the first do nothing.
        /// </summary>
        public static void Start() {
            if (!initialized) {
                initialized = true;
                HeyzapAds.Start(heyzapPubId, 1);
                AddListeners();
            }
        }

        /// <summary>
        /// Opens the mediation test suite only after Start has run.
        /// </summary>
        public static void TestSuite() {
            if (initialized)
                HeyzapAds.ShowMediationTestSuite();
        }

        static HZInterstitialAd.AdDisplayListener interstitialListener;
        static HZIncentivizedAd.AdDisplayListener incentivizedListener;

        private static void AddListeners() {

            HZInterstitialAd.AdDisplayListener heyzapListener = delegate (string adState, string adTag) {
                if (adState.Equals("available")) {
                    if (OnInterstitialLoaded != null)
                        OnInterstitialLoaded(adTag);
                    // A tag starting with "_" comes from LoadInterstitial(true), so that ad is
                    // shown as soon as it becomes available.
                    if (adTag.StartsWith("_"))
                        ShowInterstitial(adTag);
                }
                else if (adState.Equals("fetch_failed")) {
                    if (OnInterstitialFailedToLoad != null)
                        OnInterstitialFailedToLoad(adTag);
                }
                else if (adState.Equals("hide")) {
                    AudioListener.pause =false  ;
                    AudioListener.volume = 1;
                    isAdShown = false;
                }

            };

            HZInterstitialAd.SetDisplayListener(heyzapListener);



            // This listener does not check the "_" prefix, so reward ads are not shown
            // automatically and callers call ShowRewarded themselves.
            HZIncentivizedAd.AdDisplayListener listener = delegate (string adState, string adTag) {
                if (adState.Equals("available")) {
                    if (OnRewardAdFecthed != null)
                        OnRewardAdFecthed(adTag);
                }
                else if (adState.Equals("fetch_failed")) {
                    if (OnRewardAdFailedToFetch != null)
                        OnRewardAdFailedToFetch(adTag);
                }
                else if (adState.Equals("incentivized_result_complete")) {
                    if (OnRewardAdComplete != null)
                        OnRewardAdComplete(adTag);
                }
                else if (adState.Equals("incentivized_result_incomplete")) {
                    if (OnRewardAdInComplete != null)
                        OnRewardAdInComplete(adTag);
                }
                else if (adState.Equals("hide")) {
                    AudioListener.pause = false;
                    AudioListener.volume = 1;
                    isAdShown = false;
                }

            };

            HZIncentivizedAd.SetDisplayListener(listener);
        }

        /// <summary>
        /// Returns the ID. No ID is returned if it's too early to show another ad.
        /// </summary>
        /// <returns>Interstitial Id.</returns>
        public static string LoadInterstitial(bool showWhenLoaded = false) {
            // The GUID makes each fetch tag distinct; an empty return means the 150 s cooldown is
            // still running and nothing was fetched.
            string adId = (showWhenLoaded ? "_" : string.Empty) + Guid.NewGuid().ToString();
            if (Time.realtimeSinceStartup > lastInterstitialShown + minInterstitialDisplayPeriodInSec) {
                HZInterstitialAd.Fetch( adId );
            }
            else { 
                adId = string.Empty;
            }
            return adId;
        }

        /// <summary>
        /// Does nothing unless that tag's ad is available; audio stays paused until the listener
        /// sees "hide".
        /// </summary>
        public static void ShowInterstitial(string adId) {
            if (HZInterstitialAd.IsAvailable(adId)) {
                AudioListener.pause = true;
                AudioListener.volume = 0;
                isAdShown = true;
                lastInterstitialShown = Time.realtimeSinceStartup;
                HZInterstitialAd.Show( );
            }
        }

        public static string LoadRewardAd(bool showWhenLoaded = false) {
            string adId = (showWhenLoaded ? "_" : string.Empty) + Guid.NewGuid().ToString();
            // Reward ads use a 30 s cooldown measured from the last reward ad shown.
            if (Time.realtimeSinceStartup > lastRewardAdShown + minRewardAdDisplayPeriodInSec) {
                HZIncentivizedAd.Fetch( adId );
            }
            else {
                adId = string.Empty;
            }
            return adId;
        }

        public static void ShowRewarded(string adId) {
            if (HZIncentivizedAd.IsAvailable(adId)) {
                AudioListener.pause = true;
                AudioListener.volume = 0;
                isAdShown = true;
                lastRewardAdShown = Time.realtimeSinceStartup;
                // Moves the interstitial clock back, so the next interstitial can load 60 s (150 -
                // 90) after a reward ad.
                lastInterstitialShown = Time.realtimeSinceStartup - 90f;
                HZIncentivizedAd.Show();
            }
        }
    }
}
