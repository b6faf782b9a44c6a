/*
 * Defines a hit-list entry for one player, shown with the disco ball weapon icon.
 */
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players.Rewards;
using UnityEngine;

namespace DeadlyRun.UI.Game.Hitlist.HitEvents
{
    public class DiscoBallEvent : SinglePlayerEvent
    {
        public override Sprite Icon => Icons.GetWeaponHitIcon(PlayerItemType.DiscoBall);

        public DiscoBallEvent(string player) : base(player)
        {
        }
    }
}
