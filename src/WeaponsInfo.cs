/*
 * ScriptableObject asset, loaded from Resources under "WeaponsInfo", that lists display data for
 * each weapon type.
 */
using DeadlyRun.Controllers;
using DeadlyRun.Game.Items.PlayerItems;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class WeaponsInfo : ScriptableObject
{
    /// <summary>
    /// Calls Resources.Load on every access.
    /// </summary>
    public static WeaponsInfo Instance => Resources.Load<WeaponsInfo>("WeaponsInfo");

    [Serializable]
    public class WeaponInfo
    {
        public string Name = "New Weapon";
        public PlayerItemType ItemType = PlayerItemType.None;
        public string Description = "Most cool weapon.";
        public int OpenedLevel = 0;
        public Sprite Image = null;
        public Sprite WhiteImage = null;
    }

    [SerializeField] public List<WeaponInfo> Weapons = new List<WeaponInfo>();

    /// <summary>
    /// Returns the first entry with that type, or null when none matches.
    /// </summary>
    public WeaponInfo GetWeaponByType(PlayerItemType playerItemType)
    {
        return Weapons.Find(x => x.ItemType == playerItemType);
    }

    /// <summary>
    /// Builds a new list on every read, keeping the order and any duplicates of Weapons.
    /// </summary>
    public List<PlayerItemType> WeaponsTypes => Weapons.Select(x => x.ItemType).ToList();
}
