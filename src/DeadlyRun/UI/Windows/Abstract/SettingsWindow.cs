/*
 * Settings window whose Start copies stored settings into the toggles and texts, shows either the
 * Facebook connect button or the avatar toggle, and wires the name field. The toggle handlers
 * write back to Profile.Settings and reapply the mixer. Name edits are mirrored into a text view
 * while typing and saved on end edit and again in BeforeDestroy. A looping tween blinks the caret
 * until OnDestroy kills it.
 */
#define ANALYTICS

using DeadlyRun.Core.Players;
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Abstract
{
	public class SettingsWindow : FacebookWindow
	{
		#region Inspector

		[EditorAssigned] [SerializeField] private Text DebugInfo;
		[EditorAssigned] [SerializeField] private Toggle musicSwitch;
		[SerializeField] [EditorAssigned] private Toggle soundSwitch;
		[EditorAssigned] [SerializeField] private Toggle fbPictureSwitch;
		[SerializeField] [EditorAssigned] private Toggle notificationsSwitch;
		[SerializeField] [EditorAssigned] private Button facebookButton;
		[EditorAssigned] [SerializeField] private InputField nameField;
		[EditorAssigned] [SerializeField] private Text textView;
		[EditorAssigned] [SerializeField] private Text idText;
		[EditorAssigned] [SerializeField] private GameObject caret;


		#endregion

		private Tween caretTween;

		protected override void Start()
		{
			base.Start();
			DebugInfo.text = string.Format("System info: build version {0}", VersionReader.CurrentVersion);
			musicSwitch.isOn = Profile.Settings.MusicEnabled;
			soundSwitch.isOn = Profile.Settings.SfxEnabled;
			// PlayerPrefs.GetInt returns 0 for a missing key, so the toggle starts off until the
			// stored value is 1.
			notificationsSwitch.isOn = PlayerPrefs.GetInt("settings:notifications") == 1;
			idText.text = "ID:" + Profile.Data.UserID;
			UpdateFbToggle();
			UpdateName();
		}

		/// <summary>
		/// Runs from both Start and Restore, so the window shows the current Facebook state after
		/// returning from a connect flow.
		/// </summary>
		private void UpdateFbToggle()
		{
			if (Profile.Data.FbConected)
			{
				facebookButton.gameObject.SetActive(false);
				fbPictureSwitch.gameObject.SetActive(true);
				fbPictureSwitch.isOn = Profile.Data.ShowFbAvatar;
			}
			else
			{
				fbPictureSwitch.gameObject.SetActive(false);
				facebookButton.gameObject.SetActive(true);
			}
		}

		private void UpdateName()
		{
			var name = Profile.Data.DisplayName;
			nameField.text = name;
			textView.text = name;
			// Listeners are added each time UpdateName runs, which here is once, from Start.
			nameField.onValueChanged.AddListener(OnTextFieldUpdated);
			nameField.onEndEdit.AddListener(OnNameInputComplete);
			// SetLoops(-1) repeats the 0.5 s delayed call without end, so the caret flips every
			// half second and completes a blink each second; the tween is stored so OnDestroy can
			// kill it.
			caretTween = DOVirtual.DelayedCall(0.5f, () => { caret.SetActive(!caret.activeSelf); }).SetLoops(-1);
		}

		private void OnTextFieldUpdated(string text)
		{
			textView.text = nameField.text;
		}

		private void OnNameInputComplete(string text)
		{
			Profile.Data.UpdateDiplayName(nameField.text, false);
		}

		public void ShowFbAvatarSwitch()
		{
			Profile.Data.ShowFbAvatar = fbPictureSwitch.isOn;
		}

		public void WatchStartVideo()
		{
			Debug.Log("WatchStartVideo");
		}

		public void ReplayTutorial()
		{
			Analytics.An.TutorialFlow(Analytics.TutorialPart.Replay);
			// Closes the window and notifies the state machine before the tutorial race is
			// flagged, and the tutorial level loads 0.5 s later.
			OnOutsideClick();
			GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.SetTutorialRace(true);
			DOVirtual.DelayedCall(0.5f, () =>
			{
				GameGlobalMonoBehaviour<DeadlyRun.Menu.Controllers.MenuSceneController>.Instance.LoadTutorialLevel(
					"Level0-a");
			});
		}

		public override void OnOutsideClick()
		{
			Close();
			// Unlike OnBackAction, an outside click also forwards to the menu state machine.
			GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnOutsideClick();
		}

		public override void OnBackAction()
		{
			Close();
		}

		public void MusicSwitch(bool on)
		{
			Profile.Settings.MusicEnabled = on;
			GameGlobalMonoBehaviour<MixerSettings>.Instance.ApplySettings();
		}

		public void SoundSwitch(bool on)
		{
			Profile.Settings.SfxEnabled = on;
			GameGlobalMonoBehaviour<MixerSettings>.Instance.ApplySettings();
		}

		public void FacebookConnect()
		{
			Connect(false);
		}

		#region Unity Events

		[UsedImplicitly]
		private void OnDestroy()
		{
			caretTween.Kill();
		}

		#endregion

		protected override void BeforeDestroy()
		{
			base.BeforeDestroy();
			// Saves the name again, so text typed without an end edit event is still stored when
			// the window goes.
			Profile.Data.UpdateDiplayName(nameField.text, false);
		}

		public override void OnOldFBAccountConected()
		{
			MenuFlowController.Instance.MenuStateMachine.OldFbAccountLoaded();
		}

		/// <summary>
		/// A successful connect adds no work here beyond what the base class does.
		/// </summary>
		public override void OnSuccess()
		{
		}

		public override void Restore()
		{
			// Restoring shows the window again and refreshes which Facebook control is visible.
			base.Restore();
			Show();
			UpdateFbToggle();
		}
	}
}
