/*
 * An inventory snapshot with no clothes lists, adding weapons whose open animation has not yet
 * been shown. It uses the same SaveType.Inventory as InventorySave. GetDefaultInventorySave builds
 * a new player's inventory from the weapons available at level zero plus a starter booster chest.
 */
using System;
using System.Collections.Generic;
using DeadlyRun.Core.Players.Boosters;
using DeadlyRun.Core.Players.Saves;
using DeadlyRun.Game.Items.PlayerItems;

namespace DeadlyRun.Core.Players
{
    [Serializable]
    public class PlayFabInventorySave : ISaveable<PlayFabInventorySave>
    {
        public List<PlayerItemType> Weapons;
        public List<PlayerItemType> NotShownWeaponsOpenAnimation;
        public BoostersChest Chest;
        public string LastDailyRewardDate;
        public int Keys;
        public int Tickets;

        public ISaveable ForCloud()
        {
            return this;
        }


        public PlayFabInventorySave(List<PlayerItemType> weapons, List<PlayerItemType> notShownWeaponsOpenAnimation, BoostersChest chest, string lastDailyRewardDate, int keys, int tickets)
        {
            Weapons = weapons;
            NotShownWeaponsOpenAnimation = notShownWeaponsOpenAnimation;
            Chest = chest;
            LastDailyRewardDate = lastDailyRewardDate;
            Keys = keys;
            Tickets = tickets;
        }

        public PlayFabInventorySave()
        {
        }

        /// <summary>
        /// In the result, NotShownWeaponsOpenAnimation and LastDailyRewardDate stay null, and Keys
        /// and Tickets stay zero.
        /// </summary>
        public static PlayFabInventorySave GetDefaultInventorySave()
        {
            PlayFabInventorySave inventorySave = new PlayFabInventorySave();

            inventorySave.Weapons = new List<PlayerItemType>();
            foreach (var weaponInfo in WeaponsInfo.Instance.Weapons)
            {
                // Only weapons whose OpenedLevel is 0 are granted here; all others are left out.
                if (weaponInfo.OpenedLevel == 0)
                {
                    inventorySave.Weapons.Add(weaponInfo.ItemType);
                }
            }

            // The chest gets 8 in its constructor, then 2 Speed boosters and 1 Acceleration
            // booster, both tagged with the Tutorial source.
            inventorySave.Chest = new BoostersChest(8);
            inventorySave.Chest.AddBooster(BoosterType.Speed, 2, Analytics.CurrencyItemType.Tutorial);
            inventorySave.Chest.AddBooster(BoosterType.Acceleration, 1, Analytics.CurrencyItemType.Tutorial);
            return inventorySave;
        }

        public SaveType Type => SaveType.Inventory;
    }
}
