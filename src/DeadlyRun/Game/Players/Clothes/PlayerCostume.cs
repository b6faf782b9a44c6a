/*
 * Holds the player's worn clothes, one cloth id per cloth type, with head, jaw and color indices,
 * and moves them between PlayFab user data, an older CostumeSave, a random roll and a Skeleton.
 * Clothes go to PlayFab as one text line built by ClothesToString and read back by
 * ClothesFromString, while the indices use their own keys. Wear, TakeOff and the Random methods
 * write nothing to PlayFab until a Save method runs.
 */
namespace DeadlyRun.Game.Players.Clothes
{
	using Configs;
	using static Core.Players.Profile;
	using PlayFab.ClientModels;
	using PlayFabIntegration;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using DeadlyRun.UI;
	using Utils;
	using DeadlyRun.Core.Players.Saves;

	public class PlayerCostume
	{
		/// <summary>
		/// PlayFab user data keys; the constructor from user data reads the same keys that the Save
		/// methods write.
		/// </summary>
		public static string CLOSES = "Closes";
		public static string HEAD_INDEX = "HeadIndex";
		public static string JAW_INDEX = "JawIndex";
		public static string ZOMBIE_COLOR = "ZombieColor";

		public IDictionary<ClothType, int> ClosesClone => new Dictionary<ClothType, int>(clothes);

		public int HeadIndex { get; protected set; }

		public int JawIndex { get; protected set; }

		public int Color { get; protected set; }

		public List<int> CostumeIds => this.clothes.Values.ToList();

		IDictionary<ClothType, int> clothes = new Dictionary<ClothType, int>();

		public PlayerCostume()
		{
		}

		/// <summary>
		/// Parses the clothes line, sets the indices, then passes every worn id to CheckCostume.
		/// </summary>
		PlayerCostume(string clothes, int headIndex, int jawIndex, int color)
		{
			this.clothes = ClothesFromString(clothes);
			this.HeadIndex = headIndex;
			this.JawIndex = jawIndex;
			this.Color = color;
			this.CheckCostume();
		}

		/// <summary>
		/// Missing keys fall back to an empty clothes line and zero indices.
		/// </summary>
		public PlayerCostume(Dictionary<string, UserDataRecord> data)
			: this(
				PlayFabDataTools.GetValue(data, CLOSES, "Hats:; Tops:; Pants:; Shoeses:; Gloves:"),
				PlayFabDataTools.GetValue(data, HEAD_INDEX, 0),
				PlayFabDataTools.GetValue(data, JAW_INDEX, 0),
				PlayFabDataTools.GetValue(data, ZOMBIE_COLOR, 0))
		{
		}


		/// <summary>
		/// Each id is prefixed with a comma, so a hat 5 and a top 12 give "Hats: ,5; Tops: ,12;
		/// Pants: ; Shoeses: ; Gloves: ", and ClothesFromString strips the spaces back out.
		/// </summary>
		public string ClothesToString()
		{
			string hats = string.Empty;
			string tops = string.Empty;
			string pants = string.Empty;
			string shoeses = string.Empty;
			string gloves = string.Empty;
			foreach (KeyValuePair<ClothType, int> pair in this.clothes)
			{
				switch (pair.Key)
				{
					case ClothType.Hat:
						hats += "," + pair.Value;
						break;
					case ClothType.Top:
						tops += "," + pair.Value;
						break;
					case ClothType.Pants:
						pants += "," + pair.Value;
						break;
					case ClothType.Shoes:
						shoeses += "," + pair.Value;
						break;
					case ClothType.Gloves:
						gloves += "," + pair.Value;
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			return string.Format("Hats: {0}; Tops: {1}; Pants: {2}; Shoeses: {3}; Gloves: {4}", hats, tops, pants, shoeses,
			                     gloves);
		}

		/// <summary>
		/// Splits on ';' into sections and each section on ','; the first piece, with spaces
		/// removed, names the cloth type and the rest are parsed as ids. For " Tops: ,12" the
		/// pieces are "Tops:" and "12", giving Top → 12, while "Pants: " alone adds nothing.
		/// </summary>
		public static Dictionary<ClothType, int> ClothesFromString(string clothesString)
		{
			Dictionary<ClothType, int> result = new Dictionary<ClothType, int>();
			var clothStringArray = clothesString.Split(';');
			for (var sectionIndex = 0; sectionIndex < clothStringArray.Length; sectionIndex++)
			{
				var item = clothStringArray[sectionIndex];
				string[] clothIdsString = item.Split(',');
				clothIdsString[0] = clothIdsString[0].Replace(" ", "");
				switch (clothIdsString[0])
				{
					case "Hats:":
						for (int i = 1; i < clothIdsString.Length; i++)
						{
							var clothId = clothIdsString[i];
							result.Add(ClothType.Hat, int.Parse(clothId));
						}
						break;
					case "Tops:":
						for (int i = 1; i < clothIdsString.Length; i++)
						{
							var clothId = clothIdsString[i];
							result.Add(ClothType.Top, int.Parse(clothId));
						}
						break;
					case "Pants:":
						for (int i = 1; i < clothIdsString.Length; i++)
						{
							var clothId = clothIdsString[i];
							result.Add(ClothType.Pants, int.Parse(clothId));
						}
						break;
					case "Shoeses:":
						for (int i = 1; i < clothIdsString.Length; i++)
						{
							var clothId = clothIdsString[i];
							result.Add(ClothType.Shoes, int.Parse(clothId));
						}
						break;
					case "Gloves:":
						for (int i = 1; i < clothIdsString.Length; i++)
						{
							var clothId = clothIdsString[i];
							result.Add(ClothType.Gloves, int.Parse(clothId));
						}
						break;

					// Any other section name, including an empty one left by a trailing ';',
					// throws.
					default:
						throw new ArgumentOutOfRangeException(clothIdsString[0]);
				}
			}

			return result;
		}

		void CheckCostume()
		{
			foreach (KeyValuePair<ClothType, int> pair in this.clothes)
			{
				Inventory.GiveClothToPlayer(pair.Value);
			}
		}


		/// <summary>
		/// Reads the costume kept as a CostumeSave, copies it into this object, then writes the
		/// result to PlayFab under the user data keys.
		/// </summary>
		public async Task LoadOldData()
		{
			CostumeSave save = await SaveController.Load<CostumeSave>(SaveType.Costume);
			Dictionary<ClothType, int> loadedClothes = new Dictionary<ClothType, int>();
			// If copying the loaded clothes throws, the error is logged and the costume keeps no
			// clothes, while the indices are still taken from the save.
			try
			{
				loadedClothes = save.Clothes.ToDictionary(pair => pair.Key, pair => pair.Value);
			}
			catch (Exception e)
			{
				Debugger.Log(e.ToString(), DebugType.Exception);
			}

			clothes = loadedClothes;
			this.HeadIndex = save.Head;
			this.JawIndex = save.Jaw;
			this.Color = save.Color;

			CheckCostume();
			SaveZombieSkin();
			SaveCostume();
		}

		public void UpdateView(Skeleton skeleton)
		{
			DressUp(skeleton);
			GameGlobalMonoBehaviour<ZombieSkin>.Instance.UpdateHead(skeleton, HeadIndex, JawIndex);
			GameGlobalMonoBehaviour<ZombieSkin>.Instance.UpdateSkin(skeleton, Color);
		}



		public bool HasClothOfType(ClothType type)
		{
			return clothes.ContainsKey(type);
		}

		/// <summary>
		/// Returns 0 when no cloth of that type is worn; use HasClothOfType to tell that apart from
		/// an id of 0.
		/// </summary>
		public int GetWearedCloth(ClothType type)
		{
			int result;
			clothes.TryGetValue(type, out result);
			return result;
		}

		public void DressUp(Skeleton skeleton)
		{
			skeleton.RemoveAllClothes();
			var clothes = CreateAllClothes();
			foreach (Cloth cloth in clothes)
			{
				skeleton.AttachToSkeleton(cloth);
			}
		}

		public List<Cloth> CreateAllClothes()
		{
			return this.clothes.Values.Select(ClothesFactory.CreateCloth).ToList();
		}

		/// <summary>
		/// Replaces any cloth of the same type, since the dictionary holds one id per type.
		/// </summary>
		public virtual void Wear(ClothData cloth)
		{
			clothes[cloth.clothType] = cloth.id;
		}

		public virtual void TakeOff(ClothData cloth)
		{
			clothes.Remove(cloth.clothType);
		}

		public void Clear()
		{
			clothes.Clear();
		}

		public virtual void RandomHead(Skeleton skeleton)
		{
			var zombieSkin = GameGlobalMonoBehaviour<ZombieSkin>.Instance;
			HeadIndex = zombieSkin.RandomHeadIndex;
			JawIndex = zombieSkin.RandomJawIndex;
			zombieSkin.UpdateHead(skeleton, HeadIndex, JawIndex);
		}

		public virtual void RandomSkin(Skeleton skeleton)
		{
			var zombieSkin = GameGlobalMonoBehaviour<ZombieSkin>.Instance;
			Color = zombieSkin.RandomColorIndex(Color);
			zombieSkin.UpdateSkin(skeleton, Color);
		}



		/// <summary>
		/// Ids not found in the clothes config are skipped, and a later id overwrites an earlier
		/// one of the same type.
		/// </summary>
		public void Wear(int[] clothesId)
		{
			foreach (int id in clothesId)
			{
				var clothData = AppConfig.ClothesConfig.clothes.FirstOrDefault(data => data.id == id);
				if (clothData != null)
					clothes[clothData.clothType] = id;
			}
		}

		/// <summary>
		/// Writes all four keys, clothes line included; SaveCostume writes only the clothes line.
		/// </summary>
		public void SaveZombieSkin()
		{
			GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateData(HEAD_INDEX, HeadIndex);
			GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateData(JAW_INDEX, JawIndex);
			GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateData(ZOMBIE_COLOR, Color);
			GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateData(CLOSES, this.ClothesToString());
		}

		public void SaveCostume()
		{
			GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateData(CLOSES, this.ClothesToString());
		}

		/// <summary>
		/// Replaces clothes and indices with a freshly rolled CostumeSave and writes them all to
		/// PlayFab.
		/// </summary>
		public void Rangomize()
		{
			CostumeSave save = new CostumeSave();
			clothes = save.Clothes;
			this.HeadIndex = save.Head;
			this.JawIndex = save.Jaw;
			this.Color = save.Color;
			SaveZombieSkin();
		}
	}
}
