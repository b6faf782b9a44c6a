/*
 * Lays out the quest list in a fixed set of slot transforms, builds quest rows and auto-claims
 * completed quests. ShowQuests and AddNewQuest queue entries, and Update creates one QuestItem per
 * frame from that queue. AutoClaimQuests plays each completed quest's done animation, raises
 * QuestClaimed after a delay and finally signals the menu state machine. Skips and removals go
 * through QuestSkipped and RemoveQuest, which then shifts the remaining rows into the first slots.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DeadlyRun.Quests;
using DeadlyRun.Tools;
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using Newtonsoft.Json.Utilities;
using UnityEngine;

namespace DeadlyRun.UI.Windows.Abstract
{
    using Quests = DeadlyRun.Quests;

    public class QuestListWindow : Window
    {
#pragma warning disable 67
        /// <summary>
        /// Both events start with an empty handler, so raising them with no subscribers does not
        /// throw.
        /// </summary>
        public event System.Action<Quests.Quest> QuestSkipped = (a) => { };
        public event System.Action<Quests.Quest> QuestClaimed = (a) => { };
#pragma warning restore 67

        /// <summary>
        /// A pending row: its slot index in questsPositions, the quest, and whether it plays the
        /// entrance animation.
        /// </summary>
        struct QuestToShow
        {
            public int index;
            public Quests.Quest quest;
            public bool animate;
        }

        //List of all of the quests in order as they appear on the screen
        private IList<Quests.Quest> allQuests = new List<Quests.Quest>();

        //Quests waiting to be instantiated, with their position index and whether to animate them
        private List<QuestToShow> questsToShow = new List<QuestToShow>();

        //Items that we actually instantiated
        private List<QuestItem> questItems = new List<QuestItem>();

        [SerializeField, EditorAssigned]
        private GameObject questItemPrefab;

        [SerializeField, EditorAssigned]
        private CanvasGroup noQuestsPlate;

        [SerializeField, EditorAssigned]
        private Transform questItemsParent;

        [SerializeField, EditorAssigned]
        private List<Transform> questsPositions;

        public void AddNewQuest(Quests.Quest quest)
        {
            // The new quest is queued only after a 1 s delay.
            DOVirtual.DelayedCall(1f, () => AddQuestInternal(quest));
        }

        private void AddQuestInternal(Quests.Quest quest)
        {
            allQuests.Add(quest);

            // The slot index is the quest's position in allQuests, so it must stay below the
            // number of slot transforms.
            questsToShow.Add(
            new QuestToShow()
            {
                index = allQuests.IndexOf(quest), quest = quest, animate = true
            });
        }

        public void ShowQuests(List<Quests.Quest> quests)
        {
            // An empty list shows the "no quests" plate, which also sends the animation-over
            // trigger.
            if(quests.Count == 0)
            {
                ShowNoMoreQuests();
                return;
            }

            int index = 0;
            // The item and quest lists are replaced on each call; the pending queue is not
            // cleared.
            questItems = new List<QuestItem>();
            allQuests = new List<Quests.Quest>();

            foreach(Quests.Quest quest in quests)
            {
                questsToShow.Add(
                new QuestToShow()
                {
                    index = index, quest = quest, animate = false
                });
                index++;
            }

            allQuests.AddRange(quests);

            StartCoroutine(AutoClaimQuests());
        }

        [UsedImplicitly]
        private void Update()
        {
            // Only one pending row is built per frame.
            if(questsToShow.Count > 0)
            {
                QuestToShow shown = questsToShow[0];
                InstantiateQuest(shown);
                questsToShow.Remove(shown);
            }
        }

        private void InstantiateQuest(QuestToShow questToShow)
        {
            GameObject instance = Instantiate(questItemPrefab);
            // Passing false keeps the prefab's local transform so the slot position below is set
            // in parent space.
            instance.transform.SetParent(questItemsParent, false);

            instance.transform.localPosition = questsPositions[questToShow.index].localPosition;

            QuestItem questItem = instance.GetComponent<QuestItem>();
            questItem.Init(questToShow.quest, this, questToShow.animate);
            questItems.Add(questItem);
        }

        private IEnumerator AutoClaimQuests()
        {
            // Taken from allQuests when the coroutine starts.
            var completed = allQuests.Where(quest => quest.IsCompleted).ToList();

            if(!completed.Any())
                MenuFlowController.Instance.MenuStateMachine.SetAnimationIsOverTrigger();
            else
            {
                // The 1 s wait gives Update time to build the queued rows, one per frame, so
                // ItemByQuest can find them.
                yield return new WaitForSeconds(1f);
                float timeToAnimate = 0f;

                foreach(Quests.Quest quest in completed)
                {
                    QuestItem questItem = ItemByQuest(quest);
                    // Every completed quest gets the same duration, so timeToAnimate ends at 0.4
                    // s; each claim is raised 1.2 s after its animation starts.
                    timeToAnimate = questItem.MarkAsDoneAnimation();
                    StartCoroutine(ClaimQuestAfter(timeToAnimate, quest));
                    // Staggers the check marks 0.1 s apart.
                    yield return new WaitForSeconds(0.1f);
                }
                // With 0.4 s of animation this waits 2.9 s after the last mark, past the last 1.2
                // s claim delay, before signalling the state machine.
                yield return new WaitForSeconds(timeToAnimate + 2.5f);

                MenuFlowController.Instance.MenuStateMachine.SetAnimationIsOverTrigger();

            }
        }

        private IEnumerator ClaimQuestAfter(float timeToAnimate, Quests.Quest quest)
        {
            yield return new WaitForSeconds(timeToAnimate + 0.8f);
            QuestClaimed(quest);
        }

        private QuestItem ItemByQuest(Quests.Quest quest)
        {
            // Single throws if no row, or more than one, holds this quest.
            return questItems.Single(item => item.Quest == quest);
        }

        public void OnQuestSkipRequest(Quests.Quest quest)
        {
            QuestSkipped(quest);
        }

        public void RemoveQuest(Quests.Quest quest)
        {
            QuestItem questItem = ItemByQuest(quest);

            questItem.Remove();
            questItems.Remove(questItem);
            allQuests.Remove(quest);

            // Remaining rows move up to fill the gap left in the slot order.
            RenewItemsPositions();
        }

        private void RenewItemsPositions()
        {
            var counter = 0;

            foreach(var item in questItems)
            {
                // Row n goes to slot n after 0.05·n + 0.2 s; for example the third row (n = 2)
                // starts after 0.3 s.
                item.SetDesiredPosition(questsPositions[counter].localPosition, counter * 0.05f + 0.2f);
                counter++;
            }
        }

        public void ShowNoMoreQuests()
        {
            noQuestsPlate.DoAlpha(1, 0.1f);

            MenuFlowController.Instance.MenuStateMachine.SetAnimationIsOverTrigger();
        }
    }
}
