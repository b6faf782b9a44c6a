/*
 * Opens the settings screen on click, unless the menu state machine reports the HUD as blocked, in
 * which case the click does nothing.
 */
using DeadlyRun.Utils;
using UnityEngine;

namespace DeadlyRun.UI.Windows.Abstract
{
	public class SettingsButton : MonoBehaviour
	{
		public void OnClick()
		{
			if (!GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.IsHudBlocked)
				GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.ShowSettings();
		}
	}
}
