/*
 * Keeps the last server date passed to UpdateDate in a static property that any code can read.
 */
using System;
using DeadlyRun.Utils;
using PlayFab;

namespace DeadlyRun.PlayFabIntegration
{
    public class PlayFabTime : GameGlobalMonoBehaviour<PlayFabTime>
    {
        public static DateTime Date { get; private set; }

        public static void UpdateDate(DateTime serverDate)
        {
            Date = serverDate;
        }
    }
}
