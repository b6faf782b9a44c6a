/*
 * Confirmation window: Ok raises OkClicked, which starts with an empty handler so raising it with
 * no subscribers does not throw; Cancel, back and outside clicks all close it.
 */
using System;
using DeadlyRun.Utils;
using JetBrains.Annotations;

namespace DeadlyRun.UI
{
	public class OkCancelWindow : Window
	{
		public event Action OkClicked = delegate { };
		
		[UsedImplicitly]
		public void Ok()
		{
			OkClicked();
		}

		public override void OnOutsideClick()
		{
			base.OnOutsideClick();
			Close();
		}

		public override void OnBackAction()
		{
			Close();
		}

		[UsedImplicitly]
		public void Cancel()
		{
			GameGlobalMonoBehaviour<MenuFlowController>
				.Instance.MenuStateMachine.OnOutsideClick();

			Close();
		}
	}
}
