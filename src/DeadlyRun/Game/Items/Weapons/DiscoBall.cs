/*
 * Using the item sends one RPC that the server relays to every client, carrying the user's view
 * id. Each client resolves the user from that id, reads the disco duration from the user's values
 * and handles only its locally controlled players. Shielded players and the user get headphones,
 * and players already wearing headphones get them extended. Every such player starts or extends a
 * DiscoMusic dance, and every UfoWeapon in the scene dances.
 */
using DeadlyRun.Configs;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using System.Linq;
using UnityEngine;

namespace DeadlyRun.Game.Items.Weapons
{
    class DiscoBall : PlayerItem
    {
        private float myTime;
        private float totalTime;

        public override PlayerItemType Type => PlayerItemType.DiscoBall;

        public override void InternalUse(PlayerController player)
        {
            base.InternalUse(player);
            photonView.RPC("StartBall", PhotonTargets.AllViaServer, owner.photonView.viewID);
            player.OnItemUse(Type);
        }

        [PunRPC]
        void StartBall(int ownerId)
        {
            // The owner is rebuilt from the view id on each client, so the duration read next is
            // the user's value, not the target's.
            owner = GetTargetByViewId(ownerId).GetComponent<PlayerController>();
            myTime = owner.Values.Get(PlayerParam.DiscoBallDuration);

            foreach (PlayerController controller in FindObjectsOfType<PlayerController>().Where(controller => controller.IsControlledLocally))
            {
                // Headphones go on only when none are worn, and any active angel wings are
                // finished first. A player already wearing headphones, the user included, only has
                // them extended by the duration.
                if ((controller.HasShield || controller == owner) && !controller.HasItem(PlayerItemType.ProtectiveHeadphones))
                {
                    AngelWings aw = controller.GetActiveItem(PlayerItemType.AngelWings) as AngelWings;
                    if (aw != null) aw.CallFinishRPC(false);
                    controller.Use(PlayerItemType.ProtectiveHeadphones);
                }
                else if (controller.HasItem(PlayerItemType.ProtectiveHeadphones))
                {
                    var ph = (ProtectiveHeadphones)controller.GetActiveItem(PlayerItemType.ProtectiveHeadphones);
                    ph.AddTime(myTime);
                }

                // A new DiscoMusic reads its duration from that player's own values, while an
                // existing one is extended by the user's duration.
                if (controller.HasItem(PlayerItemType.DiscoMusic))
                {
                    var dm = (DiscoMusic)controller.GetActiveItem(PlayerItemType.DiscoMusic);
                    dm.AddTime(myTime);
                }
                else
                {
                    var dm = new DiscoMusic();
                    dm.Use(controller);
                }
            }

            foreach (var u in FindObjectsOfType<UfoWeapon>())
            {
                u.Dance();
            }
        }
    }
}
