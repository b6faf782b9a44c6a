using UnityEngine;

namespace DeadlyRun.Game.Players
{
	/// <summary>
	/// Makes the wearable object of a cloth from the clothes config: its prefab at the config's
	/// path, or a blank cloth when the path holds no prefab.
	/// </summary>
	public static class ClothesFactory
	{
		public static Cloth CreateCloth(int id)
		{
			var data = AppConfig.ClothesConfig.ClothById(id);
			var prefab = string.IsNullOrEmpty(data.path) ? null : Resources.Load<GameObject>(data.path);
			GameObject go;
			if (prefab != null)
			{
				go = Object.Instantiate(prefab);
			}
			else
			{
				go = new GameObject(data.name);
				go.AddComponent<SpriteRenderer>();
			}
			var cloth = go.GetComponent<Cloth>() ?? go.AddComponent<Cloth>();
			cloth.data = data;
			cloth.id = id;
			return cloth;
		}
	}
}
