/*
 * Shows a single quest row: its localized description with two color-highlighted parameters,
 * progress text, a tier reward icon and a close button for unfinished quests. The owning
 * QuestListWindow creates it, moves it with SetDesiredPosition and removes it with Remove, and it
 * forwards skip requests back to that window. Skipping goes through a confirmation popup whose
 * callback charges the wallet before the window is told. Its tweens are killed before each new
 * move so they do not fight.
 */
using System.Collections.Generic;
using DeadlyRun.Core.Players;
using DeadlyRun.Game.Players;
using DeadlyRun.Tools;
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace DeadlyRun.UI.Windows.Abstract
{
    using Quests = DeadlyRun.Quests;

    class QuestItem : MonoBehaviour
    {
        [SerializeField, EditorAssigned]
        private Image checkSign;

        [SerializeField, EditorAssigned]
        private GameObject closeButtom;

        private QuestListWindow container;
        private Tween currentMove;
        private Vector3 desiredPosition;

        [SerializeField, EditorAssigned]
        private Color32 firstHighlightColor;

        [SerializeField, EditorAssigned]
        private Text fullDescrText;

        [SerializeField, EditorAssigned]
        private Text leftToDoText;

        [SerializeField, EditorAssigned]
        private List<GameObject> moneyIcons;
        private Quests.Quest myQuest;

        [SerializeField, EditorAssigned]
        private Color32 secondHighlightColor;

        public Quests.Quest Quest => myQuest;

        public void Init(Quests.Quest quest, QuestListWindow container, bool animate = false)
        {
            myQuest = quest;

            this.container = container;

            // Each color becomes "#rrggbbaa" in lowercase hex; for example Color32(255,128,0,255)
            // gives "#ff8000ff".
            string firstParamHighlight = $"#{firstHighlightColor.r:x2}{firstHighlightColor.g:x2}{firstHighlightColor.b:x2}{firstHighlightColor.a:x2}";
            string secondParamHighlight = $"#{secondHighlightColor.r:x2}{secondHighlightColor.g:x2}{secondHighlightColor.b:x2}{secondHighlightColor.a:x2}";

            fullDescrText.text = L10n.LocalizeFormat(quest.FullDescription, quest.N, firstParamHighlight, quest.SecondParam, secondParamHighlight);
            leftToDoText.text = L10n.LocalizeFormat(quest.LeftToDoText, quest.LeftToDoValue);

            foreach(GameObject moneyIcon in moneyIcons)
            {
                moneyIcon.SetActive(false);
            }

            // quest.Tier is used as an index into moneyIcons, so it must lie within that list;
            // only the matching icon stays active.
            moneyIcons[quest.Tier].SetActive(true);
            moneyIcons[quest.Tier].GetComponentInChildren<Text>().text = quest.Reward.ToString("+###");
            // Completed quests cannot be skipped, so the close button is shown only for unfinished
            // ones.
            closeButtom.SetActive(!quest.IsCompleted);

            if(animate)
            {
                CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
                canvasGroup.alpha = 0f;
                canvasGroup.DOFade(1f, 0.5f);
                // From() with SetRelative starts the row 800 units right of its slot and slides it
                // in over 0.5 s while the alpha fades from 0 to 1.
                currentMove = transform.DOLocalMoveX(800, 0.5f).From().SetEase(Ease.OutExpo).SetRelative();
            }
        }

        [UsedImplicitly]
        public void OnCrossButtonClicked()
        {
            MenuFlowController.Instance.MenuStateMachine.ShowQuestClosePopup();

            // The popup state runs this static action on confirmation; the window is told about
            // the skip only when the wallet reports a successful charge.
            UI.States.CloseQuestPopUpState.Action =
            () =>
            {
                if(Profile.Wallet.SkipQuest() == DeadlyRun.Game.Players.Wallet.BuyResult.Successfull)
                {
                    MenuFlowController.Instance.OnBackClicked();
                    container.OnQuestSkipRequest(myQuest);
                }
            };
        }

        /// <summary>
        /// Returns 0.4 s, the longer of the two tweens, which QuestListWindow uses to time the
        /// claim.
        /// </summary>
        public float MarkAsDoneAnimation()
        {
            checkSign.transform.DOScale(10, 0.2f).SetEase(Ease.InExpo).From();
            checkSign.DOFade(1, 0.4f);
            return 0.4f;
        }

        public void Remove()
        {
            GetComponent<CanvasGroup>().DOFade(0.0f, 0.3f);
            // Kills any pending SetDesiredPosition move before the exit slide of 800 units to the
            // left.
            transform.DOKill();
            transform.DOLocalMoveX(-800, 0.3f).SetEase(Ease.OutExpo).SetRelative().OnComplete(() =>
            {
                Destroy();
                // Signals the state machine only after the exit slide ends; the GameObject itself
                // is destroyed 5 s later.
                MenuFlowController.Instance.MenuStateMachine.SetAnimationIsOverTrigger();
            });
        }

        private void Destroy()
        {
            Destroy(gameObject, 5f);
        }

        public void SetDesiredPosition(Vector3 localPosition, float delay)
        {
            // Kills the current tween so a new target replaces, rather than fights, the previous
            // one.
            transform.DOKill();
            currentMove = transform
                .DOLocalMove(localPosition, 0.6f)
                .SetEase(Ease.OutExpo)
                .SetDelay(delay);
        }
    }
}
