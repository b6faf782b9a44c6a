/*
 * Defines the abstract base for hit-list entries: two text sides and an icon. Its factory turns an
 * item-use type and a player name into the matching single-player event.
 */
using System;
using DeadlyRun.Game.Items.PlayerItems;
using UnityEngine;

namespace DeadlyRun.UI.Game.Hitlist.HitEvents
{
    public abstract class HitEvent
    {
        public abstract string LeftText { get; }

        public abstract string RightText { get; }

        public abstract Sprite Icon { get; }

        /// <summary>
        /// Returns null when the player name is null or empty. Each supported item type maps to one
        /// event class. For example, AngelWings gives a ShieldEvent. Any other type throws
        /// ArgumentOutOfRangeException, so new usable items need a case here.
        /// </summary>
        public static HitEvent CreateUseEvent(PlayerItemType type, string player)
        {
            if (string.IsNullOrEmpty(player))
            {
                return null;
            }

            switch (type)
            {
                case PlayerItemType.DiscoBall:
                    return new DiscoBallEvent(player);
                case PlayerItemType.Lego:
                    return new LegoEvent(player);
                case PlayerItemType.AngelWings:
                    return new ShieldEvent(player);
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }
    }
}
