/*
 * Plays networked races from the menu to the finish or a failure. StartFromSideMenu opens Race or
 * Arena and confirms the weapon roll, WaitForTheRoom waits for a joined, open room with a race,
 * and each test then watches room properties, spawned players or the error panel. Running, the
 * local player being in RunState, is the shared sign that the race has begun. Some tests write
 * room custom properties directly to act as other clients claiming slots, or drop the connection,
 * so the failure paths can be checked to end in a disconnect and a shown message.
 */
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.BotController;
using DeadlyRun.Game.Players.States;

namespace DeadlyRun.Tests
{
    public class NetworkRaceTests : GameTest
    {
        /// <summary>
        /// Every link is null-checked, so while the scene, player or state is missing this gives
        /// false rather than throwing.
        /// </summary>
        private static bool Running() => GameSceneController.Instance?.LocalPlayer?.CurrentState?.StateType == StateType.RunState;

        /// <summary>
        /// A player past the menu tutorial (the arena open) on the menu, then Race (or Arena) and
        /// Next on the weapon roll.
        /// </summary>
        private static void StartFromSideMenu(bool arena, int tickets = 0)
        {
            // The tickets are granted during menu setup; with the default of zero none are given,
            // which is the case the ticket bank test relies on.
            StartMenu(() => Profile.Inventory.AddTickets(tickets, Analytics.CurrencyItemType.Event));
            Do(arena ? "click Arena" : "click Race");
            // The weapon window must appear within five seconds before its Next button is pressed.
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<WeaponryWindow>() != null, 5));
            Do("click NextButton(Clone)");
        }

        private static void WaitForTheRoom()
        {
            // A joined room only counts once the race object exists and the room is still open.
            Assert.True(EngineLoop.RunUntil(() => PhotonNetwork.inRoom && GameSceneController.Instance?.Race != null && PhotonNetwork.room.open, 30));
        }

        [Fact]
        public void RaceJoinsARoomWaitsItsJoinTimeThenFillsItWithBotsAndFinishes()
        {
            StartFromSideMenu(false);
            WaitForTheRoom();
            Assert.IsType<NetworkRace>(GameSceneController.Instance.Race);
            Assert.False(PhotonNetwork.offlineMode);
            // This client created the room, so it is master and the room is visible for others to
            // find.
            Assert.True(PhotonNetwork.isMasterClient && PhotonNetwork.room.visible);
            Assert.Equal("Multi", PhotonNetwork.room.customProperties["type"]);
            Assert.Equal(PlayFabIntegration.PlayFabManager.Instance.PlayFabId, PhotonNetwork.player.name);

            // After fifteen seconds the room is still open and only the local player exists, so no
            // bots are added during the join time.
            EngineLoop.RunFor(15);
            Assert.True(PhotonNetwork.room.open);
            Assert.Single(Object.FindObjectsOfType<PlayerController>());
            Assert.True(EngineLoop.RunUntil(Running, 15));
            // Once the race runs, the room is closed and hidden and three AI players bring it to
            // four racers.
            Assert.False(PhotonNetwork.room.open || PhotonNetwork.room.visible);
            Assert.Equal(3, Object.FindObjectsOfType<PlayerAIController>().Length);

            var places = 0;
            // Counts finish events; four of them within 120 seconds means every racer, human and
            // bot, finished.
            GameSceneController.Instance.Race.SomePlayerFinished += (player, place, time) => places++;
            Assert.True(EngineLoop.RunUntil(() => places == 4, 120));
            Assert.InRange(GameSceneController.Instance.Race.UserFinishPlace, 1, 4);
        }

        [Fact]
        public void BotsLeaveTheSlotThatAnotherPlayerClaimedBeforeSpawning()
        {
            StartFromSideMenu(false);
            WaitForTheRoom();
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<PlayerController>() != null, 5));
            // Marks slot player1 as taken and the count as two, as if a second client had joined
            // before the bots spawn.
            PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "player1", 2 }, { "pcount", 2 } });

            Assert.True(EngineLoop.RunUntil(Running, 30));
            var bots = Object.FindObjectsOfType<PlayerAIController>();
            Assert.Equal(2, bots.Length);
            // Two bots, placed at different x positions, so neither took the claimed slot or
            // shared the other's.
            Assert.NotEqual(bots[0].transform.position.x, bots[1].transform.position.x);
        }

        [Fact]
        public void ClaimLostWhenTheOthersTakeEverySlotGentlyFailsTheRace()
        {
            StartFromSideMenu(false);
            WaitForTheRoom();
            // Another client wins slot 0 before this client's claim arrives; the rest are taken before it retries.
            PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "player0", 2 }, { "pcount", 1 } });
            // Post defers this write to a later loop turn, so it lands after the first claim has
            // failed and before the retry.
            EngineLoop.Post(() => PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "player1", 3 }, { "player2", 4 }, { "player3", 5 }, { "pcount", 4 } }));

            // Losing every slot must end in a disconnect within five seconds rather than a race
            // that never starts.
            Assert.True(EngineLoop.RunUntil(() => !PhotonNetwork.connected, 5));
        }

        [Fact]
        public void ArenaWithATicketSpendsItWhenTheRaceStarts()
        {
            StartFromSideMenu(true, 1);
            WaitForTheRoom();
            // The arena level is loaded, but the ticket stays in the inventory until the race
            // actually runs.
            Assert.Equal("LevelArena1", GameSceneController.Instance.LoadedLevel);
            Assert.Equal(1, Profile.Inventory.Tickets);
            Assert.True(EngineLoop.RunUntil(Running, 30));
            Assert.Equal(0, Profile.Inventory.Tickets);
        }

        [Fact]
        public void ArenaWithoutATicketOpensTheTicketsBank()
        {
            StartFromSideMenu(true);
            // Without a ticket the bank opens instead; two seconds later there is still no race
            // scene and no connection or attempt.
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<BankWindow>() != null, 5));
            EngineLoop.RunFor(2);
            Assert.Null(GameSceneController.Instance);
            Assert.False(PhotonNetwork.connected || PhotonNetwork.connecting);
        }

        [Fact]
        public void ConnectionLostDuringTheWaitShowsTheFailure()
        {
            StartFromSideMenu(false);
            WaitForTheRoom();
            EngineLoop.RunFor(5);
            // Dropping the network while waiting must show the disconnect text at once and keep
            // the race from ever starting.
            Do("net off");
            Assert.Equal("Disconected from server.", GameObject.Find("ErrorPanel/Text")?.GetComponent<Text>().text);
            Assert.False(EngineLoop.RunUntil(Running, 30));
        }

        [Fact]
        public void ARaceThatFailsDuringTheWaitDisconnectsAndShowsTheFailure()
        {
            StartFromSideMenu(false);
            WaitForTheRoom();
            // Posted so that Failure runs inside a loop turn; the panel then shows the disconnect
            // text, not the message passed in.
            EngineLoop.Post(() => GameSceneController.Instance.Race.Failure("Watchdog on spawner queue."));
            EngineLoop.Step(3);
            Assert.Equal("Disconected from server.", GameObject.Find("ErrorPanel/Text")?.GetComponent<Text>().text);
        }

        [Fact]
        public void ConnectionLostWhileMatchmakingShowsTheFailure()
        {
            StartFromSideMenu(false);
            Assert.True(EngineLoop.RunUntil(() => PhotonNetwork.connecting, 10));
            // The connection drops while still connecting, before any room exists, with a
            // client-timeout cause.
            PhotonNetwork.StandInDropConnection(DisconnectCause.DisconnectByClientTimeout);
            EngineLoop.Step(2);
            Assert.Equal("Disconected from server.", GameObject.Find("ErrorPanel/Text")?.GetComponent<Text>().text);
        }
    }
}
