/*
 * Builds the item object for a PlayerItemType. For the local owner most types spawn as networked
 * prefab instances, but the immortal modifier is a plain local GameObject on every client. For
 * remote players only the immortal modifier is built; other types return null, as does an unknown
 * local type after logging an error.
 */
using DeadlyRun.Game.Items.Weapons;
using DeadlyRun.UI;
using UnityEngine;

namespace DeadlyRun.Game.Items.PlayerItems
{
	public class PlayerItemFactory
	{
		public static IPlayerItem CreateItem(PlayerItemType itemType, bool isMine)
		{
			IPlayerItem weapon = null;

			if(isMine)
			{
				switch (itemType)
				{
					case PlayerItemType.Fish:
					weapon = CreateNetworkItem<FishWeapon>();
					break;
					case PlayerItemType.Lego:
					weapon = CreateNetworkItem<LegoWeapon>();
					break;
					case PlayerItemType.Missile:
					weapon = CreateNetworkItem<MissileWeapon>();
					break;
					case PlayerItemType.Tobasco:
					weapon = CreateNetworkItem<TobascoWeapon>();
					break;
					case PlayerItemType.Ufo:
					weapon = CreateNetworkItem<UfoWeapon>();
					break;
					case PlayerItemType.ProtectiveHeadphones:
					weapon = CreateNetworkItem<ProtectiveHeadphones>();
					break;
					case PlayerItemType.DiscoBall:
					weapon = CreateNetworkItem<DiscoBall>();
					break;
					case PlayerItemType.AngelWings:
					weapon = CreateNetworkItem<AngelWings>();
					break;
					case PlayerItemType.VACUUM_CLEANER:
					weapon = CreateNetworkItem<VacuumCleanerItem>();
					break;
					case PlayerItemType.ProximityMine:
					weapon = CreateNetworkItem<ProximityMine>();
					break;
                    case PlayerItemType.ImmortalModfier:
					// Built locally even for the owner, so each client makes its own modifier
					// instead of getting a network copy.
					weapon = CreateItem<ImmortalModifier>(itemType.ToString());
					break;
					default:
					Debug.LogError("Found no item for type " + itemType);
					break;
				}
			}
			else
			{
				switch (itemType)
				{
					case PlayerItemType.ImmortalModfier:
					weapon = CreateItem<ImmortalModifier>(itemType.ToString());
					break;
					default:
					break;
				}
			}

			return weapon;
		}

		/// <summary>
		/// The GameObject takes the type name, such as ImmortalModfier, and gets T as a new
		/// component.
		/// </summary>
		private static T CreateItem<T>(string name) where T : PlayerItem
		{
			var gameObject = new GameObject(name);
			return gameObject.AddComponent<T>();
		}

		private static T CreateNetworkItem<T>() where T : PlayerItem
		{
			// Spawns at the world origin with identity rotation; the item's own code places it
			// later, as AngelWings does when it reparents.
			return PrefabFactory.CreateNetworkInstance<T>(Vector3.zero, Quaternion.identity, 0);
		}
	}
}
