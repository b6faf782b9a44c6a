/*
 * Shows a single booster for sale and buys it on click. Init fills in the texts and attaches the
 * booster's view. OnClick charges the wallet, refreshes the owned count with a punch animation,
 * and raises Bought, which the owning BoosterShopWindow forwards.
 */
using System;
using System.Collections.Generic;
using DeadlyRun.Core.Players.Boosters;
using static DeadlyRun.Core.Players.Profile;
using DeadlyRun.Data;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.UI.Windows.Abstract;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.InventoryWindow
{
	public class BoosterShopItemCell : MonoBehaviour
	{
		/// <summary>
		/// Starts with a no-op handler, so raising it is safe before the window subscribes.
		/// </summary>
		public event Action<BoosterType> Bought = a => { };

		[EditorAssigned, SerializeField] protected Text amount;
		[EditorAssigned, SerializeField] private Vector3 boosterIconOffset;
		[SerializeField, EditorAssigned] protected List<Image> boosterIcons;
		private BoosterType boosterType;
		[SerializeField, EditorAssigned] protected Text currentAmount;
		[EditorAssigned, SerializeField] protected Text label;
		[SerializeField, EditorAssigned] protected Text price;
		protected BoosterShopWindow window;

		public virtual void Init(BoosterShopWindow window, BoosterType boosterType, int currentAmount)
		{
			try
			{
				this.boosterType = boosterType;
				this.window = window;
				// Each purchase sells exactly one booster.
				amount.text = 1.ToString();
				label.text = Boostery.GetBoosterName(boosterType).Localize();
				price.text = GameValues.PerkCost().ToString();
				this.currentAmount.text = currentAmount.ToString();

				var potionView = Icons.GetBoosterView(boosterType);
				potionView.transform.SetParent(transform, false);
				potionView.transform.localPosition = boosterIconOffset;
				potionView.transform.localScale = Vector3.one * 2f;
				// Sibling index 1 draws the icon after the first child and beneath all later
				// siblings.
				potionView.transform.SetSiblingIndex(1);
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
		}

		public virtual void OnClick()
		{
			var result = Core.Players.Profile.Wallet.BuyBooster(boosterType);
			// Any result other than Successfull leaves the display unchanged and raises no event.
			if (result != BuyResult.Successfull) return;
			currentAmount.text = Core.Players.Profile.Inventory.Chest.GetBoosterAmounts(boosterType)
				.ToString();
			// Completing the running tween first restores the original scale, so repeated clicks
			// don't stack punches.
			currentAmount.transform.DOKill(true);
			currentAmount.transform.DOPunchScale(Vector3.one * 1.5f, .3f, 2, 1f);

			Bought(boosterType);
		}
	}
}
