// Stand-in for the Heyzap SDK's HZInterstitialAd (the Heyzap SDK is not available here): fetches and shows
// through the ads stand-in (HeyzapStandIn), which reports to the display listener on later frames.
namespace Heyzap
{
    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        static readonly HeyzapStandIn.Channel channel = new HeyzapStandIn.Channel(false);

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            channel.listener = listener == null ? null : new System.Action<string, string>(listener);
        }

        public static void Fetch(string tag)
        {
            channel.Fetch(tag);
        }

        public static bool IsAvailable(string tag)
        {
            return channel.IsAvailable(tag);
        }

        public static void Show()
        {
            channel.Show();
        }
    }
}
