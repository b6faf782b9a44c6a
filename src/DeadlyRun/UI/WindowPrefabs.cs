/*
 * Scene singleton holding window prefabs set in the inspector. Each Show method builds a window
 * from its prefab with UIBuilder.CreateWindow, passes it its data and returns it so the caller can
 * keep using it. The three reward windows share the RewardWindow type and differ only in the
 * prefab they use. The quest window is also linked to the profile's quest service both ways until
 * it closes.
 */
using System.Collections.Generic;
using DeadlyRun.Controllers;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.Quests;
using DeadlyRun.UI.Windows.Abstract;
using JetBrains.Annotations;
using UnityEngine;
using Random = System.Random;

namespace DeadlyRun.UI
{
    public class WindowPrefabs : global::Utils.SingletonMonoBehaviour<WindowPrefabs>
    {
        [SerializeField, EditorAssigned]
        private RewardWindow rewardWindow;
        [SerializeField, EditorAssigned]
        private RewardWindow rewardForAdvertisingWindow;
        [SerializeField, EditorAssigned]
        private RewardWindow dailyRewardWindow;
        [SerializeField, EditorAssigned]
        private LevelUpWindow levelUpWindow;
        [SerializeField, EditorAssigned]
        private CreateZombieWindow createZombieWindow;
        [SerializeField, EditorAssigned]
        private QuestListWindow questListWindow;

        public RewardWindow ShowRewardWindow(List<Reward> rewards)
        {
            // Only the two reward variants write a log line.
            Debug.Log("Creating reward window");

            var window = UIBuilder.CreateWindow(rewardWindow);
            window.Init(rewards);

            return window;
        }

        public RewardWindow ShowRewardForAdvertisingWindow(List<Reward> rewards)
        {
            Debug.Log("Creating reward For Advertising window");

            var window = UIBuilder.CreateWindow(rewardForAdvertisingWindow);
            window.Init(rewards);

            return window;
        }

        public RewardWindow ShowDailyRewardWindow(List<Reward> rewards)
        {
            var window = UIBuilder.CreateWindow(dailyRewardWindow);
            window.Init(rewards);

            return window;
        }

        /// <summary>
        /// nextRewards goes to the window along with rewards; showBG is false unless the caller
        /// sets it.
        /// </summary>
        public LevelUpWindow ShowLevelUpWindow(List<Reward> rewards, List<Reward> nextRewards, bool showBG = false)
        {
            var window = UIBuilder.CreateWindow(levelUpWindow);
            window.Init(rewards, nextRewards, showBG);

            return window;
        }

        public CreateZombieWindow ShowCreateZombieWindow(DeadlyRun.Game.Players.Skeleton skeleton)
        {
            var window = UIBuilder.CreateWindow(createZombieWindow);
            window.Init(skeleton);

            return window;
        }

        public QuestListWindow ShowQuestsWindow()
        {
            var window = UIBuilder.CreateWindow(questListWindow);
            // The window is filled with every current quest before any events are connected.
            window.ShowQuests(Core.Players.Profile.Quests.GetAllQuests());
            
            // Claiming a quest asks the profile for that quest's reward and grants it through
            // Get(); skipping passes the quest to Quests.Skip.
            window.QuestClaimed += (quest) => Core.Players.Profile.Quests.GetRewardFor(quest).Get();
            window.QuestSkipped += Core.Players.Profile.Quests.Skip;
            // Profile events push removed quests, new quests and the empty state into the open
            // window.
            Core.Players.Profile.Quests.QuestRemoved += window.RemoveQuest;
            Core.Players.Profile.Quests.NewQuestArrived += window.AddNewQuest;
            Core.Players.Profile.Quests.NoMoreQuests += window.ShowNoMoreQuests;

            // On closing, the three profile subscriptions are removed, because the profile's
            // events would otherwise keep calling the closed window; the handlers on the window's
            // own events stay attached.
            window.OnClosing.AddListener(() => 
            {
                Core.Players.Profile.Quests.QuestRemoved -= window.RemoveQuest;
                Core.Players.Profile.Quests.NewQuestArrived -= window.AddNewQuest;
                Core.Players.Profile.Quests.NoMoreQuests -= window.ShowNoMoreQuests;
            });

            return window;
        }
    }
}
