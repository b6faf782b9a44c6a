/*
 * Defines a two-player hit-list entry. The killer goes on the left, the victim on the right, and
 * the icon comes from the weapon that was used.
 */
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players.Rewards;
using UnityEngine;

namespace DeadlyRun.UI.Game.Hitlist.HitEvents
{
    public class FragEvent : HitEvent
    {
        private readonly PlayerItemType weapon;

        public FragEvent(string killer, string victim, PlayerItemType weapon)
        {
            this.LeftText = killer;
            this.RightText = victim;
            this.weapon = weapon;
        }

        public override string LeftText { get; }

        public override string RightText { get; }
        public override Sprite Icon => Icons.GetWeaponHitIcon(this.weapon);

        /// <summary>
        /// Returns null, not an event, when either name is null or empty. Callers must check for
        /// this before adding the result to a list.
        /// </summary>
        public static HitEvent CreateFragEvent(string killer, string victim, PlayerItemType playerItemType)
        {
            if (string.IsNullOrEmpty(killer) || string.IsNullOrEmpty(victim))
            {
                return null;
            }

            return new FragEvent(killer, victim, playerItemType);
        }
    }
}
