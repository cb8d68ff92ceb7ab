// Stand-in for the Chartboost ads SDK: a cached rewarded video, when shown, "plays" and completes
// on a later frame, raising didCompleteRewardedVideo; with none cached nothing is shown.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation();
    }

    public static class Chartboost
    {
        static bool cached;

        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        public static void cacheRewardedVideo(CBLocation location)
        {
            cached = true;
            Debug.Log("[ads] rewarded video cached");
        }

        public static void showRewardedVideo(CBLocation location)
        {
            if (!cached)
            {
                Debug.Log("[ads] no rewarded video cached");
                return;
            }
            cached = false;
            Debug.Log("[ads] rewarded video plays");
            Engine.Later(() => didCompleteRewardedVideo?.Invoke(location, 0));
        }
    }
}
