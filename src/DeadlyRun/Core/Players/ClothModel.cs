using System;
using DeadlyRun.Configs;

namespace DeadlyRun.Core.Players
{
	/// <summary>
	/// A cloth as the player owns it: opened clothes are listed in the inventory, purchased ones
	/// can be worn.
	/// </summary>
	[Serializable]
	public class ClothModel
	{
		public int Id { get; }
		public ClothType Type { get; }
		public int Price { get; }
		public bool IsPremium { get; }
		public bool IsDefault { get; }
		public bool IsPurchased { get; set; }
		public bool NeedShowOpenAnimation { get; set; }

		public ClothModel(int id, ClothType type, int price, bool isPremium, bool isDefault, bool isPurchased)
		{
			Id = id;
			Type = type;
			Price = price;
			IsPremium = isPremium;
			IsDefault = isDefault;
			IsPurchased = isPurchased;
		}
	}
}
