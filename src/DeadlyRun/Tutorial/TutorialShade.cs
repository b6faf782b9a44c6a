/*
 * Runs a sequence of tutorial steps (TutorialShadeOptions) over the UI. Each step shows hero-panel
 * text and can darken the screen around a target while following that target's transform. Create
 * instantiates the shade under "Canvas" and starts GoCoroutine for the first option. The panel's
 * OnComplete calls Close, which either starts the next option on the same panel or tears
 * everything down. Input blocking is counted through blockerSemaphore, and the back button stays
 * disabled until the last step closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DeadlyRun.Assets.Source.DeadlyRun.Tutorial.Tools;
using DeadlyRun.UI.States;
using DeadlyRun.Utils;
using DG.Tweening;
using Toast.UI;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace DeadlyRun.Tutorial
{
	public class TutorialShade : MonoBehaviour
	{
        /// <summary>
        /// Static and shared by every shade. GoCoroutine waits until this holds a non-null
        /// transform for the step's target, so a target that never appears keeps that step waiting.
        /// </summary>
        public static Dictionary<TutorialShadeTarget, Transform> TutorialTargets = new Dictionary<TutorialShadeTarget, Transform>();
		
		[SerializeField] private TutorialHeroPanel tutorialHeroPanelPrefab;

		[SerializeField] private GameObject clickBlocker;
		[SerializeField] private List<GameObject> otherBlockers;
		[SerializeField] private Animator animator;
		[SerializeField] private SpriteRenderer hardShade;
		[SerializeField] private Image softShade;

		private TutorialHeroPanel tutorialHeroPanel;  // объект
		private bool isShadeOn;  // затемнение вкл /выкл
		private bool runCoroutine;
		private TutorialShadeSequence tutorialShadeSequence;
		private int optionsIndex;
		/// <summary>
		/// Counts BlockAll calls. UnblockAll(true) releases only when the count drops to 0, while
		/// UnblockAll(false) releases at once and resets it.
		/// </summary>
		private int blockerSemaphore = 0;

		private void Close()
		{
			// Unsubscribing first keeps the reused panel's next OnComplete from calling Close
			// twice. Clearing runCoroutine ends the target-following loop.
			tutorialHeroPanel.OnComplete -= Close;
			runCoroutine = false;
			
			if (optionsIndex < tutorialShadeSequence.Options.Count - 1)
			{
				StartNext();
			}
			else
			{
				TurnShadeOff();
				// Last step: the shade object is destroyed 2 s later, after the shade-off
				// animation has been triggered.
				DOVirtual.DelayedCall(2.0f, (() => Destroy(gameObject)));
				tutorialShadeSequence.OnComplete();
				tutorialHeroPanel.UnFreeze();
				UnblockAll(false);
				StartCoroutine(SwitchBackButton(true));
			}
		}

		private void StartNext()
		{
			// The index is advanced before any wait, so the deferred action reads the new option.
			// If a popup is showing, the handler runs once when it closes, because it removes
			// itself.
			optionsIndex++;
			if (PopupDefaultState.PopupShowed)
			{
				Action action = null;
				action = (() =>
				{
					StartCoroutine(GoCoroutine(tutorialShadeSequence.Options[optionsIndex], true));
					PopupDefaultState.OnPopupClosed -= action;
				});
				PopupDefaultState.OnPopupClosed += action;
			}
			else
			{
				StartCoroutine(GoCoroutine(tutorialShadeSequence.Options[optionsIndex], true));
			}
		}
		/// <summary>
		/// Waits one frame, then sets up input for the step's kind. With no target, everything is
		/// blocked until the panel completes. With a target and no arrow, the panel is frozen,
		/// input is unblocked, and the option's Exit event completes the step. With a target and an
		/// arrow, input is blocked.
		/// </summary>
		private IEnumerator GoCoroutine(TutorialShadeOptions options, bool alreadyExist=false)
		{
			yield return null;

			StartCoroutine(SwitchBackButton(false));
			clickBlocker.SetActive(false);

			if (!alreadyExist)
			{
				tutorialHeroPanel = Instantiate(tutorialHeroPanelPrefab);
				tutorialHeroPanel.transform.SetParent(GameObject.Find("TutorialCanvas").transform, false);	
			}
			else
			{
				tutorialHeroPanel.AwakeAgain();
			}
			
			tutorialHeroPanel.FlipHero(options.Aligment);	
			// Every step except the last keeps the panel. Example: 3 options at index 2 gives 3 ==
			// 3, so DoNotDestroy is false.
			tutorialHeroPanel.DoNotDestroy = !(tutorialShadeSequence.Options.Count == optionsIndex + 1);
			tutorialHeroPanel.Show(options.TextsForGeneral);
			
			tutorialHeroPanel.OnComplete += Close;

			if (options.Target == TutorialShadeTarget.None)
			{
				clickBlocker.SetActive(true);
				BlockAll();
			}
			else
			{
				if (!options.UseArrow)
				{
					tutorialHeroPanel.Freeze();
					options.InitTrigger();
					options.Exit += Complete;
					UnblockAll(false);
				}
				else
				{
					BlockAll();
				}
			}

			runCoroutine = true;
			if (isShadeOn)
			{
				TurnShadeOff();
			}
			
			if (options.Target != TutorialShadeTarget.None)
			{
				if (!isShadeOn) 
					TurnShadeOn(!options.UseArrow, !alreadyExist);
			
				Debug.Log($"Target is {options.Target}");
				while (!TutorialTargets.ContainsKey(options.Target) || TutorialTargets[options.Target] == null)
				{
					yield return null;
				}

				Transform target = TutorialTargets[options.Target];
				transform.position = target.position;
				transform.localScale = Vector3.one;

				// Keeps the shade over the target until this shade or the target is destroyed, or
				// until Close clears runCoroutine.
				while (this && target && runCoroutine)
				{
					transform.position = target.position;
					yield return null;
				}

				target = null;
			}
		}

		/// <summary>
		/// Disabling also resets the menu's unexit flag and enabling sets it. It waits for
		/// EscListener to exist before toggling it; the quit-on-back handler is toggled only if
		/// present.
		/// </summary>
		private static IEnumerator SwitchBackButton(bool enable)
		{
			if (enable)
			{
				GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnSetUnexit();
			}
			else
			{
				GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnResetUnexit();
			}
			
			while (!EscListener.Instance)
			{
				yield return null;
			}
			EscListener.Instance.enabled = enable;
			if (SingletonMonoBehaviour<QuitOnEscapeOrBack>.Instance)
			{
				SingletonMonoBehaviour<QuitOnEscapeOrBack>.Instance.enabled = enable;
			}
		}

		private void UnblockAll(bool useSemaphore)
		{
			// The decrement comes first. Example: an arrow step counts 1 from GoCoroutine and 2
			// from TurnShadeOn, and the delayed UnblockAll(true) brings it to 1 and returns with
			// input still blocked.
			blockerSemaphore--;
			if (useSemaphore && blockerSemaphore > 0)
				return;
				
			blockerSemaphore = 0;
			
			InteractiveBlocker.Unblock();
			var raycaster = FindObjectsOfType<GraphicRaycaster>().FirstOrDefault(graphicRaycaster => graphicRaycaster.name == "PopUpWindows");
			if (raycaster)
			{
				raycaster.enabled = true;
			}
		}
		
		private void BlockAll()
		{
			blockerSemaphore++;
			InteractiveBlocker.Block();
			var raycaster = FindObjectsOfType<GraphicRaycaster>().FirstOrDefault(graphicRaycaster => graphicRaycaster.name == "PopUpWindows");
			if (raycaster)
			{
				raycaster.enabled = false;
			}
		}
	
		/// <summary>
		/// Input is blocked for 1 s while the shade animates in. That release is counted, so it
		/// cannot lift a block held by the step itself.
		/// </summary>
		private void TurnShadeOn(bool hidebg, bool first)
		{
			if (!isShadeOn)
			{
				BlockAll();
				DOVirtual.DelayedCall(1.0f, () => UnblockAll(true));
				SwitchShade(tutorialShadeSequence.Options[optionsIndex].UseArrow);
				animator.SetTrigger("TutorialShadeOn");
				isShadeOn = true;
				if (hidebg)
				{
					tutorialHeroPanel.HideBG(first);
				}
			}
		}

		private void TurnShadeOff()
		{
			if (isShadeOn)
			{
				tutorialHeroPanel.ShowBG();
				animator.SetTrigger("TutorialShadeOff");
				isShadeOn = false;	
			}
		}
		
		/// <summary>
		/// An arrow step uses the soft UI shade; otherwise the hard sprite shade and the extra
		/// blockers' images are shown.
		/// </summary>
		private void SwitchShade(bool useArrow)
		{
			softShade.enabled = useArrow;
			hardShade.enabled = !useArrow;
			foreach (GameObject blocker in otherBlockers)
			{
				blocker.GetComponent<Image>().enabled = !useArrow;
			}
		}

		private void Complete()
		{
			tutorialHeroPanel?.Complete();
		}

		/// <summary>
		/// sequence.OnStart runs before the first step, and the first option's coroutine runs on
		/// the new shade component with a new hero panel.
		/// </summary>
		public static void Create(TutorialShadeSequence sequence)
		{
			GameObject newTutorialShade = (GameObject) Instantiate(Resources.Load("TutorialShade"), GameObject.Find("Canvas").transform); 
			TutorialShade tutorialShade = newTutorialShade.GetComponent<TutorialShade>();
			tutorialShade.tutorialShadeSequence = sequence;
			sequence.OnStart();
			tutorialShade.optionsIndex = 0;
			tutorialShade.StartCoroutine(tutorialShade.GoCoroutine(sequence.Options[tutorialShade.optionsIndex]));
		}
	}
}
