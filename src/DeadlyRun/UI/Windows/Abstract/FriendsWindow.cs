/*
 * Runs the friends screen. It waits for the PlayFab friends list to load, then builds one
 * FriendPanel per friend, with online friends ahead of offline ones, and keeps that order as
 * friends are added or removed or change online state. Init subscribes to the friend-list events
 * and Unsubscribe removes them; Restore calls Unsubscribe before Init so the handlers are not
 * registered twice. A search mode hides the list, looks up a player by numeric id and shows the
 * result in the foundingFriend panel. The screen also connects the own lobby in Init, disconnects
 * it on back, and polls online state every 15 seconds.
 */
#define ANALYTICS

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using DeadlyRun.Core.Players;
using JetBrains.Annotations;
using UI.Windows.Friends;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.PlayFabIntegration.Lobby;
using DeadlyRun.Utils;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 618

namespace DeadlyRun.UI.Windows.Abstract
{
	public class FriendsWindow : FacebookWindow
	{
		[SerializeField]
		private FriendPanel friendPanel;

		[SerializeField]
		private Transform container;

		[SerializeField]
		private ScrollRectEnsureVisible scrollRectEnsureVisible;

		[SerializeField]
		private InputField inputField;

		[SerializeField]
		private GameObject fbConnectButton;

		[SerializeField]
		private GameObject fbInviteButton;

		[SerializeField]
		private GameObject noFritendsText;

		[SerializeField]
		private GameObject notFoundText;

		[SerializeField]
		private GameObject loading;

		[SerializeField]
		private GameObject friendsContent;

		[SerializeField]
		private FriendPanel foundingFriend;

		[SerializeField]
		private GameObject findButton;

		[SerializeField]
		private GameObject closeFiningButton;

		[SerializeField]
		private List<FriendPanel> friendPanels = new List<FriendPanel>();

		/// <summary>
		/// True while a Find lookup is pending; ReturnToFriendList clears it so a result that
		/// arrives late is dropped.
		/// </summary>
		private bool finding;


		public void Init()
		{
		    // Destroys panels left from an earlier Init so that Restore rebuilds the list from
		    // scratch.
		    friendPanels?.ForEach(x => Destroy(x.gameObject));
			friendPanels = new List<FriendPanel>();
			// Until the list has loaded, shows the spinner and defers the whole build to the
			// OnLoaded event, which calls Init again.
			if (PlayFabFriendsList.Instance.loaded == false)
			{
				loading.SetActive(true);
				PlayFabFriendsList.Instance.OnLoaded+= Init;
				return;
			}
			loading.SetActive(false);

			// OrderBy on !Online puts online friends (false) before offline ones, and because the
			// sort is stable each group keeps the source order.
			List<PlayFabFriend> sortedFriends = PlayFabFriendsList.Instance.Friends.OrderBy(x=> !x.Online).ToList();

			Utils.GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.SetFriendsWeaponState(false);

		    if (sortedFriends.Count > 0)
		    {
		        foreach (PlayFabFriend friend in sortedFriends)
		        {
		            AddFriendPanel(friend, false);
		        }
		    }
		    else
		    {
		        noFritendsText.SetActive(true);
		    }

		    PlayFabFriendsList.Instance.OnFriendAdded += AddFriendPanel;
			PlayFabFriendsList.Instance.OnFriendRemoved += RemoveFriendPanel;
		    PlayFabFriendsList.Instance.OnFriendInviteDenial += OnFriendInviteDenial;
			PlayFabLobbyController.Instance.Own.Connect();
			fbConnectButton.SetActive(!Profile.Data.FbConected);
			fbInviteButton.SetActive(Profile.Data.FbConected);
			StartCoroutine(OnlineChecking());
		}

	    private void OnFriendInviteDenial(string playFabId)
	    {
	        // Only the search result panel reacts, and only when it shows the player whose invite
	        // was denied.
	        if (foundingFriend.isActiveAndEnabled && foundingFriend.friend.PlayFabId == playFabId)
	        {
	            foundingFriend.friend.OnInviteToFriendUpdated(false);
	        }
	    }

	    [UsedImplicitly]
		public void ShowFriendsInfo()
		{
			Utils.GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.ShowGameModeHintPopUp(RaceType.Friends);
		}

		public void OnlineStateChanged(FriendPanel panel)
		{
			// Keeps the online-first order when one panel's online state flips, moving the panel
			// and its UI sibling together.
			int curPanelIndex = friendPanels.IndexOf(panel);

			if (panel.IsOnline)
			{
				// A panel that comes online directly after an offline one jumps to index 0, e.g.
				// [A on, B off, C off] with C coming online becomes [C, A, B].
				if (curPanelIndex != 0 && !friendPanels[curPanelIndex - 1].IsOnline)
				{
					friendPanels.Remove(panel);
					friendPanels.Insert(0, panel);
					panel.SetSiblingIndex(0);
				}
			}
			else
			{
				// An offline panel already followed by an offline panel sits inside the offline
				// block and stays put.
				if (curPanelIndex < friendPanels.Count - 1 && !friendPanels[curPanelIndex + 1].IsOnline)
				{
					return;
				}

				// Otherwise the panel moves to the first other offline slot; e.g. [A on, B on, C
				// off] with A going offline: A is removed and reinserted at index 2 of [B, C],
				// giving [B, C, A].
				for (int i = 0; i < friendPanels.Count; i++)
				{
					if (friendPanels[i] != panel && !friendPanels[i].IsOnline)
					{
						friendPanels.Remove(panel);
						friendPanels.Insert(i,panel);
						panel.SetSiblingIndex(i);
						break;
					}
				}
			}
		}

		private void AddFriendPanel(PlayFabFriend friend)
		{
			// Compares friend object references, so a repeated add for the same object makes no
			// second panel.
			if (friendPanels.Find(x=>x.friend == friend) == null)
			{
				AddFriendPanel(friend, true);
			}
		}

		private void RemoveFriendPanel(string playFabId)
		{
			FriendPanel found = friendPanels.Find(x => x.friend.PlayFabId == playFabId);

			if (found != null)
			{
				friendPanels.Remove(found);
			}

			if (friendPanels.Count == 0)
			{
				noFritendsText.SetActive(true);
			}
		}

        IEnumerator OnlineChecking()
		{
			while (true)
			{
				PlayFabFriendsList.Instance.CheckOnline();
				// Refreshes online states every 15 seconds for as long as the coroutine runs.
				yield return new WaitForSeconds(15f);
			}
		}

		private void AddFriendPanel(PlayFabFriend friend, bool newFriend = false)
		{

			noFritendsText.SetActive(false);
			GameObject go = Instantiate(friendPanel.gameObject);
			FriendPanel fp = go.GetComponent<FriendPanel>();
			fp.OnOnlineStateChanged += OnlineStateChanged;
			fp.Init(friend, scrollRectEnsureVisible, newFriend);
			go.transform.SetParent(container);
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			if (newFriend)
			{
				// A new online friend goes to index 0; a new offline one goes to the first offline
				// index, or to the end if none is offline, e.g. [A on, B off] plus offline C gives
				// [A, C, B].
				int indexToInsert = 0;
				if (!fp.IsOnline)
				{
					for (indexToInsert = 0; indexToInsert < friendPanels.Count; indexToInsert++)
					{
						if (!friendPanels[indexToInsert].IsOnline)
						{
							break;
						}
					}
				}

				friendPanels.Insert(indexToInsert,fp);
				go.transform.SetSiblingIndex(indexToInsert);
			}
			else
			{
				// Init passes friends already sorted, so appending keeps the online-first order.
				friendPanels.Add(fp);
			}
		}

		protected override void InternalNextAction()
		{
			Utils.GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.SetFriendsWeaponState(true);
		}

		public override void OnBackAction()
		{
			PlayFabLobbyController.Instance.Own.Disconect(PlayFabLobby.DisconectReason.Self);
		}

		public void InviteFbFriends()
		{
			Debug.Log("Facebook Friends inviting.");
			FB.Mobile.AppInvite(new Uri("https://fb.me/YOUR_APP_LINK_ID"),
				new Uri("https://scontent.xx.fbcdn.net/YOUR_INVITE_PREVIEW_IMAGE.png"),
				(IAppInviteResult result) =>
				{
					if (result.Cancelled == false)
					{
						An.FbFriendInvited();
					}
				});
		}

		public void ConnectFb()
		{
			Debug.Log("Facebook connect.");
			Connect();
		}


        [UsedImplicitly]
		private void OnDestroy()
		{
			Unsubscribe();
		}

		public void TextChanged()
		{
			findButton.SetActive(true);
			closeFiningButton.SetActive(false);
		}

		public void ReturnToFriendList()
		{
			finding = false;

			findButton.SetActive(false);
			closeFiningButton.SetActive(true);
			friendsContent.SetActive(true);
		    notFoundText.SetActive(false);
            noFritendsText.SetActive(PlayFabFriendsList.Instance.Friends.Count == 0);
            foundingFriend.gameObject.SetActive(false);
		    loading.SetActive(false);

            inputField.enabled = true;
			inputField.text = string.Empty;
		}

		public async void Find()
		{
			// Empty text, or text that is not an unsigned integer in range, is rejected here.
			uint id;
			if (inputField.text == string.Empty || !uint.TryParse(inputField.text, out id))
			{
				return;
			}

			finding = true;

			findButton.SetActive(false);
			closeFiningButton.SetActive(true);

			inputField.enabled = false;

			ShowLoading();
			var friend = await PlayFabFriend.Find(id);

			// The Unity null check on this catches a window destroyed during the await, and
			// finding being false means ReturnToFriendList ran meanwhile; either way the result is
			// ignored.
			if (finding == false || this == null)
			{
				return;
			}

			finding = false;

			loading.SetActive(false);

			inputField.enabled = true;

			if (friend == null)
			{
				notFoundText.SetActive(true);
				return;
			}

			foundingFriend.gameObject.SetActive(true);
			foundingFriend.Init(friend);
		}

		private void ShowLoading()
		{
			friendsContent.SetActive(false);
			notFoundText.SetActive(false);
            noFritendsText.SetActive(false);
		    foundingFriend.gameObject.SetActive(false);

			loading.SetActive(true);
		}

		public override void OnOldFBAccountConected()
		{
			Utils.GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OldFbAccountLoaded();
		}

		public override void OnSuccess()
		{
			OnBackAction();
		}

		public override void Restore()
		{
			base.Restore();
			// Drops the old subscriptions first, because Init adds them again.
			Unsubscribe();
			Show();
			Init();
		}

	    private void Unsubscribe()
	    {
	        PlayFabFriendsList.Instance.OnLoaded -= Init;
            PlayFabFriendsList.Instance.OnFriendAdded -= AddFriendPanel;
            PlayFabFriendsList.Instance.OnFriendInviteDenial -= OnFriendInviteDenial;
            PlayFabFriendsList.Instance.OnFriendRemoved -= RemoveFriendPanel;
        }
	}
}
