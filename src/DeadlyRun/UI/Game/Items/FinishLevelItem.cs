/*
 * Finish line of a race. When a player owned by this client touches it, an RPC is sent through the
 * server to every client. Each client assigns places in the order these RPCs arrive.
 * finishedPlayers keeps a player from being announced twice locally.
 */
using System.Collections.Generic;
using System.Linq;
using DeadlyRun.Game.Players;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.Game.Items
{
    [RequireComponent(typeof(PhotonView))]
    [RequireComponent(typeof(BoxCollider2D))]
    [UsedImplicitly]
    public class FinishLevelItem : InteractableWithPlayer
    {
        public bool ShouldStop = true;
        private PhotonView photonView;
        private int place = 0;
        private List<PlayerController> finishedPlayers = new List<PlayerController>();
        void Awake()
        {
            photonView = GetComponent<PhotonView>();
        }

        protected override void OnCollideWithPlayer(PlayerController player)
        {
            // A player already recorded, by a touch or by the RPC, is ignored.
            if (finishedPlayers.Contains(player)) return;
            var view = player.GetComponent<PhotonView>();
            // Only the owning client announces its player, so each finisher is sent once and not
            // by every client.
            if (view.isMine)
            {
                // AllBufferedViaServer relays the call through the server to all clients,
                // including the sender, in one order. Buffering replays it for clients that join
                // later.
                photonView.RPC("AddFinisher", PhotonTargets.AllBufferedViaServer, view.viewID);
                finishedPlayers.Add(player);
            }
        }

        [PunRPC]
        void AddFinisher(int id)
        {
            var target = GetTargetByViewId(id);
            // A finisher who has left, or has not spawned here, is skipped.
            if (target == null) return;
            // Pre-increment makes the first finisher place 1 and the next place 2.
            target.Finish(++place, ShouldStop);
            finishedPlayers.Add(target);
        }

        protected PlayerController GetTargetByViewId(int id)
        {
            var allPlayers = FindObjectsOfType<PlayerController>();
            // Returns null when no PlayerController has that view id.
            return allPlayers.FirstOrDefault(controller => controller.GetComponent<PhotonView>().viewID == id)?.GetComponent<PlayerController>();
        }

        protected override void OnEndCollideWithPlayer(PlayerController player)
        {
        }
    }
}
