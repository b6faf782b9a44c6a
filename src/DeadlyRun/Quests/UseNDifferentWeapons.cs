/*
 * A quest counts distinct weapon types. Each type raises the inherited counter once, tracked by
 * usedItems. The quest completes when the counter reaches N.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using DeadlyRun.Game.Items.PlayerItems;

namespace DeadlyRun.Quests
{
    [Serializable]
    public class UseNDifferentWeapons : QuestWithCounter
    {
        public override string FullDescription
        {
            get { return "Use <color={1}>{0}</color> different weapons"; }
        }

        /// <summary>
        /// The tier's target number of distinct weapons.
        /// </summary>
        public override int[] TierValues
        {
            get { return new int[] { 3, 4, 5 }; }
        }

        List<PlayerItemType> usedItems = new List<PlayerItemType>();

        public override void AddWeaponUsage(PlayerItemType itemType)
        {
            // A repeated type leaves the counter unchanged, but the completion check below still
            // runs.
            if (!usedItems.Contains(itemType))
            {
                usedItems.Add(itemType);
                counter++;
                Update();
            }

            if (counter >= N)
            {
                Complete();

            }
        }

        public static Quest GetRandom(int tier) { return new UseNDifferentWeapons(tier); }

        public UseNDifferentWeapons(int tier) : base(tier) {}

        public UseNDifferentWeapons(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }
}
