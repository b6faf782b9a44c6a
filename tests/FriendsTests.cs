using System;
using System.Globalization;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.Players;
using DeadlyRun.PlayFabIntegration.PlayFabMessaging;
using PlayFab;
using FriendPanel = UI.Windows.Friends.FriendPanel;
using MessagePanel = UI.Windows.Messages.MessagePanel;
using Object = UnityEngine.Object;

namespace DeadlyRun.Tests
{
    /// <summary>
    /// Friends, messages, the friends lobby and race, and Facebook, with a second
    /// player ("Bob") made and played on the PlayFab stand-in.
    /// </summary>
    public class FriendsTests : GameTest
    {
        /// <summary>
        /// These are set inside the Start setup, so they hold the player's and Bob's ids only after
        /// Start has run.
        /// </summary>
        private string me;
        private (string PlayFabId, string Username, uint Uid) bob;

        private static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
        private static bool Shown<T>() where T : Object => Find<T>() != null;
        /// <summary>
        /// Follows a slash path under the root. A missing path gives null from Find, so .gameObject
        /// throws rather than returning null.
        /// </summary>
        private static GameObject At(Component root, string path) => root.transform.Find(path).gameObject;
        private static string Text(Component root, string path) => At(root, path).GetComponent<Text>().text;
        /// <summary>
        /// Fails the test unless the condition holds within the given seconds of frames, 10 by
        /// default.
        /// </summary>
        private static void Wait(Func<bool> condition, float seconds = 10) => Assert.True(EngineLoop.RunUntil(condition, seconds));

        /// <summary>
        /// A player past the tutorials at level 3 or more (friends open) and Bob, made on the
        /// stand-in (a friend of the player when asked), then a new start of the game up to the
        /// menu with its messages loaded.
        /// </summary>
        private void Start(bool friends = false, bool loaded = true)
        {
            StartAgain(() =>
            {
                // Clears the UI tutorial, adds 1000 race experience, marks the level-up reward as
                // taken, and stores the PlayFab clock's date as the last daily reward date.
                Profile.Tutorial.CompleteUITutorial();
                Profile.Level.AddExp(1000, Analytics.CurrencyItemType.Race);
                _ = Profile.Level.SetRewardedForLevelUp(true);
                Profile.Inventory.UpdateLastDailyRewardDate(PlayFabTime.Date.Date.ToString(CultureInfo.InvariantCulture));
                me = PlayFabManager.Instance.PlayFabId;
                bob = PlayFabTitle.CreatePlayer("Bob");
                PlayFabTitle.SetFriends(me, bob.PlayFabId, friends);
                PlayFabTitle.Ping(bob.PlayFabId);
            });
            // With loaded false the wait ends at the menu alone, so a test can act before the
            // incoming messages have arrived.
            Wait(() => In("MenuScreenState") && (PlayFabListeningController.Incoming.IncomingMessagesLoaded || !loaded), 30);
        }

        private static FriendsWindow OpenFriends()
        {
            Do("click Friends");
            Wait(() => In("PlayWithFriendsState") && Shown<FriendsWindow>());
            // One more second of frames after the window shows, before it is handed back.
            EngineLoop.RunFor(1);
            return Find<FriendsWindow>();
        }

        /// <summary>
        /// Counts only lobby places taken by a player, so with the host and Bob the count is 2.
        /// </summary>
        private static FriendZombie[] Zombies => Object.FindObjectsOfType<FriendZombie>().Where(z => !z.IsFree).ToArray();

        [Fact]
        public void APlayerFoundByItsNumberAndAddedShowsInTheListWithItsOnlineStateOnceItAccepts()
        {
            Start();
            var window = OpenFriends();
            // The search uses Bob's numeric Uid, the same number the friend panel later shows
            // after "id: ".
            Do("type Find/Input " + bob.Uid);
            Do("click FindButton");
            Wait(() => At(window, "Found").activeSelf);
            Assert.Equal("Bob", Text(window, "Found/Name"));

            Do("click AddToFriends");
            // Answer is polled until it reports an AddToFriend answer from the player to Bob.
            Wait(() => PlayFabTitle.Answer(bob.PlayFabId, me, "AddToFriend"));
            FriendPanel panel = null;
            // Passing true lets an inactive panel count too.
            Wait(() => (panel = At(window, "Friends/Container").GetComponentInChildren<FriendPanel>(true)) != null);
            Do("click Find/CloseButton");
            Assert.Equal("Bob", Text(panel, "Name"));
            Assert.Equal("id: " + bob.Uid, Text(panel, "Id"));
            Wait(() => At(panel, "Online").activeSelf && !At(panel, "Offline").activeSelf);
            Assert.Equal(new[] { bob.PlayFabId }, PlayFabTitle.GetFriends(me));
            Assert.Equal(new[] { me }, PlayFabTitle.GetFriends(bob.PlayFabId));
        }

        [Fact]
        public void RemovingAFriendRemovesItOnBothSides()
        {
            Start(friends: true);
            OpenFriends();
            Do("click FriendPanel(Clone)");
            Do("click Remove");
            Wait(() => PlayFabTitle.Answer(bob.PlayFabId, me, "RemoveFriend"));
            EngineLoop.RunFor(1);

            Assert.False(Shown<FriendPanel>());
            Assert.Empty(PlayFabFriendsList.Instance.Friends);
            Assert.Empty(PlayFabTitle.GetFriends(me));
            Assert.Empty(PlayFabTitle.GetFriends(bob.PlayFabId));
        }

        [Fact]
        public void FriendRequestsArriveAsNotificationsAndMessagesThatAreAcceptedOrDenied()
        {
            // Requests come from Bob and then Carol. Bob's is accepted through its message pop-up
            // and Carol's removed; each sender must get its answer, and the stored incoming
            // messages must end as a single space.
            Start();
            var carol = PlayFabTitle.CreatePlayer("Carol");
            PlayFabTitle.SendMessage(bob.PlayFabId, me, "AddToFriend");
            PlayFabTitle.SendMessage(carol.PlayFabId, me, "AddToFriend");
            Wait(() => Shown<PlayFabNotification>());
            // The notification shows the first request, Bob's.
            Assert.Contains("Bob", Text(Find<PlayFabNotification>(), "Text"));

            Do("click " + Find<MessagesButton>().name);
            Wait(() => Object.FindObjectsOfType<MessagePanel>().Length == 2);
            var panels = Object.FindObjectsOfType<MessagePanel>();
            Assert.Contains("Bob", Text(panels[0], "Text"));
            Do("click MessagePanel(Clone)");
            Wait(() => Shown<MessagePopUp>());
            Do("click Yes");
            Assert.Contains("Carol", Text(panels[1], "Text"));
            Do("click MessagePanel(Clone)/Remove 2");
            EngineLoop.RunFor(3);

            Assert.False(Shown<MessagePanel>());
            Assert.Equal(new[] { bob.PlayFabId }, PlayFabTitle.GetFriends(me));
            Assert.True(PlayFabTitle.Answer(bob.PlayFabId, me, "AddToFriendConfirm"));
            Assert.True(PlayFabTitle.Answer(carol.PlayFabId, me, "AddToFriendDenial"));
            Assert.Equal(" ", PlayFabTitle.GetUserData(me, DeadlyRun.PlayFabIntegration.PlayFabListning.PlayFabIncomingMessagesListener.INCOMING_MESSAGES));
        }

        [Fact]
        public void MessagesClosedBeforeTheyLoadedShowNoPanelForALaterMessage()
        {
            // The messages window is opened and closed before the incoming messages finish
            // loading. A message sent afterwards must bring only a notification, with no panel.
            Start(loaded: false);
            Assert.False(PlayFabListeningController.Incoming.IncomingMessagesLoaded);
            Do("click " + Find<MessagesButton>().name);
            Wait(() => Shown<MessagesWindow>());
            Do("click BackButton(Clone)");
            Wait(() => !Shown<MessagesWindow>() && PlayFabListeningController.Incoming.IncomingMessagesLoaded);
            PlayFabTitle.SendMessage(bob.PlayFabId, me, "AddToFriend");
            Wait(() => Shown<PlayFabNotification>());
            EngineLoop.RunFor(1);
            Assert.False(Shown<MessagePanel>());
        }

        [Fact]
        public void AFriendRequestDeniedOnItsNotificationTellsTheSenderAndIsRemovedFromTheStoredMessages()
        {
            // Denying on the notification must both answer Bob and take the request out of the
            // stored messages, leaving a single space.
            Start();
            PlayFabTitle.SendMessage(bob.PlayFabId, me, "AddToFriend");
            Wait(() => Shown<PlayFabNotification>());
            Do("click PlayFabNotification(Clone)/No");
            Wait(() => PlayFabTitle.Answer(bob.PlayFabId, me, "AddToFriendDenial"));
            Wait(() => PlayFabTitle.GetUserData(me, DeadlyRun.PlayFabIntegration.PlayFabListning.PlayFabIncomingMessagesListener.INCOMING_MESSAGES) == " ");
            Assert.Empty(PlayFabTitle.GetFriends(me));
        }

        [Fact]
        public void TheHostInvitesAFriendIntoItsLobbyPicksTheMapAndStartsTheFriendsRaceInARoomItsLobbyNames()
        {
            // The player hosts here. Its shared group, named by its username, must receive
            // LevelName once a map is chosen, and then the Photon room's name under Room.
            Start(friends: true);
            OpenFriends();
            Do("click InviteToRace");
            Wait(() => PlayFabTitle.Answer(bob.PlayFabId, me, "RaceInvite"));
            Wait(() => Zombies.Length == 2);
            Assert.Contains(Zombies, z => z.friend.PlayFabId == bob.PlayFabId);
            Assert.True(At(Find<FriendPanel>(), "InviteToRace/Kick").activeSelf);

            Do("click SelectMap");
            Wait(() => In("SelectLevelState"));
            // The second click on the chosen map must not turn its toggle off.
            Do("click Level2");
            Do("click Level2");
            Assert.True(GameObject.Find("Level2").GetComponent<Toggle>().isOn);
            // The same NextButton(Clone) name leads from the map choice back to the lobby, then to
            // the weapon roll, then into the race.
            Do("click NextButton(Clone)");
            Wait(() => In("PlayWithFriendsState") && Shown<FriendsWindow>());
            Wait(() => PlayFabTitle.GetSharedGroupData(Profile.Data.Username, "LevelName") == "Level2");
            Do("click NextButton(Clone)");
            Wait(() => Shown<WeaponryWindow>());
            Do("click NextButton(Clone)");
            Wait(() => PhotonNetwork.inRoom && GameSceneController.Instance?.Race is FriendsRace, 20);
            Assert.Equal(PhotonNetwork.room.name, PlayFabTitle.GetSharedGroupData(Profile.Data.Username, "Room"));
            Assert.Equal("Level2", GameSceneController.Instance.LoadedLevel);
            Wait(() => GameSceneController.Instance.LocalPlayer?.CurrentState?.StateType == Game.Players.States.StateType.RunState, 40);
        }

        [Fact]
        public void AnInviteAcceptedFromItsNotificationJoinsTheHostsLobbyAndFollowsItsStartToTheRace()
        {
            // Bob hosts here. After accepting, the player must be a member of Bob's shared group.
            // The test then plays Bob's start by creating a Friends room for Level2 and writing
            // its name under Room, which the guest must follow into that level.
            Start(friends: true);
            PlayFabTitle.SendMessage(bob.PlayFabId, me, "RaceInvite");
            Wait(() => Shown<PlayFabNotification>());
            Assert.Contains("Bob", Text(Find<PlayFabNotification>(), "Text"));
            Do("click Yes");
            Wait(() => PlayFabTitle.Answer(bob.PlayFabId, me, "RaceInviteConfirm"));
            Wait(() => In("PlayWithFriendsState") && Zombies.Length == 2);
            Assert.Contains(me, PlayFabTitle.GetSharedGroupMembers(bob.Username));

            Do("click NextButton(Clone)");
            Wait(() => Shown<WeaponryWindow>());
            PhotonNetwork.StandInCreateRoom("bobs-room", new ExitGames.Client.Photon.Hashtable { { "type", "Friends" }, { "level", "Level2" } });
            PlayFabTitle.SetSharedGroupData(bob.Username, "Room", "bobs-room");
            Wait(() => PhotonNetwork.inRoom && GameSceneController.Instance?.Race is FriendsRace, 20);
            Assert.Equal("bobs-room", PhotonNetwork.room.name);
            Assert.Equal("Level2", GameSceneController.Instance.LoadedLevel);
        }

        [Fact]
        public void AGuestWhoJoinedFromTheWeaponRollSeesPlayersWhoJoinTheLobbyLater()
        {
            // The invite is accepted while a normal race's weapon roll is open. Going back must
            // land in Bob's lobby with two places, and Carol joining Bob's group later must add a
            // third.
            Start(friends: true);
            Do("click Race");
            Wait(() => Shown<WeaponryWindow>());
            PlayFabTitle.SendMessage(bob.PlayFabId, me, "RaceInvite");
            Wait(() => Shown<PlayFabNotification>());
            Do("click Yes");
            Wait(() => PlayFabTitle.Answer(bob.PlayFabId, me, "RaceInviteConfirm"));
            EngineLoop.RunFor(3);
            Do("click BackButton(Clone)");
            Wait(() => In("PlayWithFriendsState") && Zombies.Length == 2);

            PlayFabTitle.JoinSharedGroup(PlayFabTitle.CreatePlayer("Carol").PlayFabId, bob.Username);
            Wait(() => Zombies.Length == 3);
        }

        [Fact]
        public void ALobbyThatCanNoLongerBeReadSendsTheGuestBackWithTheDisconnectedPopUp()
        {
            Start(friends: true);
            PlayFabTitle.SendMessage(bob.PlayFabId, me, "RaceInvite");
            Wait(() => Shown<PlayFabNotification>());
            Do("click Yes");
            Wait(() => PlayFabTitle.Answer(bob.PlayFabId, me, "RaceInviteConfirm"));
            Wait(() => In("PlayWithFriendsState") && Zombies.Length == 2);
            Do("click NextButton(Clone)");
            Wait(() => Shown<WeaponryWindow>());

            // Deleting Bob's group while the guest waits at the weapon roll must put the
            // disconnected pop-up over the lobby state, with its three-line text.
            PlayFabTitle.DeleteSharedGroup(bob.Username);
            Wait(() => In("DisconectedFromLobbyPopUpState", 2) && In("PlayWithFriendsState"));
            EngineLoop.Step(2);
            Assert.Equal("DISCONECTED\nFROM\nLOBBY", Text(Find<DeadlyRun.UI.Lobby.DisconnectedFromLobbyPopUpWindow>(), "Text"));
        }

        [Fact]
        public void ConnectingFacebookLinksTheAccountAndGivesItsReward()
        {
            Start();
            var window = OpenFriends();
            int teeth = Profile.Wallet.GetAmount(CurrencyType.Teeth);
            Facebook.Unity.FB.StandInUserId = "fb-gus";
            Do("click FbConnect");
            Wait(() => Shown<FacebookSuccessWindow>());

            Assert.Equal("fb-gus", PlayFabTitle.GetUserData(me, "FacebookId"));
            Assert.True(Profile.Wallet.GetAmount(CurrencyType.Teeth) > teeth);
            // The success window's Username text begins with the display name, so only its first
            // word is compared.
            Assert.Equal(Text(Find<FacebookSuccessWindow>(), "Username").Split(' ')[0], Profile.Data.DisplayName);
        }

        [Fact]
        public void AFacebookAccountLinkedToAnotherPlayerOffersTheSwitchWhichSoftResetsIntoThatPlayer()
        {
            Start();
            // fb-bob is already linked to Bob, so connecting it offers the switch. Accepting must
            // sign in as Bob and load Bob's profile within 30 seconds.
            PlayFabTitle.LinkFacebook(bob.PlayFabId, "fb-bob");
            var window = OpenFriends();
            Facebook.Unity.FB.StandInUserId = "fb-bob";
            Do("click FbConnect");
            Wait(() => Shown<OldFbAccountWindow>());
            Do("click Yes");

            Wait(() => PlayFabManager.Instance?.PlayFabId == bob.PlayFabId && Profile.Data?.DisplayName == "Bob", 30);
            Assert.Equal(bob.Username, Profile.Data.Username);
        }
    }
}
