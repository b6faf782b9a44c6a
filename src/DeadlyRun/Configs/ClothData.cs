/*
 * Describes one wearable item read from JSON, where JsonIgnore properties are computed on each
 * read and never serialized; IsOpened and Model query the player inventory by id every time.
 */
using DeadlyRun.Core.Players;
using DeadlyRun.Core.Players.Models;
using DeadlyRun.UI;
using Newtonsoft.Json;
using UnityEngine;

namespace DeadlyRun.Configs
{
	[System.Serializable]
	public class ClothData
	{
		public ClothType clothType;
		public string iconPath;
		public int id;
		public int price;
		public bool isDefault;
		public string name;
		public string path;
		public bool premium;

		[JsonIgnore]
		public bool IsOpened
		{
			get
			{
				return Profile.Inventory.GetOpenedClothById(id) != null;
			}
		}

		[JsonIgnore]
		public ClothesPremiumType PremiumType
		{
			get
			{
				return premium ? ClothesPremiumType.Premium : ClothesPremiumType.Demo;
			}
		}

		[JsonIgnore]
		public ClothModel Model
		{
			get { return Profile.Inventory.GetClothById(id); }
		}

        [JsonIgnore]
        public Sprite Icon
        {
            get
            {
                // Resources.Load wants a path under a Resources folder without extension, so
                // Assets/Resources/Icons/hat.png becomes Icons/hat.
                return Resources.Load<Sprite>(iconPath.Replace("Assets/Resources/", "").Replace(".png", ""));
            }
        }

		public override string ToString()
		{
			return $"Name: {name}, ClothType: {clothType}";
		}
	}
}
