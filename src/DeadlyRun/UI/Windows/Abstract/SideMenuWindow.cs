/*
 * Main menu side panel. Awake turns on one of two A/B test layouts and rebinds the race and arena
 * buttons to the children named "Race" and "Arena" of the active layout, replacing the inspector
 * values. It then locks the arena and friends buttons behind tutorial flags and plays the unlock
 * sequence when a tutorial is available. Clicks go to the menu state machine first and then raise
 * static events. Taps on locked buttons show the level at which each mode opens.
 */
using System;
using DeadlyRun.Assets.Source.DeadlyRun.Tutorial.Tools;
using DeadlyRun.Core.Players;
using DeadlyRun.Core.Players.Data;
using DeadlyRun.Game;
using DeadlyRun.Tools.Ads;
using DeadlyRun.Tutorial;
using DeadlyRun.UI.Faders;
using DeadlyRun.UI.Game;
using DeadlyRun.UI.States;
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace DeadlyRun.UI.Windows.Abstract
{
	public class SideMenuWindow : Window
	{
		#region Events

		/// <summary>
		/// Each event starts with an empty delegate, so invoking it with no subscribers does not
		/// throw; being static, subscriptions outlive any single window.
		/// </summary>
		[UsedImplicitly] public static event Action RaceClicked = () => { };
		[UsedImplicitly] public static event Action ArenaClicked = () => { };
		[UsedImplicitly] public static event Action PwfClicked = () => { };

		#endregion

		[SerializeField] [EditorAssigned] private Button fbButton;
		[SerializeField] [EditorAssigned] private GameObject abArenaAbove;
		[EditorAssigned] [SerializeField] private GameObject abRaceAbove;
		[SerializeField] [EditorAssigned] private Button raceButton;
		[SerializeField] [EditorAssigned] private Button arenaButton;
		[EditorAssigned] [SerializeField] private Button friendsButton;

		private GameObject fade;
		private RewardPanel rewardPopUp;

		#region Unity Events

		public override void Awake()
		{
			Fader = GetComponent<GuiFader>();
			// The same A/B check decides the visible layout here and the button lookup below, so
			// the bound buttons are always those in the shown layout.
			abArenaAbove.SetActive(AbTestingHelper.IsArenaButtonAboveRace());
			abRaceAbove.SetActive(!AbTestingHelper.IsArenaButtonAboveRace());
			if (AbTestingHelper.IsArenaButtonAboveRace())
			{
				raceButton = abArenaAbove.transform.FindChild("Race").GetComponent<Button>();
				arenaButton = abArenaAbove.transform.FindChild("Arena").GetComponent<Button>();
			}
			else
			{
				raceButton = abRaceAbove.transform.FindChild("Race").GetComponent<Button>();
				arenaButton = abRaceAbove.transform.FindChild("Arena").GetComponent<Button>();
			}

			// A locked button is made non-interactive and keeps its "CloseChain" child visible; an
			// unlocked one hides the chain.
			if (!Profile.Tutorial.IsArenaEnabled)
				arenaButton.interactable = false;
			else
				arenaButton.transform.FindChild("CloseChain").gameObject.SetActive(false);

			if (!Profile.Tutorial.IsPwfEnabled)
				friendsButton.interactable = false;
			else
				friendsButton.transform.FindChild("CloseChain").gameObject.SetActive(false);

			fbButton?.gameObject.SetActive(false);

			// Runs after the lock setup, so an available tutorial overrides the locked state with
			// the animated unlock.
			if (Profile.Tutorial.IsPwfTutorialAvailable)
				EnablePwf();
			if (Profile.Tutorial.IsArenaTutorialAvailable)
				EnableArena();
		}

		#endregion

		[UsedImplicitly]
		public void OnClosedArenaButtonTap()
		{
			// Plays the "Click" animation and shows a message with ArenaMode.OpenLevel.
			arenaButton.GetComponentInChildren<Animator>().SetTrigger("Click");
			Messages.Instance.Show($"Will open at level {ArenaMode.OpenLevel}");
		}

		[UsedImplicitly]
		public void OnClosedFriendsButtonTap()
		{
			friendsButton.GetComponentInChildren<Animator>().SetTrigger("Click");
			Messages.Instance.Show($"Will open at level {FriendsMode.OpenLevel}");
		}

		[UsedImplicitly]
		public void OnRaceClickedHandler()
		{
			GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnRaceClicked();
			// The state machine is told first, then static subscribers are notified.
			RaceClicked();
		}

		[UsedImplicitly]
		public void OnArenaClickedHandler()
		{
			GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnArenaClicked();
			ArenaClicked();
		}

		[UsedImplicitly]
		public void OnFriendsClickedHandler()
		{
			GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnFriendsClicked();
			PwfClicked();
		}

		[UsedImplicitly]
		public void OnSettingsClickedHandler()
		{
			GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.ShowSettings();
		}

		public override void OnBackAction()
		{
			// Unity's overloaded equality makes this false once the window is destroyed, so a late
			// back action does nothing.
			if (this != null)
				GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.Trigger(
					UiTrigger.ShowExitPopUp);
		}

		public override void Show()
		{
			base.Show();
			GameGlobalMonoBehaviour<MenuFlowController>.Instance.OnMainMenuShown();
		}

		/// <summary>
		/// Plays "Break", enables the button and blocks input; after 1.5 s it shows the arena
		/// tutorial shade and disables the chain's Button component while leaving the chain
		/// visible, then unblocks 1 s later, 2.5 s after the start.
		/// </summary>
		public void EnableArena()
		{
			arenaButton.GetComponentInChildren<Animator>().SetTrigger("Break");
			arenaButton.interactable = true;
			InteractiveBlocker.Block();
			DOVirtual.DelayedCall(1.5f, () =>
			{
				TutorialShade.Create(TutorialShadeSequence.Arena);
				arenaButton.transform.FindChild("CloseChain").GetComponent<Button>().enabled = false;
				DOVirtual.DelayedCall(1f, InteractiveBlocker.Unblock);
			});
		}

		/// <summary>
		/// Same timing as EnableArena, but it hides the whole chain object instead of disabling its
		/// Button.
		/// </summary>
		private void EnablePwf()
		{
			friendsButton.interactable = true;
			friendsButton.GetComponentInChildren<Animator>().SetTrigger("Break");
			InteractiveBlocker.Block();
			DOVirtual.DelayedCall(1.5f, () =>
			{
				TutorialShade.Create(TutorialShadeSequence.Pwf);
				friendsButton.transform.FindChild("CloseChain").gameObject.SetActive(false);
				DOVirtual.DelayedCall(1f, InteractiveBlocker.Unblock);
			});
		}
	}
}
