/*
 * Sets up the per-racer add-friend button. Init decides whether the button is visible and what
 * Confirm will do, while OnClick only shows the confirmation button.
 */
using System;
using DeadlyRun.Core.Players;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI
{
	public class AddToFriendsInRaceButton : MonoBehaviour
	{
		[SerializeField] private HidingButton addButton;

		public Action clickHandler { get; private set; }
		
		public void Init(PlayFabFriend user)
		{
			// With friends disabled by the tutorial, this call leaves clickHandler unchanged.
			if (!Profile.Tutorial.IsFriendsEnabled)
			{
				gameObject.SetActive(false);
				return;
			}

			if (user == null)
			{
				clickHandler = () => { gameObject.SetActive(false); };
				return;
			}

			// The local player's own entry and existing friends are hidden, but they still get the
			// handler below.
			if (user.PlayFabId == GameGlobalMonoBehaviour<PlayFabManager>.Instance.PlayFabId || GameGlobalMonoBehaviour<PlayFabFriendsList>.Instance.GetFriend(user.PlayFabId) != null)
			{
				gameObject.SetActive(false);
			}

			// Hides the button before the request is awaited, so the player can't send it twice.
			clickHandler = async () => { gameObject.SetActive(false); await user.SendAddToFriendsRequest(); };
		}

		public void OnClick()
		{
			addButton.Show();
		}

		public void Confirm()
		{
			clickHandler?.Invoke();
		}
	}
}
