/*
 * Keeps the player's keys, tickets, unlocked weapons, reward chest and clothes in memory, loaded
 * from PlayFab user-data records stored under the "Inventory" and "Clothes" keys. Mutators never
 * write directly: they only set a dirty flag, and the Saver coroutine started in the constructor
 * checks both flags once per frame and sends a serialized snapshot through
 * PlayFabManager.UpdateData. Several changes in one frame therefore become one write per record.
 * Clothes are split into opened and closed lists, and unlocking moves a model from closed to
 * opened. Events let the UI react to currency and unlock changes.
 */
#define ANALYTICS

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Analytics;
using DeadlyRun.Configs;
using DeadlyRun.Core.Players.Boosters;
using DeadlyRun.Core.Players.Saves;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Menu.Controllers;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.Tools;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace DeadlyRun.Core.Players
{
	public class PlayerInventory
	{
		/// <summary>
		/// Each event starts with an empty handler, so Invoke is never called on a null delegate.
		/// </summary>
		public event Action<int> KeysAmountChanged = a => { };
		public event Action<int> TicketsAmountChanged = a => { };
		public event Action OnClothStateChanged = () => { };
		public event Action OnWeaponStateChanged = () => { };
		
		#region Public

		public Boosters.BoostersChest Chest { get; private set; }

		/// <summary>
		/// This is true while any unlocked weapon still waits for its unlock animation.
		/// </summary>
		public bool HasNewWeapons => _notShownWeaponOpenedAnimation.Count > 0;
		public bool HasNewClothes => _openedClothes.Find(x => x.NeedShowOpenAnimation) != null;

		public bool HasNewCustomizeItems => HasNewWeapons || HasNewClothes;
		
		#endregion
		
		#region Private
		
		private List<ClothModel> _closedClothes;
		private int _keys;
		private int _tickets;
		private List<ClothModel> _openedClothes;
		/// <summary>
		/// Union of the opened and closed lists, built when data is loaded. It holds the same model
		/// objects, so GetClothById still finds an item after it moves between lists.
		/// </summary>
		private List<ClothModel> _allClothes;
		private List<PlayerItemType> _weapons;
		/// <summary>
		/// Weapons that are unlocked but whose unlock animation has not been shown yet. The list is
		/// saved with the inventory record.
		/// </summary>
		private List<PlayerItemType> _notShownWeaponOpenedAnimation;
		
		#region Saver
		public const string INVENTORY = "Inventory";
		public const string CLOTHES = "Clothes";
		private bool _needSaveClothes;
		public string LastDailyRewardDate { get; private set; }

		public int Keys
		{
			get { return _keys; }
			private set
			{
				// The event fires and a save is scheduled only when the value really changes, so
				// adding 0 does nothing.
				if (_keys != value)
				{
					_keys = value;
					KeysAmountChanged.Invoke(_keys);
					SaveInventory();
				}
			}
		}

		public int Tickets
		{
			get { return _tickets; }
			private set
			{
				if (_tickets != value)
				{
					_tickets = value;
					TicketsAmountChanged.Invoke(_tickets);
					SaveInventory();
				}
			}
		}

		private bool _needSaveInventory;

		public List<PlayerItemType> Weapons => _weapons;

		
		/// <summary>
		/// Any type missing from the pending list counts as shown, including weapons that were
		/// never unlocked.
		/// </summary>
		public bool IsOpenAnimationShown(PlayerItemType type)
		{
			return !_notShownWeaponOpenedAnimation.Contains(type);
		}

		public void OnOpenAnimationShown(PlayerItemType type)
		{
			_notShownWeaponOpenedAnimation.Remove(type);
			SaveInventory();
			OnWeaponStateChanged?.Invoke();
		}

		
		#endregion
		
		/// <summary>
		/// When the menu has a game mode with AreAllWeaponsAvailable set, every weapon type from
		/// WeaponsInfo is offered; otherwise only the unlocked weapons are.
		/// </summary>
		public List<PlayerItemType> CurrentlyAvailableWeapons => GameGlobalMonoBehaviour<MenuSceneController>.Instance.GameMode == null ? _weapons : GameGlobalMonoBehaviour<MenuSceneController>.Instance.GameMode.AreAllWeaponsAvailable ? WeaponsInfo.Instance.WeaponsTypes : _weapons;

		#endregion

		public PlayerInventory(Dictionary<string, UserDataRecord> data)
		{
			LoadInventory(data);
			LoadClothes(data);
			// Runs only after both loads have filled the fields it serializes, and the coroutine
			// is never stopped.
			global::Utils.Coroutiner.StartGlobalCoroutine(Saver());
		}

		#region Loader

		private void LoadInventory(Dictionary<string, UserDataRecord> data)
		{
			var inventorySaveRaw = PlayFabDataTools.GetValue(data, INVENTORY, default(string));
			// If there is no Inventory record, the default inventory save is used.
			var inventorySave = inventorySaveRaw == null ? PlayFabInventorySave.GetDefaultInventorySave() : JsonConvert.DeserializeObject<PlayFabInventorySave>(inventorySaveRaw);
			_weapons = inventorySave.Weapons;
			_notShownWeaponOpenedAnimation = inventorySave.NotShownWeaponsOpenAnimation;
			// A null list from the record is replaced with an empty one, so Contains, Add and
			// Remove keep working.
			if (_notShownWeaponOpenedAnimation == null) _notShownWeaponOpenedAnimation = new List<PlayerItemType>();
			Chest = inventorySave.Chest;
			LastDailyRewardDate = inventorySave.LastDailyRewardDate;
			_tickets = inventorySave.Tickets;
			_keys = inventorySave.Keys;
			// Any change to the chest marks the inventory for saving. LoadOldData unsubscribes
			// before it replaces Chest.
			Chest.Modified += SaveInventory;
		}

		private void LoadClothes(Dictionary<string, UserDataRecord> data)
		{
			var clothesSaveRaw = PlayFabDataTools.GetValue(data, CLOTHES, default(string));
			// Starts from the default cloth catalog; the stored record only contributes the opened
			// items and their flags.
			var clothesSave = ClothesSave.GetDefaultClothesSave();
			if (clothesSaveRaw != null)
			{
				// Every default item starts as a candidate. Each saved opened id is matched to its
				// default model, taken out of the candidates, given the saved purchase and
				// animation flags, and added to opened. Whatever is left becomes closed. Example:
				// defaults 1,2,3 and saved opened 2 give opened [2] and closed [1,3].
				var clothes = clothesSave.OpenedClothes.Union(clothesSave.ClosedClothes).ToList();
				var opened = JsonConvert.DeserializeObject<ClothesSave>(clothesSaveRaw);
				clothesSave = new ClothesSave();
				foreach (var cloth in opened.OpenedClothes)
				{
					var model = clothes.Find(x => x.Id == cloth.Id);
					clothes.Remove(model);
					model.IsPurchased = cloth.IsPurchased;
					model.NeedShowOpenAnimation = cloth.NeedShowOpenAnimation;
					clothesSave.OpenedClothes.Add(model);
				}
				clothesSave.ClosedClothes = clothes;
			}
			_openedClothes = clothesSave.OpenedClothes;
			_closedClothes = clothesSave.ClosedClothes;
			_allClothes = _openedClothes.Union(_closedClothes).ToList();
		}

		#endregion

		public ClothModel GetClothById(int id) { return _allClothes.Find(model => model.Id == id); }

		public ClothModel GetOpenedClothById(int id) { return _openedClothes.Find(cloth => cloth.Id == id); }

		public List<ClothModel> GetRandomClosedClothes(int count, bool premium)
		{
			// With premium set, only premium closed items are picked; otherwise only non-premium
			// ones.
			var remaining = premium ? _closedClothes.Where(model => model.IsPremium).ToList() : _closedClothes.Where(model => !model.IsPremium).ToList();
			return remaining.RandomElementsOrDefault(count);
		}

		public void UnblockWeapon(PlayerItemType type)
		{
			_weapons.Add(type);
			_notShownWeaponOpenedAnimation.Add(type);
			SaveInventory();
			OnWeaponStateChanged?.Invoke();
		}

		public void UpdateLastDailyRewardDate(string date)
		{
			Debug.Log($"updating date: {date}");
			LastDailyRewardDate = date;
			SaveInventory();
		}

		/// <summary>
		/// Replaces the whole state with the InventorySave that SaveController reads from local
		/// storage, clears the pending weapon animations, and marks both records dirty so the next
		/// Saver pass uploads them.
		/// </summary>
		public async Task LoadOldData()
		{
			Chest.Modified -= SaveInventory;
			var newModel = await SaveController.Load<InventorySave>(SaveType.Inventory);
			_openedClothes = newModel.OpenedClothes;
			_closedClothes = newModel.ClosedClothes;
			_allClothes = _openedClothes.Union(_closedClothes).ToList();
			_weapons = newModel.Weapons;
			_notShownWeaponOpenedAnimation = new List<PlayerItemType>();
			Chest = newModel.Chest;
			LastDailyRewardDate = newModel.LastDailyRewardDate;
			_tickets = newModel.Tickets;
			_keys = newModel.Keys;
			Chest.Modified += SaveInventory;
			SaveInventory();
			SaveClothes();
		}

		/// <summary>
		/// For each cloth type from Hat through Legs, this may add one purchased, opened item whose
		/// id is not already in actualCostume.
		/// </summary>
		public List<int> RandomCostume(List<int> actualCostume)
		{
			var costume = new List<int>();
			for (var type = ClothType.Hat; type <= ClothType.Legs; type++)
			{
				AddRandomCloth(type, _openedClothes, costume, actualCostume);
			}
			return costume;
		}

		private void AddRandomCloth(ClothType type, List<ClothModel> from, List<int> costume, List<int> list)
		{
			var cloths = from.Where(cloth => cloth.Type == type && !list.Contains(cloth.Id) && cloth.IsPurchased).ToList();
			// The integer Random.Range excludes its maximum, so the result is -1 to Count-1, and
			// -1 leaves that slot empty. With 3 candidates, each of the 4 outcomes is equally
			// likely; with 0 candidates the result is always -1.
			var index = Random.Range(-1, cloths.Count);
			if (index != -1)
			{
				costume.Add(cloths[index].Id);
			}
		}

		public void UnblockCloth(ClothModel cloth)
		{
			// An already opened cloth is left alone. A newly opened one is flagged for its
			// animation but is not marked purchased.
			if (!_openedClothes.Contains(cloth))
			{
				_openedClothes.Add(cloth);
				cloth.NeedShowOpenAnimation = true;
				_closedClothes.Remove(cloth);
				SaveClothes();
				OnClothStateChanged?.Invoke();
			}
		}

		public void OnOpenAnimationShown(ClothModel cloth)
		{
			cloth.NeedShowOpenAnimation = false;
			SaveClothes();
			OnClothStateChanged?.Invoke();
		}

		/// <summary>
		/// Purchasing only sets the flag; the cloth stays in whichever list it is in.
		/// </summary>
		public void PurchaseCloth(ClothModel cloth)
		{
			cloth.IsPurchased = true;
			SaveClothes();
			OnClothStateChanged?.Invoke();
		}

		/// <summary>
		/// Only sets a flag; the Saver coroutine does the actual write.
		/// </summary>
		private void SaveClothes() { _needSaveClothes = true; }

		private void SaveInventory() { _needSaveInventory = true; }

		/// <summary>
		/// A closed item is moved to opened and marked purchased, without the animation flag or an
		/// event. An opened but unpurchased item is only marked purchased. An unknown id changes
		/// nothing.
		/// </summary>
		public void GiveClothToPlayer(int id)
		{
			var model = _closedClothes.Find(x => x.Id == id);
			if (model != null)
			{
				_closedClothes.Remove(model);
				model.IsPurchased = true;
				_openedClothes.Add(model);
				SaveClothes();
			}
			else
			{
				model = _openedClothes.Find(x => x.Id == id);
				if (model != null)
				{
					if (!model.IsPurchased)
					{
						model.IsPurchased = true;
						SaveClothes();
					}
				}
			}
		}
		
		
		private IEnumerator Saver()
		{
			// The first frame is skipped before the polling loop starts.
			yield return null;
			while (true)
			{
				if (_needSaveInventory)
				{
					var modelForPlayFab = new PlayFabInventorySave(_weapons, _notShownWeaponOpenedAnimation, Chest, LastDailyRewardDate, _keys, Tickets);
					GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateData(INVENTORY, JsonConvert.SerializeObject(modelForPlayFab));
				}
				// Each flag is cleared after its check whether or not a write happened, so a
				// change in a later frame raises it again.
				_needSaveInventory = false;
				if (_needSaveClothes)
				{
					var modelForPlayFab = new ClothesSave(_openedClothes, _closedClothes);
					GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateData(CLOTHES, JsonConvert.SerializeObject(modelForPlayFab));
				}
				_needSaveClothes = false;
				yield return null;
			}
		}
		

		/// <summary>
		/// Bots draw from every cloth, opened or not, with the same rule where -1 leaves the slot
		/// empty.
		/// </summary>
		public int[] GenerateCostumeForBot()
		{
			var list = new List<int>();
			for (var type = ClothType.Hat; type <= ClothType.Legs; type++)
			{
				var cloths = _allClothes.Where(cloth => cloth.Type == type).ToList();
				var index = Random.Range(-1, cloths.Count);
				if (index != -1)
				{
					list.Add(cloths[index].Id);
				}
			}
			return list.ToArray();
		}

		public void UnblockAll()
		{
			// Iterates over a copy, because UnblockCloth removes items from _closedClothes.
			var cloths = _closedClothes.ToList();
			cloths.ForEach(UnblockCloth);
		}

		public void RemoveDefaultClothes(List<int> costume)
		{
			// Default items that are not in the given costume are taken out of the opened list by
			// Id. They are not added back to closed, so they remain only in _allClothes.
			var toRemove = _openedClothes.Where(cloth => cloth.IsDefault && !costume.Contains(cloth.Id)).ToList();
			_openedClothes.RemoveAll(model => toRemove.Any(clothModel => clothModel.Id == model.Id));
			SaveClothes();
		}

		public void SpendTicket(CurrencyItemType source, string itemId = "_")
		{
			// Mathf.Max keeps the count at 0, so spending at zero leaves 0 and, with no change,
			// triggers no event or save.
			Tickets = Mathf.Max(0, Tickets - 1);
			An.SpendTickets(1, source, itemId);
		}

		public void AddTicket(CurrencyItemType source, string itemId = "_")
		{
			Tickets++;
			An.GetTickets(1, source, itemId);
		}

		public void AddTickets(int amount, CurrencyItemType source, string itemId = "_")
		{
			// Amounts of zero or less are ignored.
			if (amount > 0)
			{
				Tickets += amount;
				An.GetTickets(amount, source, itemId);
			}
		}

		public void AddKeys(int amount, CurrencyItemType source)
		{
			// The amount is not checked here, unlike AddTickets.
			Keys += amount;
			An.GetKeys(amount, source);
		}
		
		public void RemoveKey(CurrencyItemType source)
		{
			Keys--;
			An.SpendKeys(1, source);
		}
	}
}
