/*
 * Defines a hit-list entry for one player, shown with the disconnect icon.
 */
using DeadlyRun.Game.Players.Rewards;
using UnityEngine;

namespace DeadlyRun.UI.Game.Hitlist.HitEvents
{
    public class DisconnectEvent : SinglePlayerEvent
    {
        public DisconnectEvent(string player) : base(player)
        {
        }

        public override Sprite Icon => Icons.DisconnectIcon;
    }
}
