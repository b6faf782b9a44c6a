/*
 * Base for states that open one window on entry and close it on exit; subclasses supply the window
 * through InitWindow.
 */
using JetBrains.Annotations;

namespace DeadlyRun.UI.States
{
    public abstract class ModalWindowScreen : ScreenState
    {
        protected Window Window;

        protected abstract Window InitWindow();

        protected override void StartState()
        {
            Window = InitWindow();
        }

        [UsedImplicitly]
        public override void OnStateExit(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Relies on InitWindow having returned a window; the overriding subclasses here call
            // base to close it.
            Window.Close();
        }
    }
}
