/*
 * A serializable snapshot of the whole inventory, saved under SaveType.Inventory. It holds opened
 * and closed clothes, weapons, the booster chest, the last daily-reward date, and key and ticket
 * counts. ForCloud returns this same instance instead of a separate copy.
 */
using System;
using System.Collections.Generic;
using DeadlyRun.Core.Players.Boosters;
using DeadlyRun.Core.Players.Saves;
using DeadlyRun.Game.Items.PlayerItems;

namespace DeadlyRun.Core.Players
{
    [Serializable]
    public class InventorySave : ISaveable<InventorySave>
    {
        public List<ClothModel> OpenedClothes;
        public List<ClothModel> ClosedClothes;
        public List<PlayerItemType> Weapons;
        public BoostersChest Chest;
        public string LastDailyRewardDate;
        public int Keys;
        public int Tickets;

        public ISaveable ForCloud()
        {
            return this;
        }
        

        public InventorySave(List<ClothModel> openedClothes, List<ClothModel> closedClothes, List<PlayerItemType> weapons, BoostersChest chest, string lastDailyRewardDate, int keys, int tickets)
        {
            OpenedClothes = openedClothes;
            ClosedClothes = closedClothes;
            Weapons = weapons;
            Chest = chest;
            LastDailyRewardDate = lastDailyRewardDate;
            Keys = keys;
            Tickets = tickets;
        }

        /// <summary>
        /// Every field stays at its default: null lists, a null chest and a null date, with zero
        /// keys and tickets.
        /// </summary>
        public InventorySave()
        {
        }
        
        public SaveType Type => SaveType.Inventory;
    }
}
