/*
 * Loads the player's account and components at startup, then returns control once loading finishes
 * and a start-of-game interstitial is shown. Load uses the locally stored username and Facebook
 * token to choose between registering a new server account and logging into an existing one. It
 * then runs the server login command and calls LoadSaves, which rebuilds Data, Inventory, Level,
 * Wallet, Costume, Quests and Tutorial from one combined server payload. The static flags set in
 * Load decide whether old local data is merged and whether the costume is randomized. The Wait
 * coroutine invokes the continuation only after the last line of Load sets loadingComplete.
 */
#define ANALYTICS

using System;
using System.Threading.Tasks;
using Analytics;
using DeadlyRun.Core.Players.Data;
using DeadlyRun.Game.Players.Clothes;
using DeadlyRun.Game.Players.Modifiers;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.PlayFabIntegration.CloudCommands;
using DeadlyRun.PlayFabIntegration.Lobby;
using DeadlyRun.Social;
using DeadlyRun.Tools.Ads;
using DeadlyRun.Tutorial;
using DeadlyRun.Utils;
using DeadlyRun.Weapons;
using DG.Tweening;
using Facebook.Unity;
using PlayFab.ClientModels;
using UnityEngine;
using Utils;

namespace DeadlyRun.Core.Players
{
	
	/// <summary>
    /// Класс который управляет всеми данными пользователя.
    /// </summary>
	public class Profile : GameGlobalMonoBehaviour<Profile>
	{	
		/// <summary>
		/// PlayerPrefs marker written only after a full load succeeds; until it reads "Complete", a
		/// stored username is ignored and a new server account is registered.
		/// </summary>
		private const string ACCOUNT_CREATED_SUCCESS = "AccountCreatedSuccess";
		
		public static DeadlyRun.Game.Players.Clothes.PlayerCostume Costume { get; private set; }

		public static PlayerInventory Inventory { get; private set; }

		public static DeadlyRun.Weapons.Weaponry Weaponry { get; private set; }

		public static System.Collections.Generic.List<DeadlyRun.Game.Items.PlayerItems.PlayerItemType> Weapons { get; set; } 

		public static DeadlyRun.Game.Players.Modifiers.PlayerValues LocalPlayerValues { get; private set; }

		public static DeadlyRun.Tutorial.PlayerTutorial Tutorial { get; private set; }
		
		public static DeadlyRun.Core.Players.Data.PlayerData Data { get; private set; }

		public static Settings Settings { get; set; } = new Settings();

		public static DeadlyRun.Game.Players.Wallet.Wallet Wallet { get; private set; }

		public static UserLevel Level { get; private set; }

		public static PlayerQuests Quests { get; private set; }

		public static DeadlyRun.Weapons.Boostery Boostery { get; set; }

		/// <summary>
		/// Both flags are static and set by Load; LoadSaves reads them, so a later call reuses the
		/// values from the last Load.
		/// </summary>
		static bool haveLocalSave = false;
		static bool havePlayFabSave = false;

		private static Action continuationAction;
		public static event Action OnLoadComplete = () => { };

		/// <summary>
		/// Runs in order: register or log in, refresh friends, run the login command, load saves,
		/// then set loadingComplete. An exception during register or login is logged and ends the
		/// method before any later step.
		/// </summary>
		public static async Task Load(Action continuation)
		{
			continuationAction = continuation;
			
			loadingTimeOut = false;
			loadingComplete = false;
			
			// Caps the wait for the interstitial at 10 seconds; once this fires, Wait no longer
			// needs the ad to be available but still needs loadingComplete.
			DOVirtual.DelayedCall(10, () => { loadingTimeOut = true; });
			
			Coroutiner.StartGlobalCoroutine(Wait());

			new AdController();

			Settings.Init();

			LocalPlayerValues = new DeadlyRun.Game.Players.Modifiers.PlayerValues();

			Weaponry = new DeadlyRun.Weapons.Weaponry();

			Boostery = new DeadlyRun.Weapons.Boostery();

			string playFabUsername = PlayFabDataTools.GetPlayFabUserNameFromLocalStorage();
			
			// GetString returns an empty string for a missing key, so a first launch counts as
			// having no server save.
			if (PlayerPrefs.GetString(ACCOUNT_CREATED_SUCCESS) != "Complete")
				playFabUsername = "";

			string facebookToken = PlayFabDataTools.GetFacebookTokenStringFromLocalStorage();
			
			if (string.IsNullOrEmpty(facebookToken) == false)
			{
				DateTime experationTime = PlayFabDataTools.GetFacebookTokenExperationTime();
				
				// An expired stored token triggers a fresh Facebook connect; if that yields no
				// access token, the old token string is kept and still used for login.
				if (experationTime < DateTime.Now)
				{
					ILoginResult loginResult = await FacebookController.Instance.Connect();
					
					if (loginResult.AccessToken != null)
					{
						PlayFabDataTools.SetFacebookTokenToLocalStorage(loginResult.AccessToken);
					
						facebookToken = loginResult.AccessToken.TokenString;
					}
				}
			}
			
			havePlayFabSave = playFabUsername != "";

			//Если на сервере нет сохранений, то проверяем есть ли локальные
			if (havePlayFabSave == false)
			{
				// Reached only when there is no server save; the local display name is then the
				// name used for registration, empty if nothing was saved locally.
				Data = PlayerData.LocalLoad();

				haveLocalSave = Data.DisplayName != "";
			}

			try
			{
				//Если нет сохранений на сервере - то создаем аккаунт на сервере
				if (havePlayFabSave == false)
				{
					RegisterPlayFabUserResult registerPlayFabUserResult = await PlayFabManager.Instance.RegisterPlayFabUser(Data.DisplayName);
				
					Debug.Log($"Registred and Logged in with pfid {registerPlayFabUserResult.PlayFabId}");
				
					/// Если нет сохранений на сервере, но локально есть сохранения, привязываем Facebook к созданной учетке
					if (haveLocalSave == true)
					{
						// Links the locally saved Facebook token, if any, to the freshly
						// registered account.
						if (Data.FacebookToken != null)
							await PlayFabManager.Instance.LinkFacebook(Data.FacebookToken);
					}
				}
				
				/// Если есть сохранения на сервере, после этого мы логинимся в PlayFab по этой учетке
				else
				{
					if (string.IsNullOrEmpty(facebookToken) == false)
					{
						LoginResult loginResult = await PlayFabManager.Instance.AsyncLoginFacebook(facebookToken);
				
						Debug.Log($"Logged in with pfid {loginResult.PlayFabId} using facebook");
					}
					else
					{
						LoginResult loginResult = await PlayFabManager.Instance.AsyncLoginOrRegistration(playFabUsername);
					
						Debug.Log($"Logged in with pfid {loginResult.PlayFabId}");
					}
				}
			}
			catch (Exception exception)
			{
				Debug.LogError(exception);

				return;
			}

			await PlayFabFriendsList.Instance.AsyncUpdateFriendsList();

			GameLogInCommand.LoginResult loginResultVersion2 = await new GameLogInCommand().Execute();

			// An outdated client stops here: the obsolete window is shown, saves are not loaded
			// and loadingComplete stays false.
			if (loginResultVersion2.updateRequired == GameLogInCommand.LoginResult.UpdateRequired.Required)
			{
				Debug.LogWarning($"Update is required");
				
				LoadingErrorWindow.Instance.ShowAbsolete();

				return;
			}
			
			// Syncs the shared clock from the server date returned by the login command before
			// saves load.
			PlayFabTime.UpdateDate(loginResultVersion2.ServerDate);
			
			await LoadSaves();

			(AdController.Interstitial as InterstitialAds).Init(havePlayFabSave == false || Data.IsDonater);
			// Set only after saves have loaded, so a run that returned earlier registers a new
			// account again on the next launch.
			PlayerPrefs.SetString(ACCOUNT_CREATED_SUCCESS, "Complete");
			// A player with neither a server nor a local save gets a random costume; Costume
			// exists here because LoadSaves built it.
			if (havePlayFabSave == false && haveLocalSave == false)
				Costume.Rangomize();
			
			PlayFabListeningController.Listen = true;

			await PlayFabLobbyController.Instance.Own.Reinit();

			PingVer2Command pingCommand = new PingVer2Command();

			pingCommand.Loop(5);

			loadingComplete = true;
		}

		static bool loadingTimeOut = false;
		static bool loadingComplete = false;
		
		/// <summary>
		/// Polls once per frame. Example: the ad is never available and loading ends at 4 s, so it
		/// waits until the 10 s timeout and then calls Show anyway. If the ad is ready at 2 s but
		/// loading ends at 12 s, it waits for loading.
		/// </summary>
		private static System.Collections.IEnumerator Wait()
		{
			while (AdController.Interstitial == null || (loadingTimeOut == false && AdController.Interstitial.IsAvailable == false) || loadingComplete == false)
				yield return null;
			
			AdController.Interstitial.Show(null, "GameStart");
			
			continuationAction?.Invoke();
		}

		/// <summary>
		/// The server payload builds the components first, so LoadOldData has objects to fill when
		/// the account was just created from a local save; OnLoadComplete fires last.
		/// </summary>
		public static async Task LoadSaves(bool savePlayFabUsername = false, bool needToTryLoadOldData = true)
		{
			await LoadSavesFromPlayFab(savePlayFabUsername);

			if (haveLocalSave == true && havePlayFabSave == false && needToTryLoadOldData == true)
				await LoadOldData();

			OnLoadComplete?.Invoke();
		}

		private static async Task LoadSavesFromPlayFab(bool savePlayFabUsername = false)
		{
			GetPlayerCombinedInfoResult result = await PlayFabManager.Instance.GetPlayerData(true);

			if (savePlayFabUsername == true)
			{
				// Stores the server account username locally so later launches can log in with it.
				PlayFabDataTools.SetPlayFabUserNameToLocalStorage(result
					.InfoResultPayload.AccountInfo.Username);
			}

			// Replaces any Data that Load read from local storage with the server copy.
			Data = await PlayerData.Load(result.InfoResultPayload);

			Analytics.An.SetAbCustomDimension(Data.ABCustomDimension);
			Analytics.An.SetLaunchTypeCustomDimension("Dev");

			L10n.Instance.Prepare(Data.Language);

			await PlayFabInventory.Instance.LoadAndOpenBundles(result.InfoResultPayload.UserInventory);

			Inventory = new PlayerInventory(result.InfoResultPayload.UserData);

			Level = new UserLevel(result.InfoResultPayload.UserData);

			// Both currency keys must exist in UserVirtualCurrency, because the dictionary indexer
			// is used directly.
			Wallet = new DeadlyRun.Game.Players.Wallet.Wallet(
				result.InfoResultPayload.UserVirtualCurrency[VirtualCurrency.CZ.ToString()],
				result.InfoResultPayload.UserVirtualCurrency[VirtualCurrency.GT.ToString()]
			);

			Costume = new DeadlyRun.Game.Players.Clothes.PlayerCostume(result.InfoResultPayload.UserData);

			Quests = new PlayerQuests(result.InfoResultPayload.UserData);

			Tutorial = new DeadlyRun.Tutorial.PlayerTutorial(result.InfoResultPayload.UserData);

			PlayFabListeningController.Incoming.Init(result.InfoResultPayload.UserData);
		}

		private static async Task LoadOldData()
		{
			Debug.Log($"Load old data");
			
			// Each component's LoadOldData is awaited in turn, so none run concurrently; all must
			// be non-null, which holds after LoadSavesFromPlayFab.
			await Wallet.LoadOldData();
			await Level.LoadOldData();
			await Inventory.LoadOldData();
			await Tutorial.LoadOldData();
			await Costume.LoadOldData();
			await Quests.LoadOldData();
		}

		/// <summary>
		/// Drops references to the loaded components; Settings, Weapons, the save flags and
		/// OnLoadComplete subscribers are not reset.
		/// </summary>
		public static void ForgetAll()
		{	
			LocalPlayerValues = null;

			Weaponry = null;

			Boostery = null;

			Data = null;

			Level = null;

			Inventory = null;

			Tutorial = null;

			Wallet = null;

			Costume = null;

			Quests = null;
		}

		public override void RemoveInstanceReference()
		{
			// Clears the static player state before the base class releases the instance.
			ForgetAll();
			base.RemoveInstanceReference();
		}

		public static void Subscribe()
		{
			// Needs Level and Tutorial built by LoadSaves; each call adds another handler, so
			// calling it twice makes Tutorial react twice per level-up.
			Level.LevelUp += Tutorial.OnPlayerLevelUp;
		}
	}
}
