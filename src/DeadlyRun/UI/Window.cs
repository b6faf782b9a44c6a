/*
 * Base window that closes by fading out and then destroying itself. Close marks isClosing, raises
 * Closing and OnClosing, and hands InternalClose to the GuiFader found in Awake, or calls it at
 * once when there is none. InternalClose runs BeforeDestroy, raises Closed and destroys the
 * object. Hide and Show fade without destroying.
 */
using System;
using DeadlyRun.UI.Windows.Abstract.Menu;
using DeadlyRun.UI.Faders;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace DeadlyRun.UI
{
	public class Window : MonoBehaviour
	{
		public UnityEvent OnOpened;
		public UnityEvent OnClosing;

		public event Action Opened = delegate { };
		public event Action Closed = delegate { };
		public event Action Closing = delegate { };
		public event Action Showing = delegate { };

		protected GuiFader Fader;

		public bool isClosing;
		protected bool OnNextClickedActionPerformed;
		private bool escPressingSendedInThisFrame;

		public void Close()
		{
			// Unity's overloaded check is false for a destroyed window, so a late Close does
			// nothing; isClosing blocks a second fade.
			if (!this)
				return;

			if (!gameObject || isClosing) 
				return;
			
			isClosing = true;
			Closing();
			// Listener exceptions are logged so they cannot stop the fade and destroy that follow.
			try { OnClosing?.Invoke();}
			catch(Exception ex) {Debug.LogException(ex);}

			FadeOut(InternalClose);
		}

		protected virtual void FadeOut(Action onFinished = null)
		{
			if (Fader == null)
			{
				onFinished?.Invoke();
				return;
			}

			Fader.FadeOut(onFinished);
		}

		[UsedImplicitly]
		public virtual void Awake()
		{
			Fader = GetComponent<GuiFader>();
		}

		[UsedImplicitly]
		protected virtual void Start()
		{
	 		try{OnOpened.Invoke();}
	 		catch(Exception ex){Debug.LogException(ex);}
		}

		protected virtual void BeforeDestroy() {}

		public void OnNextAction()
		{
			// The flag is never reset here, so the next action runs at most once per window.
			if (!OnNextClickedActionPerformed)
			{
				OnNextClickedActionPerformed = true;
				InternalNextAction();
			}
		}

		protected virtual void InternalNextAction()
		{ }

		public virtual void OnBackAction()
		{ }

		public virtual void UpdateNextButton(NextButton nextButton)
		{ }

		private void InternalClose()
		{
			BeforeDestroy();
			Closed();
			
			Destroy(gameObject);
		}

		public virtual void OnOutsideClick()
		{
			if (isClosing)
				return;

			GameGlobalMonoBehaviour<MenuFlowController>
				.Instance.MenuStateMachine.OnOutsideClick();
		}

		public void Hide()
		{
			if (this != null)
			{
				Fader?.FadeOut();
			}	
		}

		public virtual void Show()
		{
			try { Showing(); }
 			catch(Exception ex) { Debug.LogException(ex);}
			   Fader?.FadeIn();
		}
	}
}
