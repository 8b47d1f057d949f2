// Stand-in for the Yodo1 ads SDK (not on this machine): the rewarded video is always ready, "plays"
// (printed) and reports a finished view on the next frame.
using UnityEngine;

public static class Yodo1U3dSDK
{
    public delegate void RewardVideoDelegate(bool finished, string error);

    internal static RewardVideoDelegate RewardVideo;

    public static void setRewardVideoDelegate(RewardVideoDelegate action)
    {
        RewardVideo = action;
    }
}

public static class Yodo1U3dAds
{
    public static bool VideoIsReady()
    {
        return true;
    }

    public static void ShowVideo()
    {
        Engine.Print("ad", "rewarded video played");
        Engine.Post(() =>
        {
            if (Yodo1U3dSDK.RewardVideo != null)
                Yodo1U3dSDK.RewardVideo(true, null);
        });
    }
}
