using DeadlyRun.Core.Players;
using DeadlyRun.Game.Items.PlayerItems;
using UnityEngine;

namespace DeadlyRun.Game.Players.Rewards
{
	/// <summary>
	/// A Weapon reward gives the weapon. An UnlockWeapon reward only announces that chests offer
	/// the weapon from the level just reached, which the chests read from that level themselves.
	/// </summary>
	public class WeaponReward : Reward
	{
		public readonly PlayerItemType weaponType;
		private readonly RewardType type;

		public override RewardType Type { get { return type; } }
		public override int Amount { get; protected set; }
		public override bool HasAmount { get { return false; } }
		public override string bottomText { get { return L10n.Localize(WeaponsInfo.Instance.GetWeaponByType(weaponType).Name); } }

		public override GameObject View
		{
			get
			{
				var icon = Icons.GetIconView();
				icon.sprite = WeaponsInfo.Instance.GetWeaponByType(weaponType).Image;
				return icon.gameObject;
			}
		}

		public WeaponReward(PlayerItemType weaponType, RewardType type, Analytics.CurrencyItemType source) : base(source)
		{
			this.weaponType = weaponType;
			this.type = type;
			Amount = 1;
		}

		public override void Get()
		{
			if (type == RewardType.Weapon && !Profile.Inventory.Weapons.Contains(weaponType))
				Profile.Inventory.UnblockWeapon(weaponType);
		}
	}
}
