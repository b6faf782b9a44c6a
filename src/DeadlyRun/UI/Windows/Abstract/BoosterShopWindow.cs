/*
 * Builds one booster cell per entry in a list and re-raises each cell's purchase as this window's
 * BoosterBought event, so listeners subscribe once to the window rather than to every cell.
 */
using System;
using System.Collections.Generic;
using DeadlyRun.Core.Players.Boosters;
using DeadlyRun.Game.Players.Store;
using DeadlyRun.UI.Windows.InventoryWindow;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Abstract
{
	public class BoosterShopWindow : Window
	{
		/// <summary>
		/// Starts with a no-op handler, so raising the event works even with no subscribers.
		/// </summary>
		public event Action<BoosterType> BoosterBought = a => { };

		[SerializeField, EditorAssigned] private BoosterShopItemCell itemPrefab;
		[EditorAssigned, SerializeField] private Transform cellsParent;

		public void Init(List<Tuple<BoosterType, int>> items)
		{
			foreach (var shopItem in items)
			{
				var clone  = Instantiate(itemPrefab);
				clone.transform.SetParent(cellsParent, false);
				clone.transform.localScale = Vector3.one;
				// First is the booster type; Second is the amount the player currently holds,
				// shown on the cell.
				clone.Init(this, shopItem.First, shopItem.Second);
				clone.Bought += ShopItemOnBought;
			}
		}

		private void ShopItemOnBought(BoosterType boosterType)
		{
			BoosterBought(boosterType);
		}
	}
}
