// Stand-in for AdMob, the ads plugin: calls are logged, nothing is shown.
using UnityEngine;

public class AdMobManager : SA.Common.Pattern.Singleton<AdMobManager>
{
    public void Init() => Debug.Log("[ads] init");
    public void bannerShow_1() => Debug.Log("[ads] banner 1");
    public void bannerShow_2() => Debug.Log("[ads] banner 2");
    public void ShowInterstitialAd() => Debug.Log("[ads] interstitial");
}

namespace AdmobEssentials
{
    /// <summary>The ads plugin's namespace, imported by NativeManager; none of its types are used.</summary>
    public static class Namespace { }
}
