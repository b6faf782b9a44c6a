/*
 * Popup that unlocks a weapon slot either by purchase or by a rewarded video. The callback given
 * to Init runs after a successful purchase or a fully watched video, and then the popup closes.
 */
using System;
using DeadlyRun.Core.Players;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.Tools.Ads;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine.Advertisements;

namespace DeadlyRun.UI.Windows.Abstract
{
	public class UnlockWeaponSlotPopUp : Window
	{
		private Action callback;

		public void Init(Action callback)
		{
			this.callback = callback;
		}

		[UsedImplicitly]
		public void OnBuyClick()
		{
			// A failed purchase leaves the popup open and skips the callback.
			if (Profile.Wallet.BuyWeaponSlot() == BuyResult.Successfull)
			{
				callback?.Invoke();
				OnOutsideClick();
			}
		}

		public override void OnOutsideClick()
		{
			base.OnOutsideClick();
			Close();
		}

		[UsedImplicitly]
		public void WatchAd()
		{
			// With no video available, the popup closes and a Closed handler asks the state
			// machine to show the no-ads popup.
			if (!AdController.Video.IsAvailable)
			{
				OnOutsideClick();
				Closed += () =>
					GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.ShowNoAdsPopUp();
				return;
			}

			AdController.Video.Show(result =>
			{
				// A skipped or failed video leaves the popup open and skips the callback.
				if (result == ShowResult.Finished)
				{
					callback?.Invoke();
					OnOutsideClick();
				}
			}, "adWeaponSlot");
		}
	}
}
