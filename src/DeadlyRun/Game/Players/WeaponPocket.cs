/*
 * Keeps an ordered list of weapon types in which the front entry is the one used next. Weapons are
 * taken from the front or pushed onto it, and the first two can be swapped. CurrentWeapons exposes
 * the first two entries, padded with None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeadlyRun.Game.Items.PlayerItems;
using UnityEngine;

namespace DeadlyRun.Game.Players
{
    public class WeaponPocket
    {
        /// <summary>
        /// For example, [A] gives (A, None) and [A, B, C] gives (A, B).
        /// </summary>
        public Tuple<PlayerItemType, PlayerItemType> CurrentWeapons
        {
            get
            {
                switch (weapons.Count)
                {
                    case 0:
                        return new Tuple<PlayerItemType, PlayerItemType>(PlayerItemType.None, PlayerItemType.None);
                    case 1:
                        return new Tuple<PlayerItemType, PlayerItemType>(weapons[0], PlayerItemType.None);
                }
                
                var arr = weapons.ToArray();
                return new Tuple<PlayerItemType, PlayerItemType>(arr[0], arr[1]);
            }

        }

        public bool hasMoreItems => weapons.Any();

        public int CurrentSlot { get; private set; }

        public event Action<Tuple<PlayerItemType, PlayerItemType>> WeaponChanged = delegate { };
        private readonly List<PlayerItemType> weapons;

        public WeaponPocket(List<PlayerItemType> availableItems)
        {
            if (availableItems == null)
            {
                availableItems = new List<PlayerItemType>();
                Debug.LogError($"Available item list is null");
            }
            
            // Copies the list so later changes to the caller's list do not affect the pocket. A
            // null list is replaced by an empty one with an error logged.
            weapons = new List<PlayerItemType>(availableItems);
        }

        public PlayerItemType GetAndDiscardWeapon(bool isControlledByLocalPlayer)
        {
            // Returns None when the pocket is empty; CurrentSlot advances either way.
            var weapon = PlayerItemType.None;
            if (weapons.Count > 0)
            {
                weapon = weapons[0];
                weapons.RemoveAt(0);
            }
            
            UpdateCurrentWeapon();
            return weapon;
        }

        public void UpdateCurrentWeapon()
        {
            CurrentSlot++;
        }

        public void PushWeapon(PlayerItemType weapon)
        {
            Debug.Log($"PushWeapon");
            // Inserting at the front makes the pushed weapon the next one, and listeners then
            // receive the new first two.
            weapons.Insert(0, weapon);
            WeaponChanged(CurrentWeapons);
        }

        public bool SwitchWeapons()
        {
            if (weapons.Count < 2)
                return false;

            // Moves the front entry into second place, swapping the first two, so [A, B, C]
            // becomes [B, A, C].
            var firstItem = weapons[0];
            weapons.RemoveAt(0);
            weapons.Insert(1, firstItem);

            return true;
        }
    }
}
