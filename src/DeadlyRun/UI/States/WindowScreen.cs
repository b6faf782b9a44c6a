/*
 * Base class for states backed by a window. On entry it asks the subclass to build the window and
 * records it as MenuFlowController's current window; on exit it closes that window. Subclasses
 * that override OnStateExit call base so the window still closes.
 */
using JetBrains.Annotations;

namespace DeadlyRun.UI.States
{
    public abstract class WindowScreen : ScreenState
    {
        protected Window Window;

        protected abstract Window InitWindow();

        protected override void StartState()
        {
            Window = InitWindow();
            MenuFlowController.CurrentWindow = Window;
        }

        [UsedImplicitly]
        public override void OnStateExit(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Window is set only in StartState, so this depends on the state having been entered
            // first.
            Window.Close();
        }
    }
}
