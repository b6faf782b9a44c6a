using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace DeadlyRun.Configs
{
	/// <summary>
	/// Clothes config.
	/// Contains all clothes in game.
	/// Clothes assets and id are setted in editor at json file.
	/// </summary>
	public class ClothesConfig
	{
		public const string FileName = "clothes.json";
		public int maxId = 0;

		public List<ClothData> clothes = new List<ClothData>();

		/// <summary>
		/// Returns null when no cloth has this id.
		/// </summary>
		public ClothData ClothById(int id) => clothes.Find(data => data.id == id);
        /// <summary>
        /// Default clothes never appear here. Ids are filtered by both type and premium flag.
        /// </summary>
        public List<int> ClothesIdsByType(ClothType type, bool premium) => clothes.Where(data => data.clothType == type && data.premium == premium && !data.isDefault).Select(data => data.id).ToList();
    }
}
