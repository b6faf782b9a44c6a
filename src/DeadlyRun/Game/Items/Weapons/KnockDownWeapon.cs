using System;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Commands;

namespace DeadlyRun.Game.Items.Weapons
{
    /// <summary>
    /// A weapon whose hit knocks its rival down, unless immortal; a shield takes the blow instead.
    /// </summary>
    public abstract class KnockDownWeapon : Weapon, IDamagingWeapon
    {
        public event Action<int, int, PlayerItemType> HitPlayer = delegate { };

        public override void OnHittedWith(PlayerController player)
        {
            if (player.HasImmortality)
                return;

            player.HandleCommand(new FallCommand(false));
            player.PrepareForHit(this);
            HitPlayer(owner.photonView.viewID, player.photonView.viewID, Type);
        }

        public override void OnInteractWithPlayer(PlayerController player)
        {
            if (player.HasShield)
                player.HandleCommand(new FallCommand(false));
        }
    }
}
