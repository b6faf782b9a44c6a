/*
 * Keeps a local list of the player's PlayFab friends in step with the server and tells listeners
 * about changes through events. Both refresh methods fetch the list, including Facebook friends,
 * and rebuild it. Entries with no username are deleted on the server and skipped. Each remaining
 * entry is initialised, then loaded is set and OnLoaded fires. Adding and removing friends send
 * PlayFab requests and update the local list without waiting for the server's reply.
 */
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DeadlyRun.Utils;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace DeadlyRun.PlayFabIntegration
{
    public class PlayFabFriendsList : GameGlobalMonoBehaviour<PlayFabFriendsList>
    {
        public List<PlayFabFriend> Friends
        {
            get { return friends; }
            private set {

                // When both lists hold equal items in order, nothing is replaced and
                // FriendsListUpdated does not fire; two empty lists count as equal.
                if (friends.SequenceEqual(value)) return;

                friends = value;
                Debug.Log(string.Format("Friends count = {0}", friends.Count));
                FriendsListUpdated(friends);
            }
        }

        private List<PlayFabFriend> friends = new List<PlayFabFriend>();
        /// <summary>
        /// Starting with an empty handler lets the setter raise this event with no null check.
        /// </summary>
        public event System.Action<List<PlayFabFriend>> FriendsListUpdated = a => { };
        public event System.Action<PlayFabFriend> OnFriendAdded;
        public event System.Action<string> OnFriendRemoved;
        public event System.Action<string> OnFriendInviteDenial = a => { };
        public event System.Action OnLoaded;

        public bool loaded { get; private set; }

        public void UpdateFriendsList()
        {
	        loaded = false;
            // Once cleared, assigning an empty list in the callback matches it, so entries are
            // added to this same list instance.
            friends.Clear();

            var request = new GetFriendsListRequest {IncludeFacebookFriends = true};

            PlayFabClientAPI.GetFriendsList(request, async result =>
            {
                Friends = new List<PlayFabFriend>();

                foreach (var info in result.Friends)
                {
                    if (info.Username == null)
                    {
                        RemoveFriend(info.FriendPlayFabId);
                        continue;
                    }

                    var friend = new PlayFabFriend(info);
                    // Entries are initialised one at a time, in server order, before the next is
                    // built.
                    await friend.InitAsync();

                    Friends.Add(friend);
                }

                loaded = true;
                OnLoaded?.Invoke();

            }, error =>
            {

            });
        }

        /// <summary>
        /// Wraps the callback request in a task: success returns the rebuilt list, and failure
        /// throws an exception carrying PlayFab's error message.
        /// </summary>
        public async Task<List<PlayFabFriend>> AsyncUpdateFriendsList()
        {
            var tcs = new TaskCompletionSource<List<PlayFabFriend>>();
            var request = new GetFriendsListRequest { IncludeFacebookFriends = true };

            PlayFabClientAPI.GetFriendsList(request, result =>
            {
	            Friends = new List<PlayFabFriend>();

	            foreach (var info in result.Friends)
	            {
		            if (info.Username == null)
		            {
			            RemoveFriend(info.FriendPlayFabId);
			            continue;
		            }

		            var friend = new PlayFabFriend(info);
		            friend.Init();

		            Friends.Add(friend);
	            }

	            loaded = true;
	            OnLoaded?.Invoke();

	            tcs.SetResult(Friends);
            }, error =>
			{
				tcs.SetException(new System.Exception(error.ErrorMessage));
			});

            return await tcs.Task;
        }

        /// <summary>
        /// Only relays the id to OnFriendInviteDenial listeners.
        /// </summary>
        public void FriendInviteDenial(string friendId)
        {
            OnFriendInviteDenial?.Invoke(friendId);
        }

        public void AddFriend(string friendId)
        {
            var request = new AddFriendRequest { FriendPlayFabId = friendId };
            PlayFabClientAPI.AddFriend(request, async result =>
            {
                Debug.Log(string.Format("Add friend {0} success", friendId));
                // Finds the first entry with this id, which is the placeholder added below.
                var friend = GetFriend(friendId);
                await friend.InitAsync();
                OnFriendAdded?.Invoke(friend);

            }, error =>
            {
                Debug.LogError(error.ErrorMessage);
            });

            // Added as soon as the request is sent, before the server replies.
            friends.Add(new PlayFabFriend(friendId));
        }

        void RemoveFriend(string friendId)
        {
            var request = new RemoveFriendRequest {FriendPlayFabId = friendId};
            PlayFabClientAPI.RemoveFriend(request, result =>
            {
                Debug.Log("Remove friend success");
            }, error =>
            {
                Debug.LogError(error.ErrorMessage);
            });

            // Fires right after the request is sent, whatever the server answers.
            OnFriendRemoved?.Invoke(friendId);
        }

        public void RemoveFriend(PlayFabFriend playFabFriend)
        {
            // Removed locally first, then on the server.
            Friends.Remove(playFabFriend);
            RemoveFriend(playFabFriend.PlayFabId);
        }

        public PlayFabFriend GetFriend(string PlayFabId)
        {
            // Returns null when no friend has this id.
            return friends.Find(x => x.PlayFabId == PlayFabId);
        }

        public void CheckOnline()
        {
            Friends.ForEach(x=>x.CheckOnline());
        }

        [UsedImplicitly]
        void OnDestroy()
        {
        }
    }
}
