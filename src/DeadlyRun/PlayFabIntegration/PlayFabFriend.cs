/*
 * Holds what the local client knows about another player: identity, display name, costume,
 * experience, optional Facebook avatar, online and lobby state, and pending race or friend
 * invites. Profile data comes from a PlayFab GetPlayerCombinedInfo call. That call is made by Init
 * or InitAsync on an existing instance, or by the static Find, which first checks the friends list
 * and otherwise resolves the username to a PlayFab ID. A successful load funnels into the
 * parameter-rich Init, which sets Loaded, may start the avatar download, queries online status and
 * raises OnLoaded. Each invite method sets its flag before sending, so repeated calls send once.
 */
#define ANALYTICS

using PlayFab;
using PlayFab.ClientModels;
using DeadlyRun.Configs;
using DeadlyRun.Core.Players;
using DeadlyRun.Game.Players.Clothes;
using DeadlyRun.Utils;
using Analytics;
using DeadlyRun.PlayFabIntegration.PlayFabMessaging;
using Utils;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace DeadlyRun.PlayFabIntegration
{
	public class PlayFabFriend
	{
		public CostumeSave Costume;
		private string FbUserId;
		private bool useFbAvatar;
		/// <summary>
		/// Created on the first CheckOnline and reused by later checks.
		/// </summary>
		private CloudCommands.CheckOnlineCommand checkOnlineCommand;
		/// <summary>
		/// Delayed call that clears InvitedToRace after the invite window; it is killed when the
		/// player joins the lobby.
		/// </summary>
		private DG.Tweening.Tween inviteToRaceTween;

		#region Properties
		public readonly string PlayFabId;
		public string Username { get; private set; }
		/// <summary>
		/// Username is null after the PlayFabId-only constructor until a load sets it.
		/// </summary>
		public bool IsMe => this.Username == Profile.Data.Username;
		public uint ID { get; private set; }
		public bool Online { get; private set; }
		public event Action<bool> OnOnlineStateChanged;
		public int Experience { get; private set; }
		public Texture2D fbAvatar { get; private set; }
		public event Action OnConnectedToLobby;
		public event Action OnDisconnectedFromLobby;
		public bool InLobby { get; private set; }
		public void DisconnectedFromLobbyAction()
		{
			// Only a real change of state raises the event, so repeated disconnect notices are
			// ignored.
			if (InLobby)
			{
				InLobby = false;
				OnDisconnectedFromLobby?.Invoke();
			}
		}
		public void ConnectedFromLobbyAction()
		{
			if (!InLobby)
			{
				InLobby = true;
				// Joining the lobby ends any pending race invite and kills its timeout, so
				// OnRaceInviteRestore does not fire for it.
				InvitedToRace = false;
				this.inviteToRaceTween?.Kill();
				OnConnectedToLobby?.Invoke();
			}
		}
		public void CheckOnline()
		{
			if (checkOnlineCommand == null)
			{
				checkOnlineCommand = new CloudCommands.CheckOnlineCommand(PlayFabId);
			}
			checkOnlineCommand.Execute(x =>
			{
				// Online starts false, so a first result of false raises nothing; only changes
				// reach listeners.
				if (x != Online)
				{
					Online = x;
					OnOnlineStateChanged?.Invoke(Online);
				}
			});
		}

		private IEnumerator LoadUserImage()
		{
			string url = $"https://graph.facebook.com/{FbUserId}/picture?type=large";

			var www = new WWW(url);

			// fbAvatar stays null until the download finishes and the image is loaded into this
			// texture.
			var tex = new Texture2D(128, 128, TextureFormat.DXT1, false);

			yield return www;

			www.LoadImageIntoTexture(tex);
			this.fbAvatar = tex;
		}

		public event Action OnLoaded;

		public string DisplayName { get; private set; } = "????";
		public bool Loaded { get; private set; } = false;
		/// <summary>
		/// Shared by Init and InitAsync so only one profile request is in flight per instance.
		/// </summary>
		private bool LoadingNow = false;
		#endregion

		#region Init
		public PlayFabFriend(string PlayFabId)
		{
			this.PlayFabId = PlayFabId;
		}

		public PlayFabFriend(FriendInfo friend)
		{
			Username = friend.Username;
			this.ID = PlayFabDataTools.PlayFabName2UserId(Username);
			this.PlayFabId = friend.FriendPlayFabId;
		}
		public PlayFabFriend(GetPlayerCombinedInfoResult result)
		{
			Username = result.InfoResultPayload.AccountInfo.Username;
			this.ID = PlayFabDataTools.PlayFabName2UserId(Username);
			PlayFabId = result.PlayFabId;
		}

		public void Init()
		{
			// Returns silently if already loaded or loading; no callback or event is raised in
			// that case.
			if (Loaded || LoadingNow)
				return;

			LoadingNow = true;

			PlayFabClientAPI.GetPlayerCombinedInfo(new GetPlayerCombinedInfoRequest()
			{
				PlayFabId = this.PlayFabId,
				InfoRequestParameters = new GetPlayerCombinedInfoRequestParams
				{
					GetUserAccountInfo = true,
					GetUserData = true,
				}
			}, (result) =>
			{
				try
				{
					Init(result.InfoResultPayload.UserData, result.InfoResultPayload.AccountInfo.Username);
					LoadingNow = false;
				}
				catch (KeyNotFoundException)
				{
					Debug.Log("Found old player.");
				}
			},
			(error) =>
			{
				Debug.LogError("Player bot loaded. " + error.ErrorMessage);
				LoadingNow = false;
			});
		}

		/// <summary>
		/// Resolves false when a load is already done or running, on a request error, or when the
		/// data lacks a required key; resolves true after a successful load.
		/// </summary>
		public async Task<bool> InitAsync()
		{
			if (Loaded || LoadingNow)
				return false;

			LoadingNow = true;
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

			PlayFabClientAPI.GetPlayerCombinedInfo(new GetPlayerCombinedInfoRequest()
			{
				PlayFabId = this.PlayFabId,
				InfoRequestParameters = new GetPlayerCombinedInfoRequestParams
				{
					GetUserAccountInfo = true,
					GetUserData = true,
				}
			}, (result) =>
			{
				try
				{
					Init(result.InfoResultPayload.UserData, result.InfoResultPayload.AccountInfo.Username);
					Username = result.InfoResultPayload.AccountInfo.Username;
					this.ID = PlayFabDataTools.PlayFabName2UserId(Username);
					LoadingNow = false;
					tcs.SetResult(true);
				}
				catch (KeyNotFoundException)
				{
					tcs.SetResult(false);
					UnityEngine.Debug.Log("Found old player.");
				}
			},
			(error) =>
			{
				tcs.SetResult(false);
				LoadingNow = false;
			});

			return await tcs.Task;
		}

		public void Init(string displayName, int head, int jaw, int color, IDictionary<ClothType, int> clothes, string fbId, bool useFbAvatar, int experience, string username)
		{
			this.DisplayName = displayName;
			this.Username = username;
			this.ID = PlayFabDataTools.PlayFabName2UserId(Username);

			Costume = new CostumeSave(clothes, head, jaw, color);
			Debug.Log("Friend data loaded.");

			// Set before the avatar download, online check and OnLoaded, so handlers of OnLoaded
			// already see Loaded as true.
			Loaded = true;

			FbUserId = fbId;
			this.useFbAvatar = useFbAvatar;

			// "-" is the default the dictionary overload passes when FacebookId is absent, so it
			// marks a player with no Facebook ID, like null or empty.
			if (!string.IsNullOrEmpty(FbUserId) && FbUserId != "-" && this.useFbAvatar)
			{
				Coroutiner.StartGlobalCoroutine(LoadUserImage());
			}

			this.Experience = experience;

			// The online result arrives later through OnOnlineStateChanged, not before OnLoaded.
			CheckOnline();
			OnLoaded?.Invoke();
		}

		public void Init(Dictionary<string, UserDataRecord> data, string username)
		{
			// Missing keys fall back to an empty display name, index 0 for head, jaw and colour, a
			// clothes string with every category empty, "-" for the Facebook ID, avatar shown, and
			// 0 experience.
			Init(
			PlayFabDataTools.GetValue(data, "DisplayName", ""),
			PlayFabDataTools.GetValue(data, DeadlyRun.Game.Players.Clothes.PlayerCostume.HEAD_INDEX, 0),
			PlayFabDataTools.GetValue(data, DeadlyRun.Game.Players.Clothes.PlayerCostume.JAW_INDEX, 0),
			PlayFabDataTools.GetValue(data, DeadlyRun.Game.Players.Clothes.PlayerCostume.ZOMBIE_COLOR, 0),
			Game.Players.Clothes.PlayerCostume.ClothesFromString(PlayFabDataTools.GetValue(data, DeadlyRun.Game.Players.Clothes.PlayerCostume.CLOSES, "Hats:; Tops:; Pants:; Shoeses:; Gloves:")),
			PlayFabDataTools.GetValue(data, "FacebookId", "-"),
			PlayFabDataTools.GetValue(data, "ShowFacebookAvatar", true),
			PlayFabDataTools.GetValue(data, "experience", 0),
			username);
		}
		#endregion

		#region Find User
		/// <summary>
		/// Returns the matching friend already in the friends list without any request. Otherwise
		/// it looks up the PlayFab ID by username, then loads the full profile into a new instance.
		/// It yields null when the account is not found, the request fails or the data lacks a
		/// required key.
		/// </summary>
		public static async Task<PlayFabFriend> Find(uint userID)
		{
			TaskCompletionSource<PlayFabFriend> tcs = new TaskCompletionSource<PlayFabFriend>();

			PlayFabFriend friend = null;
			string name = PlayFabDataTools.UserId2PlayFabName(userID);


			friend = GameGlobalMonoBehaviour<PlayFabFriendsList>.Instance.Friends.Find(x => x.Username == name);

			if (friend != null)
			{
				tcs.SetResult(friend);
				return await tcs.Task;
			}

			string playfabId = await GetPlayFabId(name);

			// GetPlayFabId returns an empty string on any lookup error, which lands here.
			if (string.IsNullOrEmpty(playfabId))
			{
				tcs.SetResult(null);
			}
			else
			{
				PlayFabClientAPI.GetPlayerCombinedInfo(new GetPlayerCombinedInfoRequest()
				{
					PlayFabId = playfabId,
					InfoRequestParameters = new GetPlayerCombinedInfoRequestParams
					{
						GetUserAccountInfo = true,
						GetUserData = true,
					}
				}, (result) =>
				{
					try
					{
						friend = new PlayFabFriend(result);
						friend.Init(result.InfoResultPayload.UserData, result.InfoResultPayload.AccountInfo.Username);

						friend.InvitedToFriend = false;

						string messages = PlayFabDataTools.GetValue(result.InfoResultPayload.UserData, "incomingMessages", string.Empty);
						if (!string.IsNullOrEmpty(messages))
						{
							// Marks a request as already pending when the target's
							// incomingMessages holds the local player's PlayFab ID plus
							// "-AddToFriend"; for local ID "ABC" it looks for "ABC-AddToFriend".
							friend.InvitedToFriend = messages.Contains(GameGlobalMonoBehaviour<PlayFabManager>.Instance.PlayFabId + "-AddToFriend");
						}

						// When this same player is later added to the friends list, the pending
						// request is reported as succeeded through OnInviteToFriendUpdated(true).
						GameGlobalMonoBehaviour<PlayFabFriendsList>.Instance.OnFriendAdded += (playFabFriend) =>
						{
							if (friend.PlayFabId == playFabFriend.PlayFabId)
							{
								friend.OnInviteToFriendUpdated(true);
							}
						};
						tcs.SetResult(friend);
					}
					catch (KeyNotFoundException)
					{
						tcs.SetResult(null);
						Debug.Log("Found old player.");
					}
				},
				(error) =>
				{
					tcs.SetResult(null);
				});
			}

			return await tcs.Task;
		}

		/// <summary>
		/// Maps a username to its PlayFab ID via GetAccountInfo, resolving to an empty string
		/// instead of failing on error.
		/// </summary>
		private static async Task<string> GetPlayFabId(string username)
		{
			TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

			PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest()
			{
				Username = username,
			},
			(result) =>
			{
				tcs.SetResult(result.AccountInfo.PlayFabId);
			},
			(error) =>
			{
				tcs.SetResult(string.Empty);
			});

			return await tcs.Task;
		}
		#endregion

		#region Race Invite
		public bool InvitedToRace { get; private set; }
		public bool InvitedToFriend { get; private set; }

		public event Action OnRaceInviteRestore;
		public event Action OnRemoved;
		public event Action<bool> OnFriendsInvateUpdated;

		/// <summary>
		/// The flag and the 20-second reset are set before the message is awaited, so a second call
		/// during the window sends nothing.
		/// </summary>
		public async Task InviteToRace()
		{
			if (InvitedToRace == false)
			{
				InvitedToRace = true;
				this.inviteToRaceTween = DG.Tweening.DOVirtual.DelayedCall(20, InviteToRaceReset);
				await PlayFabMessage.Send(MessageType.RaceInvite, this.PlayFabId);
			}
		}
		/// <summary>
		/// Checks the flag so a reset after the lobby has already cleared the invite raises no
		/// event.
		/// </summary>
		private void InviteToRaceReset()
		{
			if (InvitedToRace)
			{
				InvitedToRace = false;
				OnRaceInviteRestore?.Invoke();
			}
		}
		#endregion

		public async Task SendAddToFriendsRequest()
		{
			// Stays true until OnInviteToFriendUpdated clears it, blocking duplicate requests
			// meanwhile.
			if (InvitedToFriend == false)
			{
				InvitedToFriend = true;
				await PlayFabMessage.Send(MessageType.AddToFriend, this.PlayFabId);
			}
		}
		public async Task SendRemoveFriendRequest()
		{
			// The friend is removed locally and OnRemoved fires before the message is sent, so the
			// list updates even if sending fails.
			RemoveLocal();
			An.FriendRemoved();
			await PlayFabMessage.Send(PlayFabMessaging.MessageType.RemoveFriend, this.PlayFabId);
		}
		public void RemoveLocal()
		{
			GameGlobalMonoBehaviour<PlayFabFriendsList>.Instance.RemoveFriend(this);
			OnRemoved?.Invoke();
		}

		/// <summary>
		/// Clears the pending flag so a new request can be sent, and passes the outcome to
		/// listeners.
		/// </summary>
		public void OnInviteToFriendUpdated(bool success)
		{
			InvitedToFriend = false;
			OnFriendsInvateUpdated?.Invoke(success);
		}
	}
}
