/*
 * Serializable costume snapshot of cloth ids keyed by cloth type, plus head, jaw and color
 * indices, saved under SaveType.Costume. The parameterless constructor fills it randomly from the
 * inventory and the ZombieSkin singleton.
 */
using System.Collections.Generic;
using DeadlyRun.Configs;
using static DeadlyRun.Core.Players.Profile;
using DeadlyRun.Core.Players.Saves;
using DeadlyRun.UI;
using DeadlyRun.Utils;

namespace DeadlyRun.Game.Players.Clothes
{
	using System;
	using System.Linq;

	[Serializable]
	public class CostumeSave : ISaveable<CostumeSave>
	{
		public SaveType Type => SaveType.Costume;

		public IDictionary<ClothType, int> Clothes;
		public int Head;
		public int Jaw;
		public int Color;

		public ISaveable ForCloud()
		{
			return this;
		}

		public CostumeSave(IDictionary<ClothType, int> clothes, int head, int jaw, int color)
		{
			Clothes = clothes;
			Head = head;
			Jaw = jaw;
			Color = color;
		}

		/// <summary>
		/// Create random costume
		/// </summary>
		public CostumeSave()
		{
			ZombieSkin config = GameGlobalMonoBehaviour<ZombieSkin>.Instance;
			Clothes = new Dictionary<ClothType, int>();
			// Random ids from Inventory.RandomCostume are looked up in the clothes config and
			// keyed by their cloth type, giving one entry per type.
			Inventory.RandomCostume(new List<int>()).Select(id => AppConfig.ClothesConfig.clothes.Find(cloth => cloth.id == id)).ToList().ForEach(x => Clothes.Add(x.clothType, x.id));
			Head = config.RandomHeadIndex;
			Jaw = config.RandomJawIndex;
			Color = config.RandomColorIndex(-1);
		}

		public override string ToString()
		{
			return string.Format("Head: {0}, Jaw: {1}, Color: {2}", Head, Jaw, Color);
		}
	}
}
