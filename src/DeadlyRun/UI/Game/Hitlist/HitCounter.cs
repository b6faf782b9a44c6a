/*
 * Reports item uses and weapon hits for one networked player to every client. Start caches the
 * PhotonView, the PlayerController and the view id, so it must run before OnItemUse or a
 * subscribed weapon fires. CheckAndFire lets only the client that controls the matching player
 * send the RPC, so each event is broadcast once; the RPC handlers then pass it to the scene
 * controller on every client.
 */
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Items.Weapons;
using DeadlyRun.Game.Players;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.Game.Hitlist
{
    public class HitCounter : MonoBehaviour
    {
        private PlayerController player;
        private int id;
        private PhotonView photonView;

        [UsedImplicitly]
        public void Start()
        {
            this.photonView = this.GetComponent<PhotonView>();
            this.player = this.GetComponent<PlayerController>();
            this.id = this.photonView.viewID;
        }

        public void Subscribe(IDamagingWeapon weapon)
        {
            // Removing before adding leaves exactly one handler, even if the same weapon is
            // subscribed twice.
            weapon.HitPlayer -= this.WeaponOnHitPlayer;
            weapon.HitPlayer += this.WeaponOnHitPlayer;
        }

        public void OnItemUse(int playerId, PlayerItemType item)
        {
            this.CheckAndFire(playerId, () => this.photonView.RPC("ItemUse", PhotonTargets.All, playerId, (int)item));
        }

        private void WeaponOnHitPlayer(int killerId, int victimId, PlayerItemType weapon)
        {
            // Checked against the victim, so the victim's controlling client is the one that
            // announces the hit.
            this.CheckAndFire(victimId, () => this.photonView.RPC("PlayerHit", PhotonTargets.All, killerId, victimId, (int)weapon));
        }

        /// <summary>
        /// Both checks must pass: the id must equal this object's view id and the player must be
        /// controlled locally. Otherwise the action is dropped.
        /// </summary>
        private void CheckAndFire(int playerId, System.Action action)
        {
            if (playerId != this.id)
            {
                return;
            }

            if (!this.player.IsControlledLocally)
            {
                return;
            }

            action();
        }

        /// <summary>
        /// Runs on every client, including the sender, and turns the int back into PlayerItemType.
        /// </summary>
        [PunRPC]
        private void PlayerHit(int killerId, int victimId, int weapon)
        {
            global::Utils.SingletonMonoBehaviour<GameSceneController>.Instance.OnPlayerHit(killerId, victimId, (PlayerItemType)weapon);
        }

        [PunRPC]
        private void ItemUse(int playerId, int weapon)
        {
            global::Utils.SingletonMonoBehaviour<GameSceneController>.Instance.OnItemUse(playerId, (PlayerItemType)weapon);
        }
    }
}
