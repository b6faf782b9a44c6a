using System;
using System.Linq;
using DeadlyRun.Configs;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.States;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.Game.Items.Weapons
{
    /// <summary>
    /// A rocket launched MissileBackDistance behind its owner at the nearest rival ahead within the
    /// owner's MissileDistance, which is warned. It flies at MissileFlyingSpeed and blows up on its
    /// target, who falls (a shield takes the blow instead). With no one to chase it flies straight
    /// on as far, blowing up on the first rival ahead of the owner that it meets, and is gone.
    /// </summary>
    public class MissileWeapon : KnockDownWeapon, ITargetedWeapon
    {
        public event Action BecameVisible = delegate { };
        public event Action BecameNotDangerous = delegate { };

        PlayerController target;
        float flightLeft;
        bool exploded;

        public Vector3 Position => transform.position;

        public override PlayerItemType Type => PlayerItemType.Missile;

        public override void InternalUse(PlayerController player)
        {
            base.InternalUse(player);
            var distance = player.Values.Get(PlayerParam.MissileDistance);
            var nearest = FindObjectsOfType<PlayerController>()
                .Where(rival => rival.CurrentState.StateType != StateType.FinishState
                                && rival.position.x > player.position.x && rival.position.x - player.position.x <= distance)
                .OrderBy(rival => rival.position.x)
                .FirstOrDefault();
            photonView.RPC("Launch", PhotonTargets.All, player.photonView.viewID, nearest?.photonView.viewID ?? 0);
        }

        [PunRPC]
        void Launch(int ownerId, int targetId)
        {
            owner = GetTargetByViewId(ownerId).GetComponent<PlayerController>();
            var back = AppConfig.GameConfig.MissileBackDistance;
            transform.position = owner.position + new Vector3(-back, 1f);
            flightLeft = back + owner.Values.Get(PlayerParam.MissileDistance);
            target = targetId == 0 ? null : GetTargetByViewId(targetId)?.GetComponent<PlayerController>();
            if (target != null)
            {
                target.RegToLog(this);
                target.WarnPlayer(this);
            }
        }

        [UsedImplicitly]
        private void Update()
        {
            if (owner == null || exploded)
                return;

            var step = AppConfig.GameConfig.MissileFlyingSpeed * Time.deltaTime;
            if (target != null && target.CurrentState.StateType != StateType.FinishState)
            {
                var way = target.position + Vector3.up - transform.position;
                transform.position += way.magnitude <= step ? way : way.normalized * step;
                return;
            }

            transform.position += Vector3.right * step;
            flightLeft -= step;
            if (flightLeft <= 0)
                Explode();
        }

        public override void OnHittedWith(PlayerController player)
        {
            if (Hits(player))
                base.OnHittedWith(player);
        }

        public override void OnInteractWithPlayer(PlayerController player)
        {
            if (!Hits(player))
                return;

            base.OnInteractWithPlayer(player);
            Explode();
        }

        bool Hits(PlayerController player)
        {
            return !exploded && (target != null ? player == target : player != owner && player.position.x > owner.position.x);
        }

        void Explode()
        {
            exploded = true;
            if (photonView.isMine)
                PhotonNetwork.Destroy(gameObject);
        }

        /// <summary>
        /// Ends the target's warning however the flight ends.
        /// </summary>
        private void OnDestroy()
        {
            BecameNotDangerous();
        }
    }
}
