/*
 * Defines a hit-list entry for one player, shown with the shield icon.
 */
using DeadlyRun.Game.Players.Rewards;
using UnityEngine;

namespace DeadlyRun.UI.Game.Hitlist.HitEvents
{
    public class ShieldEvent : SinglePlayerEvent
    {
        public ShieldEvent(string player) : base(player)
        {
        }

        public override Sprite Icon => Icons.ShieldIcon;
    }
}
