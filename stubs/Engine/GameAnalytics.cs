// Stand-in for the GameAnalytics SDK: each progression event is printed.
using System;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public static class GameAnalytics
    {
        /// <summary>
        /// Only prints the event; the real SDK sends it to GameAnalytics' servers.
        /// </summary>
        public static void NewProgressionEvent(GAProgressionStatus status, string progression01) =>
            Console.WriteLine($"[analytics] {status} {progression01}");

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, int score) =>
            Console.WriteLine($"[analytics] {status} {progression01} score {score}");
    }
}
