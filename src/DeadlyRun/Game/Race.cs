/*
 * Runs one race over Photon, from room setup to finish order and rewards. Prepare is the entry
 * point: the master client writes a shuffled starting-place list, a player count and a wait
 * deadline into the room's custom properties and creates the shared GameNetworkController, while
 * other clients poll the scene until that controller appears. Each client claims a slot with a
 * compare-and-set on "pcount", maps the slot to a spawner and spawns its own player. When waiting
 * ends, the master fills the empty slots with bots and calls MakeTheRaceStart on the controller.
 * Each client is subscribed to the controller's StartRace and runs the countdown and StartRace
 * from it. Finish events then hand out places in arrival order.
 */
#define ANALYTICS

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DeadlyRun.Configs;
using DeadlyRun.Core.Players;
using static DeadlyRun.Core.Players.Profile;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.BotController;
using DeadlyRun.Game.Players.Commands;
using DeadlyRun.Game.Players.Networking;
using DeadlyRun.Game.Players.States;
using DeadlyRun.Levels;
using DeadlyRun.Network.NetworkApplications;
using DeadlyRun.Tools;
using DeadlyRun.UI;
using DeadlyRun.UI.Game;
using DeadlyRun.UI.Game.Items;
using DeadlyRun.Utils;
using ExitGames.Client.Photon;
using UnityEngine;
using Utils;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace DeadlyRun.Game
{
	public abstract class Race
	{
		/// <summary>
		/// Resolves through the scene controller on every access, so it yields whatever race that
		/// controller currently holds.
		/// </summary>
		public static Race CurrentRace { get { return SingletonMonoBehaviour<GameSceneController>.Instance.Race; } }
		/// <summary>
		/// Events start with empty handlers so they can be raised without a null check.
		/// </summary>
		public event Action Prepared = () => { };
		public event Action Started = () => { };

		public event Action<PlayerController, int, TimeSpan> SomePlayerFinished = (a, b, c) => { };
		public event Action<PlayerController> PlayerDisconnect = a => { };

		protected virtual bool needStartCountdown {get { return true; } }
		/// <summary>
		/// Number of slots claimed so far, read from the room's "pcount" property that
		/// TakeNextSpawner advances; 0 when not in a room.
		/// </summary>
		public int PlayersConnected { get { return PhotonNetwork.inRoom ? (int)PhotonNetwork.room.customProperties["pcount"] : 0; } }
		protected abstract float DelayToMakeEveryonReady { get; }
		protected abstract float WaitForPlayersTime { get; }
		protected abstract int PlayersCount { get; }

		public GameUIView GameUI { get; set; }
		public PlayerController UserPlayer { get; private set; }
		public int UserFinishPlace { get; private set; }

		public event Action<int, TimeSpan> LocalPlayerFinished = (a, b) => { };
		public event Action MyPlayerJoined = () => { };

		List<PlayerController> players = new List<PlayerController>();
		/// <summary>
		/// One-based place given to the next player that finishes; PlayerOnFinished increments it
		/// after each finish.
		/// </summary>
		private int currentFinishPlace = 1;
		private bool alreadyJoined;
		private SwitchableCamera mainCameraSwitch;
		private PhotonNetworkApplication networkApplication;
		private GameNetworkController networkController;
		private InRoomTime syncedTime;
		/// <summary>
		/// Bots spawned so far by this client; SpawnNetworkBots uses it as an offset into the
		/// starting-place queue, and the mid-game bot methods change it.
		/// </summary>
		private int botsCount = 0;
		/// <summary>
		/// Sorted by x position in Prepare; on the master the array index becomes each spawner's
		/// number.
		/// </summary>
		private PlayerSpawner[] spawnPositions;
		private List<int> startingPlacesQueue;

		private DateTime raceStartTime;

		/// <summary>
		/// A local mode always gets LocalRace whatever its race type; otherwise the race type
		/// chooses the variant, and any type other than Tutorial or Friends gets NetworkRace.
		/// </summary>
		public static Race Create(IGameMode mode)
		{
			if (mode.IsLocal)
			{
				return new LocalRace();
			}
			switch (mode.RaceType)
			{
				case Analytics.RaceType.Tutorial:
					return new TutorialRace();
				case Analytics.RaceType.Friends:
					return new FriendsRace();
				default:
					return new NetworkRace();

			}
		}

		private int userPlayerStartPlace;

		/// <summary>
		/// The disconnect handler is attached first so that a lost connection during setup also
		/// fails the match. A non-master client allows its own spawn at once, while the master does
		/// so later inside WaitForPlayersCoroutine, after "pcount" has been reset.
		/// </summary>
		public virtual void Prepare(PhotonNetworkApplication application)
		{
			networkApplication = application;
			networkApplication.EventListener.DisconnectedFromPhoton += EventListenerOnDisconnected;

			PhotonNetwork.isMessageQueueRunning = true;
			try
			{
				Screen.sleepTimeout = SleepTimeout.NeverSleep;

				spawnPositions =
					UnityEngine.Object.FindObjectsOfType<PlayerSpawner>().OrderBy(spawner => spawner.transform.position.x).ToArray();

				OnMyClientJoined();

				if (!PhotonNetwork.isMasterClient)
				{
					NetworkControllerOnSpawnAllowed();
				}
			}
			catch (Exception e)
			{
				// Any setup error disconnects through Failure instead of leaving the race half
				// prepared.
				Debug.LogException(e);
				Failure("Fatal exception");
			}
		}

		private void EventListenerOnDisconnected()
		{
			try
			{
				StopCoroutines();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			// Runs even if stopping the coroutines throws, so the match is always reported as
			// failed.
			SingletonMonoBehaviour<GameSceneController>.Instance.FailMatch("Disconected from server.");
		}

		private bool raceIsStarted;
		private Coroutine spawnPlayerCoroutine;
		private Coroutine preStartCounterCoroutine;
		private Coroutine waitForPlayersCoroutine;

		private void StopCoroutines()
		{
			if(spawnPlayerCoroutine != null)
				Coroutiner.StopGlobalCoroutine(spawnPlayerCoroutine);

			if(preStartCounterCoroutine != null)
				Coroutiner.StopGlobalCoroutine(preStartCounterCoroutine);

			if(waitForPlayersCoroutine != null)
				Coroutiner.StopGlobalCoroutine(waitForPlayersCoroutine);
		}

		void OnMyClientJoined()
		{
			// Guards against running the join setup twice, which would reset room properties and
			// start a second wait coroutine.
			if (alreadyJoined) return;
			alreadyJoined = true;
			PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player);
			
			if (PhotonNetwork.isMasterClient)
			{
				Debug.Log("I'm master client");
				// Spawner numbers follow the x-sorted order, so number 0 is the leftmost spawner.
				for(int i = 0; i < spawnPositions.Length; ++i)
					spawnPositions[i].SetNumber(i);

				SetUpRandomStartingPlaces();

				networkController = PrefabFactory.CreateNetworkInstance<GameNetworkController>(Vector3.zero, Quaternion.identity);
				// Both the start time and the room timestamp come from the master at creation;
				// other clients pick up the InRoomTime component in FindNetworkController.
				networkController.GameNetworkStartTime = (float)PhotonNetwork.time;
				networkController.StartRace += NetworkControllerOnStartRace;
				syncedTime = networkController.GetComponent<InRoomTime>();
				syncedTime.SetRoomTimestamp();
			}
			waitForPlayersCoroutine = Coroutiner.StartGlobalCoroutine(WaitForPlayersCoroutine());
		}

		/// <summary>
		/// Writes startingPlace{i} for each slot and clears player{i}, so slot i is later mapped to
		/// spawner number startingPlace{i}.
		/// </summary>
		private void SetUpRandomStartingPlaces()
		{
			startingPlacesQueue = new List<int>(CreateStartingPlacesQueue());
			Hashtable hashtable = new Hashtable();

			for (int i = 0; i < PlayersCount; ++i)
			{
				hashtable.Add($"startingPlace{i}", startingPlacesQueue[i]);
				hashtable.Add($"player{i}", null);
			}

			PhotonNetwork.room.SetCustomProperties(hashtable);
		}

		/// <summary>
		/// Rebuilds the queue from room properties, so clients that never created it see the
		/// master's shuffled order; missing entries are skipped, which shortens the list.
		/// </summary>
		public void ReadStartingPlaces()
		{
			Hashtable hashtable = PhotonNetwork.room.customProperties;
			startingPlacesQueue = new List<int>();
			for (int i = 0; i < PlayersCount; ++i)
			{
				object startingPlace = hashtable[$"startingPlace{i}"];
				if (startingPlace != null)
				{
					startingPlacesQueue.Add((int)startingPlace);
				}
			}
		}

		/// <summary>
		/// Default order is a random permutation of 0..PlayersCount-1; subclasses may override it,
		/// for example to fix the order.
		/// </summary>
		protected virtual List<int> CreateStartingPlacesQueue()
		{
			List<int> startingPlace = Enumerable.Range(0,PlayersCount).ToList();
			startingPlace.Shuffle();
			return startingPlace;
		}

		/// <summary>
		/// Shared waiting sequence: the first delay is run by the client that is master at that
		/// point, and the extended loop repeats the master's close-spawn-start steps every second
		/// until StartRace arrives, so a client that becomes master later can still start the race.
		/// </summary>
		IEnumerator WaitForPlayersCoroutine()
		{
			yield return null;
			if (!PhotonNetwork.isMasterClient)
			{
				// Enumerating FindNetworkController resumes once per frame until the controller
				// exists, so StartRace is subscribed only after it is found.
				foreach(var nothing in FindNetworkController())
				{
					yield return null;
				}
				networkController.StartRace += NetworkControllerOnStartRace;
			}
			
			if (PhotonNetwork.isMasterClient)
			{
				// "pcount" must be reset before this client claims a slot, since the
				// compare-and-set in TakeNextSpawner expects the current count.
				PhotonNetwork.room.SetCustomProperties(new Hashtable { { "pcount", 0 } });
				// Deadline in room time, for example a 20 s wait with a 5 s ready delay gives
				// endWaitAt = now + 15, leaving the ready delay for bots and the countdown.
				PhotonNetwork.room.SetCustomProperties(new Hashtable { { "endWaitAt", (float)syncedTime.RoomTime + Mathf.Max(0, WaitForPlayersTime - DelayToMakeEveryonReady) } });
				
				OpenRoom();
				NetworkControllerOnSpawnAllowed();
			}
			
			Coroutiner.StartGlobalCoroutine(WaitRaceStartConditions());
			
			while (!startTheRace)
			{
				yield return null;
			}

			var remainingDelay = DelayToMakeEveryonReady;
			// first delay
			if (PhotonNetwork.isMasterClient)
			{
				networkApplication.CloseRoom();
				Debug.Log("Room is closed. Waiting some time to make people ready");
				if (WaitForPlayersTime > 0f)
				{
					// The 2 seconds spent here are taken off the shared delay so the master does
					// not wait longer than the other clients overall.
					remainingDelay -= 2f;
					yield return new WaitForSeconds(2);
				}
				yield return new WaitForSeconds(0.5f);
				// Fills the room up to PlayersCount; SpawnNetworkBots also caps the number by the
				// free queue entries.
				SpawnNetworkBots(PlayersCount - UnityEngine.Object.FindObjectsOfType<PlayerController>().Length);
			}
			
			yield return new WaitForSeconds(remainingDelay);
			
			Debug.Log("Considering everyone is ready.");
			// second delay, extended
			while (!raceIsStarted)
			{
				if (PhotonNetwork.isMasterClient)
				{
					networkApplication.CloseRoom();
					Debug.Log("Room is closed by switched client. Wait for 2 seconds more");
					if (WaitForPlayersTime > 0f)
					{
						yield return new WaitForSeconds(2);
					}
					// Max with 1 keeps at least one slot counted even when no PlayerController is
					// found yet.
					SpawnNetworkBots(PlayersCount - Mathf.Max(1, UnityEngine.Object.FindObjectsOfType<PlayerController>().Length));
					networkController.MakeTheRaceStart();
					Debug.Log("Start the race");
				}
				yield return new WaitForSeconds(1);
			}
		}
		
		protected bool startTheRace;
		/// <summary>
		/// Ends the waiting phase when the deadline passes or all PlayersCount slots are claimed,
		/// whichever comes first.
		/// </summary>
		protected virtual IEnumerator WaitRaceStartConditions()
		{
			var endOfWaitingForPlayersTime = (float)PhotonNetwork.room.customProperties["endWaitAt"];
			Debug.Log($"EndWaitAt = {endOfWaitingForPlayersTime}, time to wait = {endOfWaitingForPlayersTime - syncedTime.RoomTime}");
			// For example, with PlayersCount 4 and 4 slots claimed the loop exits at once even
			// before the deadline.
			while (syncedTime.RoomTime < endOfWaitingForPlayersTime && PlayersConnected < PlayersCount)
			{
				yield return null;
			}
			startTheRace = true;
		}

		protected virtual void OpenRoom()
		{
			PhotonNetwork.room.open = true;
			PhotonNetwork.room.visible = true;
		}

		/// <summary>
		/// The parameter is the requested number, but the field this.botsCount holds bots already
		/// spawned; the two are distinct.
		/// </summary>
		void SpawnNetworkBots(int botsCount)
		{
			try
			{
				ReadStartingPlaces();
				// A claimed slot whose player has not spawned yet is not free, so bots get no more
				// than the entries left after the claimed ones and the bots already spawned.
				botsCount = Mathf.Min(botsCount, PlayersCount - PlayersConnected - this.botsCount);
				for (int i = 0; i < botsCount; ++i)
				{

					// Bots take the queue entries after those already claimed by players and bots, e.g.
					// with 2 players connected and no bots yet the first bot uses startingPlacesQueue[2].
					int place = startingPlacesQueue[PlayersConnected + this.botsCount];
					PlayerSpawner playerSpawner = spawnPositions.SingleOrDefault(spawner => spawner.Place == place);
					Debug.Log($"Spawning bot at place number {place}");

					var networkPlayer = PrefabFactory.CreateNetworkInstance<NetworkPlayerHandler>
					(
						playerSpawner.GetComponent<Transform>().position,
						Quaternion.identity
					);
					// Bots are numbered from 1 within this call, and the flag tells the handler
					// whether the race is a LocalRace.
					networkPlayer.CreateBotLocalPlayer(i + 1, this is LocalRace);
					networkPlayer.playerController.Init(true);
					playerSpawner.Activate();
					++this.botsCount;
				}
				// Reports the capped number of bots from this call, which can be 0 or negative
				// when no entries are free.
				Analytics.An.BotsInRace(SingletonMonoBehaviour<GameSceneController>.Instance.GameMode.RaceType, botsCount);
			}
			catch (Exception e)
			{
				Debug.LogError("Bots spawning failed");
				Debug.LogException(e);
			}
		}

		/// <summary>
		/// Setting raceIsStarted ends the extended loop in WaitForPlayersCoroutine, and the network
		/// wait countdown is replaced by the pre-start one.
		/// </summary>
		private bool NetworkControllerOnStartRace()
		{
			raceIsStarted = true;

			GameUI.StopNetworkCountdown();
			OnRacePrepared();
			preStartCounterCoroutine = Coroutiner.StartGlobalCoroutine(PreStartCounter());
			
			return true;
		}

		/// <summary>
		/// With needStartCountdown the UI counts 3 seconds before StartRace; a UI error is only
		/// logged so the race still starts.
		/// </summary>
		protected virtual IEnumerator PreStartCounter()
		{
			if (needStartCountdown)
			{
				try
				{
					GameUI.StartCountdown(3);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				yield return new WaitForSeconds(3);
			}
			StartRace();
			yield break;
		}

		protected void OnRacePrepared()
		{
			Debug.Log("Race prepared...");
			Prepared();
		}

		/// <summary>
		/// Requires mainCameraSwitch from SetupScene; an exception here fails the race through
		/// Failure. The player list is rebuilt from the scene, so only players present at this
		/// moment receive RunCommand and finish tracking.
		/// </summary>
		public void StartRace()
		{
			try
			{
				// Finish times in PlayerOnFinished are measured from this wall-clock moment.
				raceStartTime = DateTime.UtcNow;

				players = UnityEngine.Object.FindObjectsOfType<PlayerController>().ToList();

				foreach (var player in players)
				{
					player.HandleCommand(new RunCommand());
					player.Finished += PlayerOnFinished;
				}
				
				var movingItems = UnityEngine.Object.FindObjectsOfType<MovingItem>();
				foreach (var movingItem in movingItems)
				{
					movingItem.Activate();
				}

				// Switches to camera mode 1 over 0.5 s; SetupScene may insert a start camera at
				// index 0 so the race view follows it.
				mainCameraSwitch.SwitchToMode(1, 0.5f);
				OnStartedRace();
				Started();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Failure("Fatal exception");
			}
		}

		protected virtual void OnStartedRace()
		{
			GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnRaceComplete();
		}

		/// <summary>
		/// The disconnect handler is removed before disconnecting so a normal finish is not
		/// reported as a failed match.
		/// </summary>
		public virtual void FinishRace()
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;

			StopCoroutines();
			networkApplication.EventListener.DisconnectedFromPhoton -= EventListenerOnDisconnected;
			networkApplication.Disconnect();
		}

		/// <summary>
		/// Picks the unfinished player with the largest x; returns null when the list is empty or
		/// all players have finished.
		/// </summary>
		public PlayerController CurrentLeader()
		{
			int index = -1;
			for (int i = 0; i < players.Count; ++i)
			{
				if(players[i].CurrentState.StateType == StateType.FinishState)
					continue;
				
				if (index == -1 || players[i].transform.position.x > players[index].transform.position.x)
					index = i;
			}

			if (index == -1)
				return null;

			return players[index];
		}

		/// <summary>
		/// Yields each frame until a GameNetworkController exists and stores it, then takes the
		/// shared InRoomTime from the scene.
		/// </summary>
		IEnumerable FindNetworkController()
		{
			while ((networkController = UnityEngine.Object.FindObjectOfType<GameNetworkController>()) == null)
			{
				yield return new WaitForEndOfFrame();
			}
			syncedTime = UnityEngine.Object.FindObjectOfType<InRoomTime>();
			syncedTime.SetRoomTimestamp();
		}

		/// <summary>
		/// Starts this client's spawn and then the subclass hook; errors fail the race.
		/// </summary>
		void NetworkControllerOnSpawnAllowed()
		{
			try
			{
				spawnPlayerCoroutine = Coroutiner.StartGlobalCoroutine(SpawnMyPlayer());
				OnAfterSpawnAllowed();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Failure("Fatal exception");
			}
		}

		protected virtual void OnAfterSpawnAllowed()
		{
			StartCountdown();
		}

		protected void StartCountdown()
		{
			if (WaitForPlayersTime > 0)
			{
				// The displayed countdown adds 3 seconds for the pre-start counter, for example 20
				// s of waiting shows 23.
				GameUI.StartNetworkCountdown((int)WaitForPlayersTime + 3);
			}
		}

		/// <summary>
		/// Claims a slot by compare-and-set: player{place} and pcount = place+1 are written only if
		/// pcount still equals place. Yields -1 while waiting for a reply, then yields the spawner
		/// number for the claimed slot; it ends without a number on failure or after 20 s of real
		/// time.
		/// </summary>
		IEnumerable<int> TakeNextSpawner()
		{
			var waitForUntilTime = Time.realtimeSinceStartup + 20;
			int place = PlayersConnected;
			if (place >= PlayersCount)
			{
				Failure("Connected after the server added more clients");
				yield break;
			}
			var key = $"player{place}";
			var pcount = "pcount";
			int takenSpawner = -1;
			bool? spawnerIsTaken = null;
			var success = new Action<Hashtable>(hashtable =>
			{
				// Only property changes that include both this slot's key and "pcount" decide the
				// outcome; unrelated updates are ignored.
				if (!hashtable.ContainsKey(key) || !hashtable.ContainsKey(pcount)) return;
				// Another client's ID under the same key means it won this slot, so the loop
				// retries with the new count.
				if (hashtable[key].Equals(PhotonNetwork.player.ID))
				{
					Debug.Log("Cas successfull");
					spawnerIsTaken = true;
				}
				else
				{
					Debug.Log("Didn't take the place... Repeat");
					spawnerIsTaken = false;
				}
			});
			var failure = new Action(() =>
			{
				Debug.Log("Cas failed");
				// A failed compare-and-set when all slots are full cannot be retried, so the race
				// fails; otherwise the loop keeps waiting for the property update that tells which
				// client won.
				if (PlayersConnected >= PlayersCount)
				{
					Failure("PlayersConnected >= PlayersCount");
					spawnerIsTaken = null;
				}
			});

			networkApplication.EventListener.PhotonCustomRoomPropertiesChanged += success;
			networkApplication.EventListener.CustomPropertiesCasFailed += failure;

			while (true)
			{
				PhotonNetwork.room.SetCustomProperties(new Hashtable { {key, PhotonNetwork.player.ID} , {pcount, place+1} }, new Hashtable { { pcount, place } });

				while (!spawnerIsTaken.HasValue)
				{
					if (waitForUntilTime < Time.realtimeSinceStartup)
					{
						Failure("Watchdog on spawner queue.");
						yield break;
					}
					yield return -1;
				}

				if (spawnerIsTaken.Value)
				{
					takenSpawner = place;
					break;
				}

				// Retry uses the current count, for example losing slot 1 to another client moves
				// this client to slot 2 if pcount is now 2.
				place = PlayersConnected;
				if (place >= PlayersCount)
				{
					Failure("Connected after the server added more clients");
					yield break;
				}
				key = $"player{place}";
				spawnerIsTaken = null;
			}

			networkApplication.EventListener.PhotonCustomRoomPropertiesChanged -= success;
			networkApplication.EventListener.CustomPropertiesCasFailed -= failure;
				
			yield return (int)PhotonNetwork.room.customProperties[$"startingPlace{takenSpawner}"];
		}

		/// <summary>
		/// Turns the claimed slot into a spawner and spawns the local player; any failure along the
		/// way ends the coroutine after Failure.
		/// </summary>
		IEnumerator SpawnMyPlayer()
		{

			int place = -1;

			foreach (var startingPlace in TakeNextSpawner())
			{
				// -1 values mean the claim is still pending; the first other value is the spawner
				// number.
				place = startingPlace;
				if (place != -1) break;
				yield return null;
			}
			
			if (place == -1)
			{
				Failure("Spawner not taken, place == -1");
				yield break;
			}

			PlayerSpawner playerSpawner = null;
			// Waits frame by frame until a spawner reports this number, since on non-master
			// clients the spawner numbers come from the master.
			while (playerSpawner == null)
			{
				playerSpawner = spawnPositions.SingleOrDefault(spawner => spawner.Place == place);
				if (playerSpawner == null) yield return null;
			}
			
			if (playerSpawner.IsActivated)
			{
				Failure("Spawner already taken.");
				yield break;
			}

			var networkPlayer = PrefabFactory.CreateNetworkInstance<NetworkPlayerHandler>
					(playerSpawner.GetComponent<Transform>().position, Quaternion.identity);

			networkPlayer.CreateRealLocalPlayer();
			networkPlayer.playerController.Init(false);
			// Start places are one-based, for example spawner number 3 gives StartPlace 4.
			networkPlayer.playerController.StartPlace = place + 1;

			playerSpawner.Activate();

			// SetupScene is iterated so subclasses can spread camera setup over several frames
			// before UserPlayer is exposed.
			foreach (var nothing in SetupScene(networkPlayer))
			{
				yield return null;
			}

			UserPlayer = networkPlayer.playerController;
			userPlayerStartPlace = place + 1;
			MyPlayerJoined();

			SetupScene(networkPlayer);
		}

		/// <summary>
		/// Points the follow camera at the local player with a minimum speed from the local player
		/// values; a start camera, if tagged, is disabled and placed first among the main camera's
		/// modes.
		/// </summary>
		protected virtual IEnumerable SetupScene(NetworkPlayerHandler playerHandler)
		{
			var followCamera = UnityEngine.Object.FindObjectOfType<CameraSmoothFollow2D>();
			followCamera.LevelDescr = UnityEngine.Object.FindObjectOfType<LevelDescriptor>();
			followCamera.Target = playerHandler.playerController;
			followCamera.MinTargetSpeed = LocalPlayerValues.Get(PlayerParam.Speed);
			var startCamera = GameObject.FindGameObjectWithTag("StartCamera")?.GetComponent<Camera>();
			mainCameraSwitch = Camera.main.GetComponent<SwitchableCamera>();
			if (startCamera != null)
			{
				startCamera.enabled = false;
				mainCameraSwitch.CameraModes.Insert(0, startCamera);
			}
			yield break;
		}

		/// <summary>
		/// Counts players at or ahead of myPlayer on x, including itself, so the result is a
		/// one-based place; for example x values 10, 20, 30 with myPlayer at 20 give 2, and ties
		/// count as ahead.
		/// </summary>
		public int GetCurrentPlaceOf(PlayerController myPlayer)
		{
			return players.Count(player => myPlayer.position.x <= player.position.x);
		}

		/// <summary>
		/// Matches by PhotonView viewID, not by player ID; returns null when no player matches.
		/// </summary>
		public PlayerController PlayerById(int id)
		{
			return players.FirstOrDefault(player => player.GetComponent<PhotonView>().viewID == id);
		}

		/// <summary>
		/// Places are given in the order finish events arrive on this client.
		/// </summary>
		void PlayerOnFinished(PlayerController player)
		{
			var raceFinishTime = DateTime.UtcNow - raceStartTime;
			SomePlayerFinished(player, currentFinishPlace, raceFinishTime);
			var raceType = SingletonMonoBehaviour<GameSceneController>.Instance.GameMode.RaceType;
			var levelName = SingletonMonoBehaviour<GameSceneController>.Instance.LoadedLevel;
			if (player.IsControlledByLocalPlayer)
			{
				// After the local player finishes, a disconnect no longer fails the match.
				networkApplication.EventListener.DisconnectedFromPhoton -= EventListenerOnDisconnected;

				UserFinishPlace = currentFinishPlace;
				Analytics.An.FinishRace(raceType, levelName, userPlayerStartPlace, currentFinishPlace, (float)raceFinishTime.TotalSeconds);
				LocalPlayerFinished(currentFinishPlace, raceFinishTime);
				CreateRewardsForPlayer();
			}
			else if(player.IsControlledLocally)
			{
				Analytics.An.BotsFinishRace(levelName, player.StartPlace, currentFinishPlace, (float)raceFinishTime.TotalSeconds);
			}
			++currentFinishPlace;
		}

		protected void CreateRewardsForPlayer()
		{
			var gameMode = SingletonMonoBehaviour<GameSceneController>.Instance.GameMode;
			var rewardEntries = gameMode.CreateRewards(Level.Level, UserFinishPlace);
			Profile.Data.PushRewards(rewardEntries);
		}

		/// <summary>
		/// Only logs and disconnects.
		/// </summary>
		public void Failure(string reason)
		{
			Debug.LogError(reason);
			Debug.LogError("Gently failing the race.");
			networkApplication.Disconnect();
		}

		/// <summary>
		/// The bot starts in RunState so it moves immediately, and it is added to players so leader
		/// and place queries include it; it also counts toward botsCount.
		/// </summary>
		public PlayerAIController AddBotInMidGame(Vector3 position)
		{
			var networkPlayer = PrefabFactory.CreateNetworkInstance<NetworkPlayerHandler>
			(
				position,
				Quaternion.identity
			);
			networkPlayer.CreateBotLocalPlayer(botsCount+1, false);
			++botsCount;
			networkPlayer.playerController.StartingState = StateType.RunState;
			networkPlayer.playerController.Init(true);
			players.Add(networkPlayer.playerController);
			return networkPlayer.playerController as PlayerAIController;
		}

		/// <summary>
		/// Only adjusts the count and the tracked list; the bot object itself is left untouched.
		/// </summary>
		public void DestroyBotInMidGame(PlayerAIController playerAIController)
		{
			--botsCount;
			players.Remove(playerAIController);
		}
	}
}
