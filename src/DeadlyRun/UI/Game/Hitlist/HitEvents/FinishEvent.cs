/*
 * Defines a hit-list entry for one player, shown with the finish icon.
 */
using DeadlyRun.Game.Players.Rewards;
using UnityEngine;

namespace DeadlyRun.UI.Game.Hitlist.HitEvents
{
    public class FinishEvent : SinglePlayerEvent
    {
        public FinishEvent(string player) : base(player)
        {
        }

        public override Sprite Icon => Icons.FinishIcon;
    }
}
