/*
 * Quits the application on entering the state; Application.Quit has no effect in the Unity editor.
 */
using UnityEngine;

namespace DeadlyRun.UI.States.Logic
{
    public class ExitAppState : ScreenState
    {
        protected override void StartState()
        {
            base.StartState();
            Application.Quit();
        }
    }
}
