/*
 * End-to-end race tests that drive the whole game through EngineLoop and assert on the local
 * player, the race and the profile. Every test goes through StartGame, usually via StartLocalRace,
 * which reaches the menu, picks a local RaceMode and starts it the way the weapon roll's Next
 * does. Each test then waits with EngineLoop.RunUntil on a condition and a time limit, which
 * Assert.True turns into a failure if the time runs out. MoveMeTo teleports the local player just
 * before a named scene object, so that the following frames run the player into it. State lives in
 * the shared singletons (GameSceneController, MenuSceneController, Profile), not in the test
 * class.
 */
using DeadlyRun.Configs;
using DeadlyRun.Game;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.BotController;
using DeadlyRun.Game.Players.Commands;
using DeadlyRun.Game.Players.States;
using DeadlyRun.Levels;
using DeadlyRun.UI.Game.Items;

namespace DeadlyRun.Tests
{
    public class RaceTests : GameTest
    {
        /// <summary>
        /// Evaluated on every access, so after a scene change it gives the new local player, and it
        /// is null while no game scene exists.
        /// </summary>
        private static PlayerController Me => GameSceneController.Instance.LocalPlayer;

        /// <summary>
        /// Starts the game for a player who has done the race tutorial, up to the main menu.
        /// </summary>
        private static void StartGame()
        {
            StartPastRaceTutorial();
            // The second argument is the time limit for RunUntil; both menu singletons must exist
            // before anything in the menu is touched.
            Assert.True(EngineLoop.RunUntil(() => MenuSceneController.Instance != null && MenuFlowController.Instance != null, 30));
        }

        /// <summary>
        /// The null-conditional chain yields false instead of throwing while the game scene, the
        /// local player or its state is still missing, so it can be polled from the menu onward.
        /// </summary>
        private static bool Running() => GameSceneController.Instance?.LocalPlayer?.CurrentState?.StateType == StateType.RunState;

        /// <summary>
        /// A local race with these weapons, started through TryToStartRace as the weapon roll's
        /// Next does, once everyone runs.
        /// </summary>
        private static void StartLocalRace(List<PlayerItemType> weapons = null, bool untilRunning = true)
        {
            StartGame();
            // A null list falls back to a single Fish, while an empty list is kept as given;
            // WeaponPickUpFillsTheEmptyPocket relies on that to start with an empty first pocket.
            Profile.Weapons = weapons ?? new List<PlayerItemType> { PlayerItemType.Fish };
            // The local flag is set before the mode is selected and the race is started; the
            // side-menu test checks that this flag yields a LocalRace.
            MenuSceneController.Instance.IsLocalGameMode = true;
            MenuSceneController.Instance.SelectGameMode(new RaceMode());
            Assert.True(MenuFlowController.Instance.TryToStartRace());
            // When untilRunning is false the condition holds at once, so the caller can still
            // watch the countdown before the player runs.
            Assert.True(!untilRunning || EngineLoop.RunUntil(Running, 30));
        }

        private static void MoveMeTo(string name, float dx)
        {
            // The 0.5 lift keeps the player above the floor, and a negative dx places them just
            // before the object so that running forward carries them into it; if no active object
            // has that name, Find returns null and this line throws.
            Me.transform.position = GameObject.Find(name).transform.position + new Vector3(dx, 0.5f);
        }

        [Fact]
        public void RaceFromTheSideMenuGivesEveryPlaceAndTheRewardsThenReturnsToTheMenu()
        {
            StartGame();
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<SideMenuWindow>() != null, 30));
            MenuSceneController.Instance.IsLocalGameMode = true;
            Do("click Race");
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<WeaponryWindow>() != null, 5));
            // This Next in the weaponry window starts the race.
            Do("click NextButton(Clone)");
            Assert.True(EngineLoop.RunUntil(Running, 30));

            var race = GameSceneController.Instance.Race;
            Assert.IsType<LocalRace>(race);
            var players = Object.FindObjectsOfType<PlayerController>();
            // Three bots plus the local player make the four controllers checked below.
            Assert.Equal(3, players.OfType<PlayerAIController>().Count());
            Assert.Equal(4, players.Length);
            Assert.All(Object.FindObjectsOfType<PlayerSpawner>(), spawner => Assert.True(spawner.IsActivated));
            var places = new List<int>();
            // Places are recorded in the order players finish, so the expected list 1, 2, 3, 4
            // checks both that every place is given and that it is given once.
            race.SomePlayerFinished += (player, place, time) => places.Add(place);
            Assert.True(EngineLoop.RunUntil(() => places.Count == 4, 120));
            // Two more seconds let every player settle into the finish state and let the rewards
            // be stacked before they are read.
            EngineLoop.RunFor(2);

            Assert.Equal(new[] { 1, 2, 3, 4 }, places);
            Assert.All(players, player => Assert.Equal(StateType.FinishState, player.CurrentState.StateType));
            Assert.InRange(race.UserFinishPlace, 1, 4);
            Assert.NotEmpty(Profile.Data.RewardsStack);
            // The first Next leads to the RewardWindow; the second leaves the game scene, whose
            // Instance becomes null, and returns to the side menu.
            Do("click NextButton(Clone)");
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<RewardWindow>() != null, 5));
            Do("click NextButton(Clone)");
            Assert.True(EngineLoop.RunUntil(() => GameSceneController.Instance == null && Object.FindObjectOfType<SideMenuWindow>() != null, 30));
        }

        [Fact]
        public void HudCountsDownThenShowsPlaceProgressWeaponAndFinishes()
        {
            StartLocalRace(untilRunning: false);
            // Returns null when the object is missing or has no Text, so the polls below keep
            // waiting instead of throwing.
            Text Find(string name) => GameObject.Find(name)?.GetComponent<Text>();
            Assert.True(EngineLoop.RunUntil(() => Find("Countdown")?.text == "3", 30));
            // From "3" to "GO!" must take no more than 4 seconds, and by then the player is
            // already running.
            Assert.True(EngineLoop.RunUntil(() => Find("Countdown")?.text == "GO!", 4));
            Assert.Equal(StateType.RunState, Me.CurrentState.StateType);
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("RaceHud") != null, 5));
            // Two frames let the HUD fill its texts after it appears.
            EngineLoop.Step(2);

            Assert.Equal(GameSceneController.Instance.Race.GetCurrentPlaceOf(Me).ToString(), Find("Place").text);
            var icons = Object.FindObjectsOfType<PlayerIcon>();
            Assert.Equal(4, icons.Length);
            // Exactly one icon is highlighted, and it belongs to the local player.
            Assert.Single(icons, icon => icon.IsHighlighted && icon.Player == Me);
            Assert.NotNull(GameObject.Find("UseButton/Sphere/Icon"));

            Assert.True(EngineLoop.RunUntil(() => Me.CurrentState.StateType == StateType.FinishState, 60));
            var place = GameSceneController.Instance.Race.UserFinishPlace;
            // The results row is named Row plus the place, and it must start with the place, a
            // dot, the name and a space; for example, place 2 expects Row2 to begin with "2. "
            // followed by the name.
            Assert.StartsWith($"{place}. {Me.Name} ", Find("Row" + place).text);
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectsOfType<Text>().Any(text => text.text == Me.Name), 5));
        }

        [Fact]
        public void EachCommandPutsThePlayerInItsState()
        {
            StartLocalRace();
            // A real key press goes through the input path rather than HandleCommand, and two
            // frames let it be read and turned into a jump.
            Input.PressKey(KeyCode.Space);
            EngineLoop.Step(2);
            Assert.Equal(StateType.JumpState, Me.CurrentState.StateType);
            Assert.True(EngineLoop.RunUntil(() => Me.CurrentState.StateType == StateType.RunState, 5));

            // HandleCommand switches the state at once, so the asserts that follow need no frame
            // step.
            Me.HandleCommand(new LongJumpCommand());
            Assert.Equal(StateType.JumpState, Me.CurrentState.StateType);
            Me.HandleCommand(new JumpEndCommand());
            Assert.True(EngineLoop.RunUntil(() => Me.OnFloor && Me.CurrentState.StateType == StateType.RunState, 5));

            Me.HandleCommand(new FallCommand(true));
            Assert.Equal(StateType.FallState, Me.CurrentState.StateType);
            // Waiting the player's own recovery time plus 0.1 s is enough for the fall to end
            // without any command.
            EngineLoop.RunFor(Me.Values.Get(PlayerParam.RecoveryTime) + 0.1f);
            Assert.Equal(StateType.RunState, Me.CurrentState.StateType);

            Me.HandleCommand(new DanceCommand(null));
            Assert.Equal(StateType.DanceState, Me.CurrentState.StateType);
            // In Disabled the player is frozen, so ten frames leave x unchanged; after RunCommand
            // the same ten frames must move the player forward.
            Me.HandleCommand(new DisableCommand());
            Assert.Equal(StateType.Disabled, Me.CurrentState.StateType);
            var x = Me.transform.position.x;
            EngineLoop.Step(10);
            Assert.Equal(x, Me.transform.position.x);
            Me.HandleCommand(new RunCommand());
            Assert.Equal(StateType.RunState, Me.CurrentState.StateType);
            EngineLoop.Step(10);
            Assert.True(Me.transform.position.x > x);

            // ThrowBackCommand leaves a running player in RunState.
            Me.HandleCommand(new ThrowBackCommand());
            Assert.Equal(StateType.RunState, Me.CurrentState.StateType);
            // Once finished, a later RunCommand no longer changes the state.
            Me.Finish(1, true);
            EngineLoop.Step();
            Me.HandleCommand(new RunCommand());
            Assert.Equal(StateType.FinishState, Me.CurrentState.StateType);
        }

        [Fact]
        public void FallingUnderTheFloorRespawnsAtThePortal()
        {
            StartLocalRace();
            // The player is dropped below the floor at x 30 and becomes disabled within two
            // frames.
            Me.transform.position = new Vector3(30, -8);
            EngineLoop.Step(2);
            Assert.Equal(StateType.Disabled, Me.CurrentState.StateType);

            // The wait is capped at the player's respawn time plus 0.1 s.
            Assert.True(EngineLoop.RunUntil(() => Me.CurrentState.StateType == StateType.RunState, Me.Values.Get(PlayerParam.RespawnTime) + 0.1f));

            // After the respawn, x must be within 0.2 of the portal, and the player is immortal
            // for a while.
            Assert.Equal(Object.FindObjectOfType<RespawnPortal>().transform.position.x, Me.transform.position.x, 0.2f);
            Assert.True(Me.HasImmortality);
        }

        [Fact]
        public void FoodBoostsSpeedOnceEaten()
        {
            StartLocalRace();
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("RunButton") != null, 5));
            // The base speed is taken before any food is eaten.
            var speed = Me.CurrentHorizontalSpeed;
            MoveMeTo("Food", -1.5f);
            Assert.True(EngineLoop.RunUntil(() => Me.Stomach.Count == 1, 2));

            // Pressing RunButton spends the food in the stomach.
            Do("click RunButton");

            // The speed becomes base times Acceleration to 3 decimal places; for example, 5 × 1.5
            // gives 7.5.
            Assert.Equal(speed * Me.Values.Get(PlayerParam.Acceleration), Me.CurrentHorizontalSpeed, 3);
            Assert.Equal(0, Me.Stomach.Count);
            // After the first BrainsDuration plus 0.1 s, the boost is gone.
            EngineLoop.RunFor(AppConfig.GameConfig.BrainsDuration[0] + 0.1f);
            Assert.Equal(speed, Me.CurrentHorizontalSpeed, 3);
        }

        [Fact]
        public void FoodClaimedByAPlayerWhoHasLeftComesBack()
        {
            StartLocalRace();
            // An OnCollide RPC is sent through the server with id 999, the player that, per the
            // test name, has left; after 1.5 s the food must be takeable again.
            GameObject.Find("Food").GetComponent<PhotonView>().RPC("OnCollide", PhotonTargets.AllViaServer, 999);
            EngineLoop.RunFor(1.5f);
            MoveMeTo("Food", -1.5f);
            Assert.True(EngineLoop.RunUntil(() => Me.Stomach.Count == 1, 2));
        }

        [Fact]
        public void FinishOfAPlayerWhoHasLeftIsSkipped()
        {
            StartLocalRace();
            // The buffered AddFinisher for 999 is queued before the local player arrives, yet the
            // local player still gets place 1.
            GameObject.Find("Finish").GetComponent<PhotonView>().RPC("AddFinisher", PhotonTargets.AllBufferedViaServer, 999);
            MoveMeTo("Finish", -1.5f);
            Assert.True(EngineLoop.RunUntil(() => GameSceneController.Instance.Race.UserFinishPlace == 1, 3));
        }

        [Fact]
        public void SlowingHurdleSlowsOnlyWhileInside()
        {
            StartLocalRace();
            var speed = Me.CurrentHorizontalSpeed;
            MoveMeTo("SlowingHurdle", -2.5f);
            Assert.True(EngineLoop.RunUntil(() => Me.CurrentHorizontalSpeed < speed, 2));
            // Inside the hurdle the speed is exactly half, to 3 decimal places.
            Assert.Equal(speed * 0.5f, Me.CurrentHorizontalSpeed, 3);

            // Full speed returns, and when it does the player must already be more than 2 units
            // past the hurdle.
            Assert.True(EngineLoop.RunUntil(() => Me.CurrentHorizontalSpeed == speed, 5));
            Assert.True(Me.transform.position.x > GameObject.Find("SlowingHurdle").transform.position.x + 2);
        }

        [Fact]
        public void StoppingHurdleKnocksDownUntilRecoveredAndSpringLaunches()
        {
            StartLocalRace();
            MoveMeTo("StoppingHurdle", -1.5f);
            Assert.True(EngineLoop.RunUntil(() => Me.CurrentState.StateType == StateType.FallState, 2));
            // This fall is marked as caused by an obstacle, unlike the FallCommand one.
            Assert.True(((FallState)Me.CurrentState).IsObstacleCaused);
            var x = Me.transform.position.x;
            // Until just before the recovery time ends, x stays put; the player then runs within
            // 0.5 s.
            EngineLoop.RunFor(Me.Values.Get(PlayerParam.RecoveryTime) - 0.1f);
            Assert.Equal(x, Me.transform.position.x, 3);
            Assert.True(EngineLoop.RunUntil(Running, 0.5f));

            MoveMeTo("Spring", -1.5f);
            Assert.True(EngineLoop.RunUntil(() => Me.CurrentState.StateType == StateType.JumpState, 2));
            // The spring is checked by the jump state, a height above 3 and a landing back in
            // RunState.
            Assert.True(EngineLoop.RunUntil(() => Me.transform.position.y > 3, 2));
            Assert.True(EngineLoop.RunUntil(() => Running() && Me.OnFloor, 5));
        }

        [Fact]
        public void WeaponPickUpFillsTheEmptyPocket()
        {
            // An empty weapon list leaves the first pocket as None.
            StartLocalRace(new List<PlayerItemType>());
            Assert.Equal(PlayerItemType.None, Me.CurrentWeapons.First);
            MoveMeTo("WeaponPickUp", -1.5f);

            Assert.True(EngineLoop.RunUntil(() => Me.CurrentWeapons.First != PlayerItemType.None, 2));
            // The picked-up weapon must be one the inventory currently offers.
            Assert.Contains(Me.CurrentWeapons.First, Profile.Inventory.CurrentlyAvailableWeapons);
        }
    }
}
