// Stand-in for the AdinCube ad network, a service that is not rebuilt: no ad is ever ready, the banner has
// height 0, and no event is raised by itself.
using System;

public static class AdinCube
{
    public static void SetAndroidAppKey(string key) { }

    public static class Banner
    {
        public enum Size { BANNER, SMART_BANNER, SMART_BANNER_LANDSCAPE, SMALL_BANNER }
        public enum Position { TOP, BOTTOM }
        public static void Show(Size size, Position position) => Console.WriteLine("[Ads] banner requested: no ad");
        public static void Hide() { }
        public static int GetHeight() => 0;
    }

    public static class Interstitial
    {
        public static void Init() { }
        public static bool IsReady() => false;
        public static void Show() { }
    }

    public static class Rewarded
    {
        public static void Fetch() { }
        public static bool IsReady() => false;
        public static void Show() { }
    }
}

public static class AdinCubeBannerEventManager
{
    public static event Action OnAdShown;
    public static event Action<string> OnError;
}

public static class AdinCubeInterstitialEventManager
{
    public static event Action OnAdHidden;
    public static event Action OnAdClicked;
}

public static class AdinCubeRewardedEventManager
{
    public static event Action OnAdCompleted;
    public static event Action<string> OnError;
    public static event Action OnAdHidden;
}
