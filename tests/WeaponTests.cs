/*
 * Tests each weapon and the bots' behaviour in a local race against three bots. StartRace goes
 * through the menu with Fish and Lego equipped, waits until everyone runs, then removes food and
 * weapon pickups and empties the bots' weapon slots, so only what a test hands out takes effect.
 * Rival places the player and the bots at known x positions. Tests then fire weapons through
 * UseWeapon or the UseButton and wait on player states, OnFall counts, shields and rows in the hit
 * feed. Waits use the durations in Values, so they follow the configured parameters.
 */
using System;
using DeadlyRun.Configs;
using DeadlyRun.Game;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Items.Weapons;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.BotController;
using DeadlyRun.Game.Players.Commands;
using DeadlyRun.Game.Players.States;
using DeadlyRun.UI.Game.Hitlist;
using DeadlyRun.UI.Game.Items;
using Object = UnityEngine.Object;

namespace DeadlyRun.Tests
{
    public class WeaponTests : GameTest
    {
        /// <summary>
        /// Not null-conditional: usable only after StartRace has a game scene running.
        /// </summary>
        private static PlayerController Me => GameSceneController.Instance.LocalPlayer;

        /// <summary>
        /// Searches the scene on every access, sorted by BotNumber, so Bots[0] is the same bot each
        /// time.
        /// </summary>
        private static PlayerAIController[] Bots => Object.FindObjectsOfType<PlayerAIController>().OrderBy(bot => bot.BotNumber).ToArray();

        /// <summary>
        /// A local race from the start, with the race tutorial done, until everyone runs; the bots'
        /// pockets are emptied, so only the tests' items are used.
        /// </summary>
        private static void StartRace()
        {
            StartPastRaceTutorial();
            Assert.True(EngineLoop.RunUntil(() => MenuSceneController.Instance != null && MenuFlowController.Instance != null, 30));
            // The player's weapons are set before the race starts, so the race begins with Fish
            // and Lego.
            Profile.Weapons = new List<PlayerItemType> { PlayerItemType.Fish, PlayerItemType.Lego };
            MenuSceneController.Instance.IsLocalGameMode = true;
            MenuSceneController.Instance.SelectGameMode(new RaceMode());
            // Must succeed for the local race mode selected just above.
            Assert.True(MenuFlowController.Instance.TryToStartRace());
            // Ready only once the local player runs and all three bots exist.
            Assert.True(EngineLoop.RunUntil(() => GameSceneController.Instance?.LocalPlayer?.CurrentState?.StateType == StateType.RunState && Bots.Length == 3, 30));
            // No food or weapon on the way, so speeds and pockets change only by the tests' items.
            Object.Destroy(GameObject.Find("Food"));
            Object.Destroy(GameObject.Find("WeaponPickUp"));
            foreach (var bot in Bots)
            {
                // Both of the bot's weapon slots are emptied, along with its weapon stack, so bots
                // fire only what a test gives them.
                bot.weapons = new Tuple<PlayerItemType, PlayerItemType>(PlayerItemType.None, PlayerItemType.None);
                bot.stackWeapons.Clear();
            }
        }

        /// <summary>
        /// Puts the player at x and the rival dx ahead of it (behind when negative), the other bots
        /// far behind.
        /// </summary>
        private static PlayerAIController Rival(float dx, float x = 20)
        {
            var rival = Bots[0];
            // A y of 0.1 sets each runner just above the ground. Example with Rival(6): the player
            // stands at 20 and the rival at 26.
            Me.transform.position = new Vector3(x, 0.1f);
            rival.transform.position = new Vector3(x + dx, 0.1f);
            for (var i = 1; i < Bots.Length; i++)
            {
                // The other bots go 11 and 12 units behind x, out of reach of the weapons under
                // test.
                Bots[i].transform.position = new Vector3(x - 10 - i, 0.1f);
            }
            // One frame so the new positions take effect before the weapon is used.
            EngineLoop.Step();
            return rival;
        }

        /// <summary>
        /// True once the hit feed shows a row with these names ("" on the right for a one-name row).
        /// </summary>
        private static bool FeedShows(string left, string right = "")
        {
            return EngineLoop.RunUntil(() => Object.FindObjectsOfType<HitRecord>().Any(record =>
            {
                // Includes inactive Text children. A one-name row passes only if one of its texts
                // equals the empty right-hand name.
                var texts = record.GetComponentsInChildren<Text>(true).Select(text => text.text).ToList();
                // Returns false if no such row appears within 3 seconds, which lets tests assert
                // that a row is absent.
                return texts.Contains(left) && texts.Contains(right);
            }), 3);
        }

        private static StateType State(PlayerController player) => player.CurrentState.StateType;

        [Fact]
        public void UfoCarriesTheLeaderAwayThenLetsItRun()
        {
            StartRace();
            var rival = Rival(6);
            Me.UseWeapon(PlayerItemType.Ufo);

            // The leader, 6 ahead, is parented to the UFO's transform while it is carried.
            Assert.True(EngineLoop.RunUntil(() => rival.transform.parent == Object.FindObjectOfType<UfoWeapon>()?.transform, 5));
            Assert.Equal(StateType.Disabled, State(rival));
            Assert.True(FeedShows(Me.Name, rival.Name));
            // The rival runs again within the UFO duration plus one second; the user keeps
            // running.
            Assert.True(EngineLoop.RunUntil(() => State(rival) == StateType.RunState, Me.Values.Get(PlayerParam.UfoDuration) + 1));
            Assert.Equal(StateType.RunState, State(Me));
        }

        [Fact]
        public void TobascoBurnsTheRivalInFrontOnce()
        {
            StartRace();
            // The rival starts 3 ahead, within the tobasco's reach.
            var rival = Rival(3);
            var fell = 0;
            rival.OnFall += obstacle => fell++;
            Me.UseWeapon(PlayerItemType.Tobasco);

            Assert.True(EngineLoop.RunUntil(() => State(rival) == StateType.FallState, 1));
            Assert.True(FeedShows(Me.Name, rival.Name));
            // The tobasco lasts its full duration, yet the rival falls only once.
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<TobascoWeapon>() == null, Me.Values.Get(PlayerParam.TobascoDuration) + 1));
            Assert.Equal(1, fell);
            Assert.Equal(StateType.RunState, State(Me));
        }

        [Fact]
        public void DiscoBallMakesRivalsDanceWhileTheOwnerWearsHeadphones()
        {
            StartRace();
            Me.UseWeapon(PlayerItemType.DiscoBall);
            EngineLoop.Step();

            // One frame after the disco ball, every bot dances while the owner keeps running with
            // protective headphones.
            Assert.All(Bots, bot => Assert.Equal(StateType.DanceState, State(bot)));
            Assert.Equal(StateType.RunState, State(Me));
            Assert.True(Me.HasItem(PlayerItemType.ProtectiveHeadphones));
            Assert.True(GameObject.Find("DiscoBall").GetComponent<AudioSource>().isPlaying);
            Assert.True(FeedShows(Me.Name));
            // Wings put on while dancing are spent on headphones instead.
            Bots[0].UseWeapon(PlayerItemType.AngelWings);
            // A dancing bot's angel wings give it headphones and put it back into running.
            Assert.True(Bots[0].HasItem(PlayerItemType.ProtectiveHeadphones));
            Assert.Equal(StateType.RunState, State(Bots[0]));

            // After the disco duration everyone runs, nobody wears headphones and the sound stops.
            EngineLoop.RunFor(Me.Values.Get(PlayerParam.DiscoBallDuration));
            Assert.All(Bots, bot => Assert.Equal(StateType.RunState, State(bot)));
            Assert.False(Me.HasItem(PlayerItemType.ProtectiveHeadphones) || Bots[0].HasItem(PlayerItemType.ProtectiveHeadphones));
            Assert.False(Object.FindObjectOfType<DiscoSound>().GetComponent<AudioSource>().isPlaying);
        }

        [Fact]
        public void ADanceEndedAtTheFinishLeavesTheNextDanceItsDiscoImage()
        {
            StartRace();
            // The shared disco image in the game UI, checked across two dances.
            var image = GameSceneController.Instance.GameUi.DiscoBallImage.gameObject;
            var start = Time.time;
            Bots[0].UseWeapon(PlayerItemType.DiscoBall);
            EngineLoop.Step();
            Assert.True(image.activeSelf);
            // The player is moved onto the finish item so it finishes during the first dance.
            Me.transform.position = Object.FindObjectOfType<FinishLevelItem>().transform.position;
            Assert.True(EngineLoop.RunUntil(() => State(Me) == StateType.FinishState, 2));
            EngineLoop.RunFor(1.5f);
            // 1.5 seconds after the finish, the image of the first dance has gone.
            Assert.False(image.activeSelf);

            Bots[1].UseWeapon(PlayerItemType.DiscoBall);
            // Past the end of the first dance and its image's way up, within the second dance.
            EngineLoop.RunUntil(() => Time.time > start + Me.Values.Get(PlayerParam.DiscoBallDuration) + 1.2f, 10);
            Assert.True(image.activeSelf);
        }

        [Fact]
        public void AngelWingsAbsorbOneFallAndShowTheShield()
        {
            StartRace();
            // Wings that time out absorbed nothing: no row in the feed.
            Me.UseWeapon(PlayerItemType.AngelWings);
            // Wings used with no threat wear off after their duration, and the feed then shows no
            // row for the player.
            Assert.True(EngineLoop.RunUntil(() => !Me.HasShield, Me.Values.Get(PlayerParam.WingsDuration) + 1));
            Assert.False(FeedShows(Me.Name));
            // Runners are placed further along at x 60, with the rival 3 ahead at 63.
            var rival = Rival(3, 60);
            // The rival takes no jump of its own at the hurdle: only the wings keep it up.
            rival.InputHandler = null;
            rival.UseWeapon(PlayerItemType.AngelWings);
            Assert.True(rival.HasShield);
            var fell = 0;
            rival.OnFall += obstacle => fell++;

            // Passing x 66 within 3 seconds means the rival got past the hurdle.
            Assert.True(EngineLoop.RunUntil(() => rival.position.x > 66, 3));
            // The shield is spent on that single fall, a one-name row shows it, and no fall is
            // counted.
            Assert.False(rival.HasShield);
            Assert.True(FeedShows(rival.Name));
            Assert.Equal(0, fell);
        }

        [Fact]
        public void ImmortalityAbsorbsFallsUntilItsTimeIsOver()
        {
            StartRace();
            var rival = Rival(3, 60);
            // No jump of its own either: only immortality keeps it up.
            rival.InputHandler = null;
            rival.UseWeapon(PlayerItemType.ImmortalModfier);
            var fell = 0;
            rival.OnFall += obstacle => fell++;

            // Immortality keeps the rival up through the hurdle without any fall.
            Assert.True(EngineLoop.RunUntil(() => rival.position.x > 66, 3));
            Assert.Equal(0, fell);
            Assert.True(rival.HasImmortality);
            // Once immortality's duration has run out, a fall command puts the rival into its fall
            // state.
            EngineLoop.RunFor(rival.Values.Get(PlayerParam.ImmortalityDuration));
            Assert.False(rival.HasImmortality);
            rival.HandleCommand(new FallCommand(true));
            Assert.Equal(StateType.FallState, State(rival));
        }

        [Fact]
        public void FishFromTheWeaponButtonKnocksDownEveryRival()
        {
            StartRace();
            // The button acts only after the weapon cooldown, so the wait is the cooldown plus 0.1
            // seconds.
            EngineLoop.RunFor(Me.Values.Get(PlayerParam.WeaponCooldownTime) + 0.1f);
            Do("click UseButton");

            // The fish knocks down every bot while the player keeps running. Lego then moves into
            // the first weapon slot.
            Assert.All(Bots, bot => Assert.Equal(StateType.FallState, State(bot)));
            Assert.Equal(StateType.RunState, State(Me));
            Assert.True(FeedShows(Me.Name, Bots[0].Name));
            Assert.Equal(PlayerItemType.Lego, Me.CurrentWeapons.First);
        }

        [Fact]
        public void LegoSlowsTheRivalBehindWhileItRunsOverIt()
        {
            StartRace();
            // The rival runs 6 behind, where the dropped bricks lie in its path.
            var rival = Rival(-6);
            var speed = rival.CurrentHorizontalSpeed;
            Me.UseWeapon(PlayerItemType.Lego);

            // Dropping the bricks first shows a one-name row. Hitting the rival adds a row with
            // both names.
            Assert.True(FeedShows(Me.Name));
            Assert.True(EngineLoop.RunUntil(() => rival.CurrentHorizontalSpeed < speed, 2));
            // Example: a speed of 10 with LegoDeceleration 30 gives 7, compared to 3 decimal
            // places.
            Assert.Equal(speed * (1 - Me.Values.Get(PlayerParam.LegoDeceleration) / 100), rival.CurrentHorizontalSpeed, 3);
            Assert.True(FeedShows(Me.Name, rival.Name));
            // The rival gets its full speed back after passing the bricks. The player's speed
            // never changes.
            Assert.True(EngineLoop.RunUntil(() => rival.CurrentHorizontalSpeed == speed, 2));
            Assert.Equal(speed, Me.CurrentHorizontalSpeed);
        }

        [Fact]
        public void MissileFromABotWarnsThePlayerAndKnocksItDown()
        {
            StartRace();
            // The bot runs 4 behind the player and fires the missile forward.
            var bot = Rival(-4);
            bot.UseWeapon(PlayerItemType.Missile);
            EngineLoop.Step();
            // One frame later a warning sign shows. After the hit, the sign and the missile are
            // both gone.
            Assert.NotNull(Object.FindObjectOfType<WarningSign>());

            Assert.True(EngineLoop.RunUntil(() => State(Me) == StateType.FallState, 3));
            Assert.True(FeedShows(bot.Name, Me.Name));
            Assert.Null(Object.FindObjectOfType<WarningSign>());
            Assert.Null(Object.FindObjectOfType<MissileWeapon>());
        }

        [Fact]
        public void ProximityMineBlowsUpUnderTheRivalBehind()
        {
            StartRace();
            var rival = Rival(-4);
            Me.UseWeapon(PlayerItemType.ProximityMine);
            // Five frames let the mine get placed behind the player.
            EngineLoop.Step(5);
            Assert.NotNull(Object.FindObjectOfType<ProximityMine>());

            Assert.True(EngineLoop.RunUntil(() => State(rival) == StateType.FallState, 2));
            Assert.True(FeedShows(Me.Name, rival.Name));
            // The mine is removed once it blows up under the rival.
            Assert.Null(Object.FindObjectOfType<ProximityMine>());
            Assert.Equal(StateType.RunState, State(Me));
        }

        [Fact]
        public void VacuumCleanerCannotBeUsed()
        {
            StartRace();
            Assert.Throws<NotSupportedException>(() => Me.UseWeapon(PlayerItemType.VACUUM_CLEANER));
        }

        [Fact]
        public void BotShootsOnlyWhatCanReachSomeoneAndHitsThePlayer()
        {
            StartRace();
            var bot = Rival(10);
            // The bot leads by 10 holding Missile and Lego. IgnorShootVariable is set on it as
            // well.
            bot.weapons = new Tuple<PlayerItemType, PlayerItemType>(PlayerItemType.Missile, PlayerItemType.Lego);
            bot.IgnorShootVariable = true;
            EngineLoop.RunFor(bot.Values.Get(PlayerParam.WeaponCooldownTime));

            // The leader keeps its missile and drops the bricks on those behind.
            Assert.Equal(PlayerItemType.Missile, bot.weapons.First);
            Assert.Equal(PlayerItemType.None, bot.weapons.Second);
            Assert.NotNull(Object.FindObjectOfType<LegoWeapon>());

            // With the player 5 ahead of the bot, the missile now has a target. The player falls
            // within the cooldown plus 3 seconds, and the slot empties.
            bot.transform.position = new Vector3(100, 0.1f);
            Me.transform.position = new Vector3(105, 0.1f);
            Assert.True(EngineLoop.RunUntil(() => State(Me) == StateType.FallState, bot.Values.Get(PlayerParam.WeaponCooldownTime) + 3));
            Assert.Equal(PlayerItemType.None, bot.weapons.First);
            Assert.True(FeedShows(bot.Name, Me.Name));
        }

        [Fact]
        public void BotsJumpTheHurdleAndOntoThePlatformAtTheirTriggers()
        {
            StartRace();
            var bot = Bots[2];
            // Placed before the hurdle trigger. Passing x 66 while running, with no fall, shows
            // the bot jumped it.
            bot.transform.position = new Vector3(58, 0.1f);
            var fell = 0;
            bot.OnFall += obstacle => fell++;
            Assert.True(EngineLoop.RunUntil(() => bot.position.x > 66 && State(bot) == StateType.RunState, 5));
            Assert.Equal(0, fell);

            bot.transform.position = new Vector3(90, 0.1f);
            // From x 90, the bot ends up above y 3 on the platform, still running.
            Assert.True(EngineLoop.RunUntil(() => bot.position.y > 3 && State(bot) == StateType.RunState, 5));
        }

        [Fact]
        public void HardBotsDecideThemselvesToJumpTheHurdleAndOntoThePlatform()
        {
            StartRace();
            var bot = Bots[0];
            var jumper = Bots[1];
            // Both bots are switched out of easy mode, which is the mode the previous test relies
            // on.
            bot.GetComponent<AIResolver>().IsEasy = jumper.GetComponent<AIResolver>().IsEasy = false;
            bot.transform.position = new Vector3(62.5f, 0.1f);
            jumper.transform.position = new Vector3(85, 0.1f);
            var fell = 0;
            bot.OnFall += obstacle => fell++;

            // The jumper, placed at 85, reaches the platform above y 3 on its own, and the other
            // bot clears the hurdle at 66 without falling.
            Assert.True(EngineLoop.RunUntil(() => jumper.position.y > 3 && State(jumper) == StateType.RunState, 5));
            Assert.True(EngineLoop.RunUntil(() => bot.position.x > 66, 5));
            Assert.Equal(0, fell);
        }

        [Fact]
        public void HitFeedKeepsEachRecordItsStayWhenAFishAndOneMoreOverflowIt()
        {
            StartRace();
            EngineLoop.RunFor(Me.Values.Get(PlayerParam.WeaponCooldownTime) + 0.1f);
            // Records that rise above the first slot's y are treated as pushed out of the feed.
            float top = GameObject.Find("HitList/Slot1").transform.position.y;
            var since = new Dictionary<HitRecord, float>();
            var stays = new Dictionary<HitRecord, float>();
            Do("click UseButton");
            Me.UseWeapon(PlayerItemType.DiscoBall);
            // The condition always returns false, so the loop runs the full 8 seconds while
            // recording when each record first appears and how long before it leaves.
            EngineLoop.RunUntil(() =>
            {
                foreach (var record in Object.FindObjectsOfType<HitRecord>())
                {
                    since.TryAdd(record, Time.time);
                    if (record.transform.position.y > top)
                        stays.TryAdd(record, Time.time - since[record]);
                }
                return false;
            }, 8);

            Assert.DoesNotContain("[Exception]", Log.ToString());
            // Three hits and the disco: the fourth pushes the first out, the others stay HitList's 2 s.
            Assert.Equal(4, stays.Count);
            // The first record is skipped: the fourth row pushes it out early.
            Assert.All(stays.Values.Skip(1), stay => Assert.InRange(stay, 2f, 3f));
            // Only log text written after the "screen" command is checked, which shows that no
            // HitList object is left on screen.
            int shown = Log.ToString().Length;
            Do("screen");
            Assert.DoesNotContain("/HitList/", Log.ToString().Substring(shown));
        }
    }
}
