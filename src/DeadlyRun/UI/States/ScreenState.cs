/*
 * Base for menu state behaviours. On each state entry it fetches the menu flow and menu scene
 * controllers and clears all animator triggers unless resetTriggers is false. It then calls
 * StartState for the subclass's own work.
 */
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.States
{
    public class ScreenState : StateMachineBehaviour
    {
        protected MenuFlowController MenuFlowController;
        protected DeadlyRun.Menu.Controllers.MenuSceneController MenuSceneController;
        /// <summary>
        /// Popup states such as MessagePopUpState override this as false so that triggers set
        /// before entry survive it.
        /// </summary>
        protected virtual bool resetTriggers => true;
        [UsedImplicitly]
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            MenuFlowController = GameGlobalMonoBehaviour<MenuFlowController>.Instance;
            MenuSceneController = GameGlobalMonoBehaviour<DeadlyRun.Menu.Controllers.MenuSceneController>.Instance;
            // Clearing here drops triggers set before this state was reached, so they cannot start
            // a further transition.
            if (resetTriggers)
                MenuFlowController.MenuStateMachine.ResetTriggers();
            StartState();
        }

        protected virtual void StartState()
        {

        }
    }
}
