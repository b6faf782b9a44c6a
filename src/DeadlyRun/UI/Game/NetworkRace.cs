/*
 * Online matchmade race with four seats, a 22-second wait for players and a 3-second ready delay;
 * it only switches Photon online before the base preparation.
 */
using DeadlyRun.Game;
using DeadlyRun.Network.NetworkApplications;
using DeadlyRun.Queue;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.Game
{
    public class NetworkRace : Race
    {
        protected override float DelayToMakeEveryonReady => 3f;
        protected override float WaitForPlayersTime => 22f;
        protected override int PlayersCount => 4;

        public override void Prepare(PhotonNetworkApplication application)
        {
            PhotonNetwork.offlineMode = false;
            base.Prepare(application);
        }
    }
}
