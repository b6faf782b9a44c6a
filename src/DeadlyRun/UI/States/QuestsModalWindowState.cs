/*
 * Opens the quest list over a fade with the Quests label highlighted, and links the window and the
 * profile both ways while it is open. Claiming or skipping in the window acts on the profile, and
 * quests removed, added or running out in the profile update the window. On exit it unhooks the
 * profile events, closes the window, clears the highlight and lowers the unclaimed-quests flag.
 */
using DeadlyRun.Quests;
using DeadlyRun.UI.Windows.Abstract;
using static DeadlyRun.UI.Windows.Abstract.ObjectsPanel;

namespace DeadlyRun.UI.States
{
    public class QuestsModalWindowState : ModalWindowScreen
    {
        QuestListWindow window;
        protected override Window InitWindow()
        {
            MenuFlowController.ShowFade();
            MenuFlowController.RestoreNextButton();
            MenuFlowController.Highlight(LabelHighlightType.Quests);

            window = MenuFlowController.ShowQuestsWindow();
            window.ShowQuests(Core.Players.Profile.Quests.GetAllQuests());

            // Claiming grants the reward that the profile returns for that quest.
            window.QuestClaimed += (Quest quest) => Core.Players.Profile.Quests.GetRewardFor(quest).Get();
            window.QuestSkipped += Core.Players.Profile.Quests.Skip;

            Core.Players.Profile.Quests.QuestRemoved += window.RemoveQuest;
            Core.Players.Profile.Quests.NewQuestArrived += window.AddNewQuest;
            Core.Players.Profile.Quests.NoMoreQuests += window.ShowNoMoreQuests;

            return window;
        }

        public override void OnStateExit(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Unhooked before the base exit closes the window, so profile events no longer reach
            // it.
            Core.Players.Profile.Quests.QuestRemoved -= window.RemoveQuest;
            Core.Players.Profile.Quests.NewQuestArrived -= window.AddNewQuest;
            Core.Players.Profile.Quests.NoMoreQuests -= window.ShowNoMoreQuests;

            base.OnStateExit(animator, stateInfo, layerIndex);
            MenuFlowController.Unhighlight(LabelHighlightType.Quests);
            // Lowers HasNotRewardedQuests on every exit, whether or not a quest was claimed.
            Utils.GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnQuestClaimed();
        }
    }
}
