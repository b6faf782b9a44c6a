using System.Linq;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.States;

namespace DeadlyRun.Game.Items.Weapons
{
    /// <summary>
    /// A rotten fish in the face of every rival still racing: each one falls, unless immortal; a
    /// shield takes the blow instead and is spent.
    /// </summary>
    public class FishWeapon : KnockDownWeapon
    {
        public override PlayerItemType Type => PlayerItemType.Fish;

        public override void InternalUse(PlayerController player)
        {
            base.InternalUse(player);
            photonView.RPC("ThrowFish", PhotonTargets.All, player.photonView.viewID);
        }

        [PunRPC]
        void ThrowFish(int ownerId)
        {
            owner = GetTargetByViewId(ownerId).GetComponent<PlayerController>();
            // Every client hits the players it controls.
            foreach (var player in FindObjectsOfType<PlayerController>().Where(player =>
                player.IsControlledLocally && player != owner && player.CurrentState.StateType != StateType.FinishState))
            {
                player.HitBy(this);
            }
            if (photonView.isMine)
            {
                PhotonNetwork.Destroy(gameObject);
            }
        }
    }
}
