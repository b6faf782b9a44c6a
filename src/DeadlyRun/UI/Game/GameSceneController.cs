/*
 * Runs the race scene. Start removes a leftover intersceneCamera clone, takes the game mode from
 * the menu controller and asks its match maker for a match, passing InitQueue and FailMatch.
 * InitQueue fills an execution queue with commands that load the stage and background, prepare the
 * race, set up the UI and set animator orders. An injector gives those commands access to this
 * controller and the game UI. Assigning Race hooks its events into the UI, the tutorial, quests
 * and music. Subscribe wires the local player to the UI, and FailMatch reports an error once.
 */
#define ANALYTICS

using System;
using System.Linq;
using DeadlyRun.Tutorial.Controllers;
using DeadlyRun.Configs;
using DeadlyRun.Core.Players;
using static DeadlyRun.Core.Players.Profile;
using DeadlyRun.Game;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Items.Weapons;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.BotController;
using DeadlyRun.Levels;
using DeadlyRun.Menu.Controllers;
using DeadlyRun.Network.NetworkApplications;
using DeadlyRun.Queue;
using DeadlyRun.Queue.Commands;
using DeadlyRun.Queue.Commands.Game;
using DeadlyRun.UI.Controls;
using DeadlyRun.UI.Game.Hitlist.HitEvents;
using DeadlyRun.UI.Game.Items;
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using Utils;
using Priority = DeadlyRun.Utils.Priority;

namespace DeadlyRun.UI.Game
{
    public class GameSceneController : SingletonMonoBehaviour<GameSceneController>
    {
        [SerializeField, EditorAssigned] private GameObject backgroundPrefab;

        [SerializeField]
        [EditorAssigned]
        private GameUIView gameUi;

        [SerializeField, EditorAssigned] private GameObject winFxPrefab;
        /// <summary>
        /// Taken from this GameObject in Start. The LocalPlayer setter hands it to each assigned
        /// player.
        /// </summary>
        private InputHandler inputHandler;
        private LevelDescriptor level;
        private PlayerController localPlayer;

        public GameUIView GameUi => gameUi;

        private ExecutionQueue queue;

        public string LoadedLevel { get; private set; }

        public PlayerController LocalPlayer
        {
            get { return localPlayer; }
            // Each assigned player gets this scene's input handler. A null value would throw here.
            set
            {
                localPlayer = value;
                localPlayer.InputHandler = inputHandler;
            }
        }

        private Race race;

        /// <summary>
        /// X position of the leftmost spawner, set when the race is prepared.
        /// </summary>
        public float LeftEdgePosition;
        /// <summary>
        /// Makes FailMatch act only once.
        /// </summary>
        private bool matchFailed;

        public Race Race
        {
            get { return race; }
            // Each assignment adds these five handlers to the race that was assigned.
            set
            {
                race = value;
                race.Prepared += RaceOnPrepared;
                race.Started += RaceOnStarted;
                race.SomePlayerFinished += RaceOnSomePlayerFinished;
                race.LocalPlayerFinished += RaceOnLocalPlayerFinished;
                race.PlayerDisconnect += OnPlayerDisconnect;
            }
        }

        private void OnPlayerDisconnect(PlayerController player)
        {
            gameUi.ProcessHitEvent(new DisconnectEvent(player.Name));
        }

        public IGameMode GameMode { get; private set; }

        [UsedImplicitly]
        private void Start()
        {
            // Looks the object up by the name Unity gives an instantiated clone.
            var intersceneCamera = GameObject.Find("IntersceneCamera(Clone)");
            
            if (intersceneCamera != null)
            {
                Destroy(intersceneCamera);
            }

            GameMode = GameGlobalMonoBehaviour<MenuSceneController>.Instance.GameMode;
            inputHandler = GetComponent<InputHandler>();

            // The boosters HUD stays hidden until the race tutorial is complete.
            if (!Profile.Tutorial.IsRaceTutorialComplete) gameUi.HideBoostersHud();

            // InitQueue takes the network application and level name, and FailMatch takes an error
            // message.
            GameMode.MatchMaker.Make(InitQueue, FailMatch);
        }

        private void RaceOnStarted()
        {
            // Adds to the UI every PlayerController present at race start.
            foreach (var controller in FindObjectsOfType<PlayerController>())
                gameUi.AddPlayer(controller); 

            // The race HUD appears 4 seconds after the start. SwitchToRaceHud checks gameUi in
            // case the scene is gone by then.
            DOVirtual.DelayedCall(4.0f, SwitchToRaceHud);

            Profile.Tutorial.OnRaceStart(GameMode.RaceType);
            GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnRaceStarted();
            // The price is spent when the race starts, not when it is matched. For FriendsMode
            // this call does nothing.
            GameMode.SpendPrice();
            if (PlayerQuests.IsQuestsAvailable) Profile.Quests.StartRace();
            GameGlobalMonoBehaviour<MixerSettings>.Instance.StartMusic();
        }

        private void SwitchToRaceHud()
        {
            if (gameUi != null) gameUi.SwitchToRaceHud();
        }

        public void ChangeToMainHud()
        {
            gameUi.ChangeHud(HudType.Main);
        }

        private void RaceOnPrepared()
        {
            level = FindObjectOfType<LevelDescriptor>();
            // Spawners are sorted by x, so the first one is the leftmost. With no spawners,
            // indexing it throws.
            var spawners = FindObjectsOfType<PlayerSpawner>().OrderBy(spawner => spawner.transform.position.x).ToArray();
            LeftEdgePosition = spawners[0].transform.position.x;
            var finishLevelItem = FindObjectOfType<FinishLevelItem>();
            // The UI receives the start x and the finish item's x as the two ends of the track.
            gameUi.Init(spawners[0].transform.position.x, finishLevelItem.transform.position.x);
        }

        private void RaceOnSomePlayerFinished(PlayerController playerController, int place, TimeSpan time)
        {
            gameUi.ShowPlayerFinished(playerController, place, time);
            gameUi.ProcessHitEvent(new FinishEvent(playerController.Name));
        }

        private void RaceOnLocalPlayerFinished(int place, TimeSpan time)
        {
            if (PlayerQuests.IsQuestsAvailable) Profile.Quests.FinishRace(place);
            GameGlobalMonoBehaviour<MixerSettings>.Instance.PlayNextMusic();

            // The win effect is shown only for first place, on the local player.
            if (place == 1)
            {
                AddWinFx(localPlayer);
            }
        }

        public void OnPlayerHit(int killerId, int victimId, PlayerItemType weapon)
        {
            // PlayerById may return null, and then a null name is passed on. If the factory
            // returns null, nothing is shown.
            var hitEvent = FragEvent.CreateFragEvent(race.PlayerById(killerId)?.Name, race.PlayerById(victimId)?.Name,
                weapon);
            if (hitEvent == null) return;
            gameUi.ProcessHitEvent(hitEvent);
        }

        public void OnItemUse(int playerId, PlayerItemType item)
        {
            var useEvent = HitEvent.CreateUseEvent(item, race.PlayerById(playerId)?.Name);
            if (useEvent == null) return;
            gameUi.ProcessHitEvent(useEvent);
        }

        public void Subscribe()
        {
            try
            {
                LocalPlayer.WeaponChanged += tuple => gameUi.ChangeWeapon(tuple, true);
                LocalPlayer.WeaponsSwitched += gameUi.SwitchWeapons;
                gameUi.WeaponClicked += LocalPlayer.UseWeapon;
                gameUi.SwitchWeaponsClicked += LocalPlayer.SwitchWeapons;
                // Called after the handlers are attached, so any event it raises reaches the UI.
                LocalPlayer.UpdateCurrentWeapon();
                // Subscribed whether or not quests are available, and removed again in OnDestroy.
                Profile.Quests.QuestCompleted += gameUi.ShowPopUp;
                if (PlayerQuests.IsQuestsAvailable)
                {
                    LocalPlayer.PlayerJumped += Profile.Quests.Jump;
                    LocalPlayer.OnFall += Profile.Quests.Fall;
                    LocalPlayer.ItemUsed += Profile.Quests.AddWeaponUsage;
                    // Jerk usage counts only when some food was actually eaten.
                    LocalPlayer.Stomach.FoodEaten += count => { if (count > 0) Profile.Quests.UseJerk(); };
                }
            }
            catch (Exception e)
            {
                string message = "Failed to subscribe in GameSceneController.";
                Debug.LogError($"{message} lp: {localPlayer}, gu: {gameUi}, pq:{Profile.Quests}");
                // A failure is reported through the race when one exists, otherwise through
                // FailMatch.
                if (race != null)
                {
                    race.Failure(e.ToString());
                }
                else
                {
                    FailMatch(message);
                }
            }
        }

        [UsedImplicitly]
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Profile.Quests.QuestCompleted -= gameUi.ShowPopUp;
        }

        public void FailMatch(string message)
        {
            // Second and later calls return at once, so the error UI and FailRace run a single
            // time.
            if (matchFailed) return;
            matchFailed = true;
            if (PlayerQuests.IsQuestsAvailable) Profile.Quests.FailRace();
            Debug.LogError($"FailMatch: {message}");
            gameUi.OnErrorOccured(message);
        }

        private void InitQueue(PhotonNetworkApplication app, string levelName)
        {
            LoadedLevel = levelName;
            Analytics.An.PlayRace(GameMode.RaceType, LoadedLevel);
            var injector = new MassInjector();
            injector.AddInjector(Injector.Create(this));
            injector.AddInjector(Injector.Create(gameUi));
            queue = new ExecutionQueue(injector);
            // Processing starts first, then five commands are appended at Normal priority: stage,
            // background, race preparation, UI, and animator orders.
            queue.StartProcessing();
            queue.AddToEndOfQueue(new LoadStageCommand(levelName), Priority.Normal);
            queue.AddToEndOfQueue(new LoadBackCommand(), Priority.Normal);
            queue.AddToEndOfQueue(
                new PrepareRaceCommand(GameMode, gameUi, app, levelName.Contains("Level0")),
                Priority.Normal);
            queue.AddToEndOfQueue(new InitUiCommand(backgroundPrefab), Priority.Normal);
            queue.AddToEndOfQueue(new SetAnimatorOrdersCommand(), Priority.Normal);
        }

        public void CompleteRace()
        {
            // Race may still be null if the match never started.
            Race?.FinishRace();
            if (TutorialController.Instance)
            {
                TutorialController.Instance.DisableAllTriggers();
            }
        }

        public void WarnPlayer(Transform target, ITargetedWeapon weapon)
        {
            gameUi.CreateWarning(target, weapon);
        }

        public void AddWinFx(PlayerController player)
        {
            GameObject fx = Instantiate(winFxPrefab);
            // worldPositionStays false keeps the prefab's local offset relative to the player.
            fx.transform.SetParent(player.transform, false);
        }

        /// <summary>
        /// Reads 0 until RaceOnPrepared has found a LevelDescriptor.
        /// </summary>
        public float LevelFloorY => level?.LevelFloor.Y ?? 0;

        public bool IsUnderTheLevelFloor(PlayerController playerController)
        {
            // Returns false until a level has been found.
            return level?.IsUnderTheLevelFloor(playerController.gameObject) ?? false;
        }
    }
}
