/*
 * A quest tracks uses of one weapon type, chosen at random from the player's inventory. Each
 * matching AddWeaponUsage call raises the inherited counter, and the quest completes at N. The
 * weapon is stored as an int during serialization. On reading, a JSON token is used when the plain
 * Int32 read fails. HasSameTypeAs lets two such quests differ only when their weapons differ.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using DeadlyRun.Core.Players;
using Newtonsoft.Json.Linq;
using UnityEngine;
using DeadlyRun.Game.Items.PlayerItems;

namespace DeadlyRun.Quests
{
    [Serializable]
    public class UseWeaponNTimes : QuestWithCounter
    {
        public PlayerItemType WeaponType { get; private set; }

        /// <summary>
        /// Supplies the localized weapon name that fills {2} in FullDescription.
        /// </summary>
        public override string SecondParam
        {
            get
            {
                return L10n.Localize(WeaponsInfo.Instance.GetWeaponByType(WeaponType).Name);
            }
        }

        public override string FullDescription
        {
            // {0} is the count and {2} the weapon name; {1} and {3} are colors.
            get { return "Use <color={3}>{2}</color> <color={1}>{0}</color> times"; }
        }

        public override int[] TierValues
        {
            get { return new int[] { 5, 10, 15 }; }
        }

        public override void AddWeaponUsage(PlayerItemType itemType)
        {
            if (itemType == WeaponType)
            {
                counter++;
                Update();
            }

            // This check runs on every call, so an already-reached count also completes the quest
            // on an unrelated weapon use.
            if (counter >= N)
            {
                this.Complete();
            }
        }

        public static Quest GetRandom(int tier) {
            UseWeaponNTimes quest = new UseWeaponNTimes(tier);
            // Range's upper bound is exclusive, so the index runs from 0 to Count-1. With an empty
            // weapon list the index is 0 and the array access throws.
            quest.WeaponType = Profile.Inventory.Weapons.ToArray()[UnityEngine.Random.Range(0, Profile.Inventory.Weapons.Count)];
            return quest;
        }

        public override bool HasSameTypeAs(Quest quest)
        {
            var q = quest as UseWeaponNTimes;

            // A quest of any other class is never the same type.
            if (q == null)
            {
                return false;
            }

            return q.WeaponType == WeaponType;
        }

        public UseWeaponNTimes(int tier)
            : base(tier)
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The enum is written as an int so that the constructor below can read it back with
            // GetInt32.
            info.AddValue("WeaponType", (int)WeaponType);
        }

        public UseWeaponNTimes(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                this.WeaponType = (PlayerItemType)info.GetInt32("WeaponType");
            }
            catch (InvalidCastException)
            {
                this.WeaponType = (PlayerItemType)GetJvalue(info, "WeaponType").Value<int>();
            }
        }
    }
}
