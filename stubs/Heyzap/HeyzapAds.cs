// Stand-in for the Heyzap SDK's HeyzapAds (the Heyzap SDK is not available here): starting the SDK does nothing,
// the mediation test suite only logs.
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public static void Start(string publisher_id, int options)
        {
        }

        public static void ShowMediationTestSuite()
        {
            Debug.Log("Heyzap mediation test suite: the ads stand-in has nothing to show.");
        }
    }
}
