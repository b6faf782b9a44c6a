/*
 * Rewards one closed cloth: its name and icon come from the clothes config by the cloth's id, and
 * taking the reward unblocks it in the inventory.
 */
using DeadlyRun.Core.Players;
using UnityEngine;

namespace DeadlyRun.Game.Players.Rewards
{
	/// <summary>
	/// Opens a closed cloth: it shows up in the customize window, where it can then be bought.
	/// </summary>
	public class ClothReward : Reward
	{
		private readonly ClothModel cloth;
		public readonly bool premium;

		public override RewardType Type { get { return RewardType.Clothes; } }
		public override int Amount { get; protected set; }
		public override bool HasAmount { get { return false; } }
		public override string bottomText { get { return AppConfig.ClothesConfig.ClothById(cloth.Id).name; } }

		public override GameObject View
		{
			get
			{
				// Each read of View asks Icons for an icon view and sets its sprite to the cloth's
				// icon.
				var icon = Icons.GetIconView();
				icon.sprite = AppConfig.ClothesConfig.ClothById(cloth.Id).Icon;
				return icon.gameObject;
			}
		}

		public ClothReward(ClothModel cloth, Analytics.CurrencyItemType source) : base(source)
		{
			this.cloth = cloth;
			premium = cloth.IsPremium;
			// Amount stays 1, while HasAmount is false.
			Amount = 1;
		}

		public override void Get()
		{
			Profile.Inventory.UnblockCloth(cloth);
		}
	}
}
