/*
 * Tracks a player's progress through the tutorial as one ordered TutorialState value, plus counts
 * of multiplayer and arena races. The constructor loads the progress from PlayFab user data. A
 * legacy space-separated "Tutorial" record is migrated once and then cleared; otherwise the JSON
 * "TutorialV2" record or a default save is read. It then applies level-gated unlocks and starts a
 * global coroutine that writes the JSON save whenever Save() has raised the flag. Event methods
 * advance the state, and the properties compare it against thresholds: >= means a feature is
 * unlocked, and == means that step is the one currently offered.
 */
#define ANALYTICS

using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using DeadlyRun.Assets.Source.DeadlyRun.Tutorial;
using DeadlyRun.Core.Players;
using DeadlyRun.Core.Players.Saves;
using DeadlyRun.Game;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.UI.Game;
using DeadlyRun.Utils;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using Utils;

namespace DeadlyRun.Tutorial
{
	public class PlayerTutorial
	{
		public int MultiPlayed;
		public int ArenaPlayed;

		public const string OLD_TUTORIAL = "Tutorial";
		public const string TUTORIAL = "TutorialV2";
		
		/// <summary>
		/// Incremented in OnRaceStart, where tutorial races add to it only while it is still 0. The
		/// migration code reads the thresholds 3 and 4 from it.
		/// </summary>
		private int racesDoneIncludingTutorial; //Не 0 означает что первая обучающая гонка сокчена
		private TutorialState state;
		private bool needSave;

		/// <summary>
		/// Every check in this class compares these numeric values, with &lt; or &gt;= for progress
		/// and == for the active step. A new value's number therefore decides where it falls in the
		/// sequence.
		/// </summary>
		public enum TutorialState
		{
			None = -1, //Не меняется, по умолчанию
			StartMovie = 0,//посмотреть ваступительный ролик
			Tutorial_a = 10, //пройти обучающий уровень 
			Tutorial_b = 20, 
			Tutorial_c = 30, 
			Tutorial_d = 40, 
			RaceTutorialComplete = 50,//закончить первую гонку
			ZombieCreated = 60,//создать зомби
			CustomizeTutorialComplete = 70,
			WeaponryWindowTutorialComplete = 80,//закончить обучение магазину
			TutorialDaylyRewardTaked = 90,//обучающая награда взята
			ChestTutorialComplete = 91,
			BoosterTutorialAvailable = 120,
			BoostersTutorialComplete = 121,
			QuestsTutorialAvailable = 130,
			QuestsTutorialComplete = 131,
			PwfTutorialAvailable = 140,
			PwfTutorialComplete = 141,
			ArenaTutorialAvailable = 150,
			ArenaTutorialComplete = 151,
			TutorialComplete=10000//закончить обучение игре	
		}

		/// <summary>
		/// Maps the current step to a scene name, and StartMovie shares the first level. Any state
		/// outside StartMovie..Tutorial_d, None included, throws, so callers may only ask while the
		/// race tutorial is unfinished.
		/// </summary>
		public string GetNextTutorialLevel()
		{
			switch (state)
			{
				case TutorialState.StartMovie:
				case TutorialState.Tutorial_a:
					return "Level0-a";
				case TutorialState.Tutorial_b:
					return "Level0-b";
				case TutorialState.Tutorial_c:
					return "Level0-c";
				case TutorialState.Tutorial_d:
					return "Level0-d";
				default:
					throw new ArgumentException();
			}
		}

		/// <summary>
		/// Matches only the exact open level, so a level-up that jumps past it does nothing here.
		/// The constructor's catch-up checks cover that case on the next load.
		/// </summary>
		public void OnPlayerLevelUp(int level)
		{
			if (level == FriendsMode.OpenLevel)
			{
				OnTutorialPartComplete(TutorialState.PwfTutorialAvailable);
			}

			if (level == ArenaMode.OpenLevel)
			{
				OnTutorialPartComplete(TutorialState.ArenaTutorialAvailable);
			}
		}
		
		public PlayerTutorial(Dictionary<string, UserDataRecord> data)
		{
			string oldTutorialString = PlayFabDataTools.GetValue(data, OLD_TUTORIAL, "");
			if (!string.IsNullOrEmpty(oldTutorialString))
			{
				// Fields are read by position: 0 is zombie created, 1 is tutorial completed, 8 is
				// the race count, 9 is the daily reward state. A record with fewer than 10 fields,
				// or a field that does not parse, throws.
				string[] fields = oldTutorialString.Split(' ');
				bool tutorialCompleted = bool.Parse(fields[1]);
				bool zombieCreated = bool.Parse(fields[0]);
				racesDoneIncludingTutorial = int.Parse(fields[8]);
				DailyRewardState dailyRewardState = (DailyRewardState) int.Parse(fields[9]);

				// Each later matching condition overwrites the earlier one, so the last match wins
				// rather than the highest. For example, zombieCreated true with 3 races gives
				// BoosterTutorialAvailable. With no match at all the state stays
				// ArenaTutorialComplete.
				this.state = TutorialState.ArenaTutorialComplete;
				
				if (tutorialCompleted)
					this.state = TutorialState.RaceTutorialComplete;
				if (zombieCreated)
					this.state = TutorialState.ZombieCreated;
				if (dailyRewardState == DailyRewardState.TutorialReward)
					this.state = TutorialState.WeaponryWindowTutorialComplete;
				if (dailyRewardState == DailyRewardState.NormalDaily)
					this.state = TutorialState.ChestTutorialComplete;	
				
				if (racesDoneIncludingTutorial >= 3)
				{
					this.state = TutorialState.BoosterTutorialAvailable;
				}
				
				if (racesDoneIncludingTutorial >= 4)
				{
					this.state = TutorialState.QuestsTutorialAvailable;
				}

				// Example: state QuestsTutorialAvailable (130) with the player at or above the
				// friends open level becomes PwfTutorialComplete (141).
				if (Profile.Level.Level >= FriendsMode.OpenLevel && this.state < TutorialState.PwfTutorialAvailable)
				{
					this.state = TutorialState.PwfTutorialComplete;
				}
				
				if (Profile.Level.Level >= ArenaMode.OpenLevel && this.state < TutorialState.ArenaTutorialAvailable)
				{
					this.state = TutorialState.ArenaTutorialComplete;
				}
				
				// Clearing the legacy key makes this migration branch run only once. Save only
				// raises the flag, and Saver writes the V2 record after it starts.
				PlayFabManager.Instance.UpdateData<string>(OLD_TUTORIAL, "");
				Save();
			}
			else
			{
				// A null default tells a missing key apart from a stored value, so players without
				// a record get the default save.
				string tutorialString = PlayFabDataTools.GetValue(data, TUTORIAL, (string) null);
				PlayFabTutorialSave save = tutorialString == null ? PlayFabTutorialSave.GetDefoultSave() : JsonConvert.DeserializeObject<PlayFabTutorialSave>(tutorialString);
				ArenaPlayed = save.ArenaPlayed;
				MultiPlayed = save.MultiPlayed;
				
				state = save.State;
				racesDoneIncludingTutorial = save.RacesDoneIncludingTutorial;
			}

			// Catch-up for levels reached earlier. It goes through OnTutorialPartComplete, so it
			// can only raise the state.
			if (this.state < TutorialState.PwfTutorialAvailable)
			{
				if (Profile.Level.Level >= FriendsMode.OpenLevel)
				{
					OnTutorialPartComplete(TutorialState.PwfTutorialAvailable);
				}
			}
			
			if (this.state < TutorialState.ArenaTutorialAvailable)
			{
				if (Profile.Level.Level >= ArenaMode.OpenLevel)
				{
					OnTutorialPartComplete(TutorialState.ArenaTutorialAvailable);
				}
			}

			// The coroutine never ends, and each constructed instance starts its own.
			Coroutiner.StartGlobalCoroutine(Saver());
		}

		/// <summary>
		/// Skips the first frame, then checks the flag once per frame. Any number of Save() calls
		/// within one frame collapse into a single UpdateData, and the flag is cleared after each
		/// check.
		/// </summary>
		private IEnumerator Saver()
		{
			yield return null;
			while (true)
			{
				if (needSave)
				{
					var save = new PlayFabTutorialSave();
					save.State = state;
					save.ArenaPlayed = ArenaPlayed;
					save.MultiPlayed = MultiPlayed;
					save.RacesDoneIncludingTutorial = racesDoneIncludingTutorial;
					
					PlayFabManager.Instance.UpdateData(TUTORIAL, JsonConvert.SerializeObject(save));
				}
				needSave = false;
				yield return null;
			}
		}

		public void Save()
		{
			needSave = true;
		}

		/// <summary>
		/// Applies the same mapping as the legacy-string migration, but to the locally stored
		/// TutorialSave. It skips the level checks, leaves ArenaPlayed and MultiPlayed as they are,
		/// and assigns the state directly, so it can move the state backwards.
		/// </summary>
		public async Task LoadOldData()
		{
			TutorialSave save = await SaveController.Load<TutorialSave>(SaveType.Tutorial);

			racesDoneIncludingTutorial = save.RacesDoneIncludingTutorial;
			DailyRewardState dailyRewardState = save.DailyRewardState;
			
			state = TutorialState.ArenaTutorialComplete;

			if (save.TutorialCompleted)
				state = TutorialState.RaceTutorialComplete;
			if (save.ZombieCreated)
				state = TutorialState.ZombieCreated;
			if (dailyRewardState == DailyRewardState.TutorialReward)
				state = TutorialState.WeaponryWindowTutorialComplete;
			if (dailyRewardState == DailyRewardState.NormalDaily)
				state = TutorialState.ChestTutorialComplete;

			if (racesDoneIncludingTutorial >= 3)
			{
				state = TutorialState.BoosterTutorialAvailable;
			}

			if (racesDoneIncludingTutorial >= 4)
			{
				state = TutorialState.QuestsTutorialAvailable;
			}
			
			Save();
		}

		/// <summary>
		/// Race counters are updated first for every race type. A tutorial race adds to
		/// racesDoneIncludingTutorial only when it is still 0, while every other race adds one each
		/// time.
		/// </summary>
		public void OnRaceStart(Analytics.RaceType type)
		{
			IncreaseAndCheckCounters(type);
			
			if (type == Analytics.RaceType.Tutorial)
			{
				if (racesDoneIncludingTutorial == 0)
				{
					racesDoneIncludingTutorial++;
					Save();
				}
			}
			else
			{
				racesDoneIncludingTutorial++;

				// The two checks cannot both fire in one call: the first leaves the state at 120,
				// and the second needs 121.
				if (state == TutorialState.ChestTutorialComplete)
				{
					OnTutorialPartComplete(TutorialState.BoosterTutorialAvailable);
				}

				if (state == TutorialState.BoostersTutorialComplete)
				{
					OnTutorialPartComplete(TutorialState.QuestsTutorialAvailable);
				}
				
				Save();
			}
		}

		public void OnRaceComplete()
		{
			if (state == TutorialState.Tutorial_d)
			{
				OnRaceTutorialComplete();
			}
		}

		private void IncreaseAndCheckCounters(Analytics.RaceType type)
		{
			// Multi and Friends races share one counter.
			if (type == Analytics.RaceType.Multi || type == Analytics.RaceType.Friends)
			{
				MultiPlayed++;
				Analytics.An.TotalPlayedMulti(MultiPlayed);
				Save();
			}

			if (type == Analytics.RaceType.Arena)
			{
				ArenaPlayed++;
				Analytics.An.TotalPlayedArena(ArenaPlayed);
				Save();
			}
		}
		
		/// <summary>
		/// The parameter shadows the field, hence this.state. It advances only forward and returns
		/// true only when it did, which lets callers send analytics once per step.
		/// </summary>
		private bool OnTutorialPartComplete(TutorialState state)
		{
			if (this.state < state)
			{
				this.state = state;
				Save();
				return true;
			}

			return false;
		}

		public void OnJumpTutorialStart()
		{
			if (OnTutorialPartComplete(TutorialState.Tutorial_a))
			{
				Analytics.An.TutorialRaceStart(Analytics.TutorialPart.JumpLevel);
			}
		}
		
		public void OnBoostTutorialStart()
		{
			if (OnTutorialPartComplete(TutorialState.Tutorial_b))
			{
				Analytics.An.TutorialRaceStart(Analytics.TutorialPart.BoostLevel);
			}
		}
		public void OnJumperTutorialStart()
		{
			if (OnTutorialPartComplete(TutorialState.Tutorial_c))
			{
				Analytics.An.TutorialRaceStart(Analytics.TutorialPart.JumperLevel);
			}
		}

		public void OnWeaponsTutorialStart()
		{
			if (OnTutorialPartComplete(TutorialState.Tutorial_d))
			{
				Analytics.An.TutorialRaceStart(Analytics.TutorialPart.WeaponLevel);
			}
		}

		public void OnRaceTutorialComplete()
		{
			OnTutorialPartComplete(TutorialState.RaceTutorialComplete);
		}

		/// <summary>
		/// Already complete means nothing happens. Otherwise the skip is logged for the current
		/// level, and None or StartMovie reach default and throw. It then jumps straight to
		/// RaceTutorialComplete, passing over any remaining levels.
		/// </summary>
		public void OnRaceTutorialSkip()
		{
			if (IsRaceTutorialComplete)
				return;

			switch (state)
			{
				case TutorialState.Tutorial_a:
					Analytics.An.TutorialRaceSkip(Analytics.TutorialPart.JumpLevel);
					break;
				case TutorialState.Tutorial_b:
					Analytics.An.TutorialRaceSkip(Analytics.TutorialPart.BoostLevel);
					break;
				case TutorialState.Tutorial_c:
					Analytics.An.TutorialRaceSkip(Analytics.TutorialPart.JumperLevel);
					break;
				case TutorialState.Tutorial_d:
					Analytics.An.TutorialRaceSkip(Analytics.TutorialPart.WeaponLevel);
					break;
				default:
					throw new ArgumentException();
			}
			
			OnRaceTutorialComplete();
		}

		public bool IsRaceTutorialComplete
		{
			get { return state>=TutorialState.RaceTutorialComplete; }
		}

		public void CompleteZombieCreation()
		{
			if (OnTutorialPartComplete(TutorialState.ZombieCreated))
			{
				Analytics.An.TutorialFlow(Analytics.TutorialPart.ZombieCreated);
			}
		}

		public bool ZombieCreated
		{
			get { return state >= TutorialState.ZombieCreated; }
		}
		
		public void OnCustomizeTutorialComplete()
		{
			if (OnTutorialPartComplete(TutorialState.CustomizeTutorialComplete))
			{
				Analytics.An.TutorialFlow(Analytics.TutorialPart.CustomizeComplet);
			}
		}

		public bool IsCustomizeTutorialComplete
		{
			get { return state >= TutorialState.CustomizeTutorialComplete; }
		}

		/// <summary>
		/// Highlight appears only at exactly ZombieCreated (60), JustShow from
		/// CustomizeTutorialComplete (70) up, and DontShow below 60.
		/// </summary>
		public ShowElementType ShowCustomizeButton
		{
			get { return state == TutorialState.ZombieCreated ? ShowElementType.Highlight : state >= TutorialState.CustomizeTutorialComplete ? ShowElementType.JustShow : ShowElementType.DontShow; }
		}

		public void OnWeponryWindowTutorialComplete()
		{
			if (OnTutorialPartComplete(TutorialState.WeaponryWindowTutorialComplete))
			{
				Analytics.An.TutorialFlow(Analytics.TutorialPart.PlayModeComplete);
			}
		}

		/// <summary>
		/// True only while the weaponry window is the active step; it turns false as soon as the
		/// state moves past it.
		/// </summary>
		public bool IsWeaponryWindowTutorialAvailable
		{
			get { return state == TutorialState.CustomizeTutorialComplete; }
		}

		public bool IsWeaponryWindowTutorialComplete
		{
			get { return state >= TutorialState.WeaponryWindowTutorialComplete; }
		}

		public void OnTutorialDaylyRewardGiven()
		{
			if (OnTutorialPartComplete(TutorialState.TutorialDaylyRewardTaked))
			{
				Analytics.An.TutorialFlow(Analytics.TutorialPart.FirstDailyReward);
			}
		}

		public void OnChestTutorialComplete()
		{
			if (OnTutorialPartComplete(TutorialState.ChestTutorialComplete))
			{
				Analytics.An.TutorialFlow(Analytics.TutorialPart.ChestComplete);
			}
		}

		public bool IsTutorialDaylyRewardAvailavble
		{
			get { return state == TutorialState.WeaponryWindowTutorialComplete; }
		}

		/// <summary>
		/// Daily rewards and keys (below) unlock at the same threshold.
		/// </summary>
		public bool IsDaylyRewardUnlocked
		{
			get { return state >= TutorialState.WeaponryWindowTutorialComplete; }
		}
		
		public bool IsKeysUnlocked
		{
			get { return state >= TutorialState.WeaponryWindowTutorialComplete; }
		}
        
		public bool IsChestButtonTutorialAvailable
		{
			get { return state == TutorialState.TutorialDaylyRewardTaked; }
		}

		public bool IsChestsTutorialComplete
		{
			get { return state >= TutorialState.ChestTutorialComplete; }
		}
		
		public void OnArenaTutorialComplete()
		{
			if (OnTutorialPartComplete(TutorialState.ArenaTutorialComplete))
			{
				Analytics.An.TutorialFlow(Analytics.TutorialPart.ArenaComplete);
			}
		}
		
		public bool IsArenaEnabled
		{
			get { return state >= TutorialState.ArenaTutorialComplete; }
		}

		/// <summary>
		/// The ticket shop unlocks at ArenaTutorialAvailable (150), one step before the arena
		/// itself (151).
		/// </summary>
		public bool IsTicketShopEnabled
		{
			get { return state >= TutorialState.ArenaTutorialAvailable; }
		}
		
		public bool IsArenaTutorialAvailable
		{
			get { return state == TutorialState.ArenaTutorialAvailable; }
		}

		public void OnBoostersTutorialComplete()
		{
			if (OnTutorialPartComplete(TutorialState.BoostersTutorialComplete))
			{
				Analytics.An.TutorialFlow(Analytics.TutorialPart.BoostersComplete);
			}
		}

		/// <summary>
		/// Boosters appear in races once the boosters tutorial is done (121 and above).
		/// </summary>
		public bool ShowBoostersInRace
		{
			get {return state>=TutorialState.BoostersTutorialComplete; }
		}

		public ShowElementType ShowBoostersButton
		{
			get
			{
				if (state == TutorialState.BoosterTutorialAvailable)
				{
					return ShowElementType.Highlight;
				}

				if (state >= TutorialState.BoostersTutorialComplete)
				{
					return ShowElementType.JustShow;
				}
				
				return ShowElementType.DontShow;
			}	
		}
		
		public ShowElementType ShowQuestsButton
		{
			get
			{
				if (state == TutorialState.QuestsTutorialAvailable)
				{
					return ShowElementType.Highlight;
				}

				if (state >= TutorialState.QuestsTutorialComplete)
				{
					return ShowElementType.JustShow;
				}
				
				return ShowElementType.DontShow;
			}	
		}

		public void OnQuestsTutorialComplete()
		{
			if (OnTutorialPartComplete(TutorialState.QuestsTutorialComplete))
			{
				Analytics.An.TutorialFlow(Analytics.TutorialPart.QuestsComplete);
			}
		}

		public bool IsQuestTutorialComplete
		{
			get { return state >= TutorialState.QuestsTutorialComplete; }
		}

		public void OnFriendsTutorialComplete()
		{
			if (OnTutorialPartComplete(TutorialState.PwfTutorialComplete))
			{
				Analytics.An.TutorialFlow(Analytics.TutorialPart.FriendsComplete);
			}
		}

		/// <summary>
		/// Friends are enabled at 140, when the friends tutorial becomes available; IsPwfEnabled
		/// needs 141.
		/// </summary>
		public bool IsFriendsEnabled
		{
			get { return state >= TutorialState.PwfTutorialAvailable; }
		}

		public bool IsPwfEnabled
		{
			get { return state >= TutorialState.PwfTutorialComplete; }
		}

		public bool IsPwfTutorialAvailable
		{
			get { return state == TutorialState.PwfTutorialAvailable; }
		}
		
		/// <summary>
		/// Assigns the state directly, past the forward-only guard. Rolling back to ZombieCreated
		/// makes every later UI step available again, and no analytics are sent.
		/// </summary>
		public void ResetUITutorial()
		{
			state = TutorialState.ZombieCreated;
			Save();
		}
		
		/// <summary>
		/// At 10000 every &gt;= check is true and every == "available" check is false.
		/// </summary>
		public void CompleteUITutorial()
		{
			state = TutorialState.TutorialComplete;
			Save();
		}
	}
}
