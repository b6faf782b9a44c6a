/*
 * Offline race with no wait and no ready delay. It has 4 players unless the level's
 * LevelSpecificParams sets a nonzero TotalPlayersAtStart.
 */
using DeadlyRun.Configs;
using static DeadlyRun.Core.Players.Profile;
using DeadlyRun.Game;
using DeadlyRun.Network.NetworkApplications;
using DeadlyRun.UI.Game;
using DeadlyRun.Utils;
using UnityEngine;

namespace DeadlyRun.UI.Game
{
    public class LocalRace : Race
    {
        protected override float DelayToMakeEveryonReady => 0f;
        protected override float WaitForPlayersTime => 0f;
        protected override int PlayersCount => playersCount;

        private int playersCount = 4;

        public override void Prepare(PhotonNetworkApplication application)
        {
            // Photon is set to offline mode before the base preparation runs.
            PhotonNetwork.offlineMode = true;
            LevelSpecificParams specificParams = GameObject.FindObjectOfType<LevelSpecificParams>();
            // Zero or missing parameters keep the default of 4. A value of 2 gives a two-player
            // race.
            if (specificParams && specificParams.TotalPlayersAtStart != 0)
            {
                playersCount = specificParams.TotalPlayersAtStart;
            }

            base.Prepare(application);
        }
    }
}
