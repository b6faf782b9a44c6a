/*
 * Runs the Facebook sign-in flow for a window and then links the result to the PlayFab account.
 * Connect turns off PlayFab pop-ups, hides this window, blocks the HUD and hides the next, back
 * and background objects before it awaits the Facebook login. Restore undoes exactly those steps,
 * and it runs on cancel or is handed to the override window. A token that links cleanly grants the
 * connect reward and leads to ShowSuccess. A LinkedAccountAlreadyClaimed error leads to
 * ShowOverrideWindow, and other failures open the error window; subclasses supply OnSuccess and
 * OnOldFBAccountConected.
 */
using System;
using System.Threading.Tasks;
using DeadlyRun.Controllers;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.Social;
using DeadlyRun.UI.Windows.Abstract;
using DeadlyRun.UI.Windows.Abstract.Menu;
using DeadlyRun.Utils;
using Facebook.Unity;
using JetBrains.Annotations;
using PlayFab;
using UnityEngine;


namespace DeadlyRun.UI
{
	public abstract class FacebookWindow : Window
	{
		[SerializeField, EditorAssigned]
		private FacebookSuccessWindow successPrefab;

		[SerializeField, EditorAssigned]
		private FacebookMessageWindow errorPrefab;

		[SerializeField, EditorAssigned]
		private OldFbAccountWindow colisionWindowPrefab;

		/// <summary>
		/// Found by Connect and reactivated by Restore; each may be null if no matching object
		/// exists in the scene.
		/// </summary>
		private GameObject background;
		private NextButton next;
		private BackButton back;

		public abstract void OnOldFBAccountConected();
		public abstract void OnSuccess();
		
		public async void Connect(bool accountCreating = true)
		{
			GameGlobalMonoBehaviour<PlayFabListeningController>
				.Instance.CanShowPopUps = false;
			
			Hide();
			
			GameGlobalMonoBehaviour<MenuFlowController>
				.Instance.MenuStateMachine.BlockHud();

			next = FindObjectOfType<NextButton>();
			back = FindObjectOfType<BackButton>();
			background = GameObject.Find("BackgroundButton");
			
			if (next != null)
				next.gameObject.SetActive(false);
			
			if (back != null)
				back.gameObject.SetActive(false);
			
			if (background != null)
				background.SetActive(false);
			
			var fbResult = await GameGlobalMonoBehaviour<FacebookController>
				.Instance.Connect();

			// A cancelled login links nothing, so it goes straight to Restore and the hidden
			// buttons, background and HUD come back.
			if (fbResult.Cancelled)
			{
				Restore();
				return;
			}

			Debugger.Log($"Fb.Error: {fbResult.Error}",
				DebugType.Main);

			if (fbResult.AccessToken == null)
			{
				Debugger.Log("Didn't get access token from fb.", 
					DebugType.Main);
				ShowErrorWindow(accountCreating);
				return;
			}
			
			Debugger.Log("Got access token from fb.",
				DebugType.Main);

			// A null result here means the link succeeded; a non-null result carries the PlayFab
			// error code checked below.
			var link = await GameGlobalMonoBehaviour<PlayFabManager>
				.Instance.LinkFacebook(fbResult.AccessToken);

			if(link == null)
			{
				//success
				RewardHelper.CreateRewardForFacebookConnect()
					.Get();
				await ShowSuccess(accountCreating);
				return;
			}

			//if error Fb connected to another account
			if (link.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed)
			{
				ShowOverrideWindow(fbResult.AccessToken, accountCreating);
				return;
			}

			ShowErrorWindow(false);
		}
		
		public void ShowOverrideWindow(AccessToken token, bool accountCreation = false)
		{
			OldFbAccountWindow overridingWindow;

			if(accountCreation)
				overridingWindow = UIBuilder.CreateWindow(colisionWindowPrefab);
			else
				overridingWindow = UIBuilder
					.CreateWindowWithBackButton(colisionWindowPrefab);
			
			// Confirming the override shows the success window with OnOldFBAccountConected as its
			// callback; Restore is handed over as the other callback.
			overridingWindow.Init(this, token, 
				async () => {
					await ShowSuccess(!accountCreation,
						OnOldFBAccountConected);
				}, Restore, false);
			
			Hide();
		}
		
		public async Task ShowSuccess(bool accountCreation = false, 
			Action callback = null)
		{
			OnSuccess();
			
			var message = await GameGlobalMonoBehaviour<FacebookController>
				.Instance.LoadName();
			
			FacebookSuccessWindow window;

			if(accountCreation)
				window = UIBuilder
					.CreateWindow(successPrefab);
			else
				window = UIBuilder
					.CreateWindowWithBackButton(successPrefab);

			// The window receives the full name before the shortening below, so only the stored
			// display name is cut.
			window.Init(message, this, callback, !accountCreation);
			
			// Names over 12 characters are cut to their first word, e.g. "Player Number One" (17)
			// becomes "Player"; a long name without spaces stays whole.
			if(message.Length > 12)
				message = message.Split(' ')[0];
			
			DeadlyRun.Core.Players.Profile.Data.UpdateDiplayName(message);
			Hide();
		}
		
		private void ShowErrorWindow(bool accountCreation = false)
		{
			FacebookMessageWindow messageWindow;
			
			if(accountCreation)
				messageWindow = UIBuilder
					.CreateWindow(errorPrefab);
			else
				messageWindow = UIBuilder
					.CreateWindowWithBackButton(errorPrefab);
			
			messageWindow.Init(this, !accountCreation);
		}
		
		public virtual void Restore()
		{
			if(next != null)
				next.gameObject.SetActive(true);
			
			if(back != null)
				back.gameObject.SetActive(true);
			
			if(background != null)
				background.SetActive(true);

			GameGlobalMonoBehaviour<MenuFlowController>
				.Instance.MenuStateMachine.UnblockHud();
			
			GameGlobalMonoBehaviour<PlayFabListeningController>
				.Instance.CanShowPopUps = true;
		}
	}
}
