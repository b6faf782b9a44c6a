/*
 * Drives the chest room through a sub-state machine. Entering the sub-machine caches the menu flow
 * controller, the "Init" state opens the chest room window, and "Choose Chest" makes that window
 * current again. Leaving the sub-machine closes the window. Unlike ScreenState, it clears every
 * trigger on each state entry.
 */
using UnityEngine;
using DeadlyRun.UI.Windows.Abstract;
using JetBrains.Annotations;
using DeadlyRun.Utils;

namespace DeadlyRun.UI.States
{
    public class ChestRoomState : StateMachineBehaviour
    {
        const string InitState = "Init";
        const string ChooseState = "Choose Chest";

        ChestRoomWindow chestRoomWindow;

        /// <summary>
        /// One-shot flag that callers set before entry; the "Init" state passes it to ShowChestRoom
        /// and then clears it.
        /// </summary>
        public static bool hideBackButton;

        MenuFlowController menuFlow;

        [UsedImplicitly]
        public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
        {
            // Must run before OnStateEnter, which uses menuFlow.
            menuFlow = GameGlobalMonoBehaviour<MenuFlowController>.Instance;
        }

        [UsedImplicitly]
        public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
        {
            chestRoomWindow.Close();
            // DefaultModalWindowState, entered before this exit, may already have brought its window back.
            if (menuFlow.CurrentWindow == chestRoomWindow)
                menuFlow.CurrentWindow = null;
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            menuFlow.MenuStateMachine.ResetTriggers();

            if (stateInfo.IsName(InitState))
            {
                chestRoomWindow = menuFlow.ShowChestRoom(hideBackButton);
                hideBackButton = false;
            }
            else if (stateInfo.IsName(ChooseState))
            {
                // Reuses the window opened in "Init"; no new window is created here.
                menuFlow.CurrentWindow = chestRoomWindow;
            }
        }
    }
}
