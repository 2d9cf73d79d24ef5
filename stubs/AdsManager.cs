// Stand-in for the ad services (not rebuilt): each call prints one line naming the ad asked for,
// and shows nothing.
using System;

public class AdsManager
{
    public static readonly AdsManager Instance = new AdsManager();

    public void ShowInterstitial() => Console.WriteLine("Ad asked for: interstitial");
    public void ShowStartApp() => Console.WriteLine("Ad asked for: StartApp");
    public void ShowHeyzappadd() => Console.WriteLine("Ad asked for: Heyzap");
    public void ShowUnityaddAndHeyzapp() => Console.WriteLine("Ad asked for: Unity and Heyzap");
    public void ShowUnityaddAndAdmob() => Console.WriteLine("Ad asked for: Unity and AdMob");
}
