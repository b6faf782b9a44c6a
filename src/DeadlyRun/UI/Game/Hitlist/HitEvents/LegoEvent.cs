/*
 * Defines a hit-list entry for one player, shown with the Lego weapon icon.
 */
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players.Rewards;
using UnityEngine;

namespace DeadlyRun.UI.Game.Hitlist.HitEvents
{
    public class LegoEvent : SinglePlayerEvent
    {
        public LegoEvent(string player) : base(player)
        {
        }

        public override Sprite Icon => Icons.GetWeaponHitIcon(PlayerItemType.Lego);
    }
}
