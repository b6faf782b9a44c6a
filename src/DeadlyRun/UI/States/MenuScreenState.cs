/*
 * Entering the main menu clears the race, random-level and friends-mode flags on the animator and
 * hides the next and back buttons. It starts the chest tutorial shade when the profile reports it
 * is available, then shows the standard menu window.
 */
using Analytics;
using System;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;
using DeadlyRun.Menu.Controllers;
using DeadlyRun.Tutorial;

namespace DeadlyRun.UI.States
{
    [UsedImplicitly]
    public class MenuScreenState : WindowScreen
    {
        protected override Window InitWindow()
        {
            MenuFlowController.MenuStateMachine.SetIsRace(false);
            MenuFlowController.MenuStateMachine.SetRandomLevel(false);
            MenuFlowController.MenuStateMachine.ClosePlayWithFriendsState();
            MenuFlowController.HideNextButton();
            MenuFlowController.HideBackButton();

            if (Core.Players.Profile.Tutorial.IsChestButtonTutorialAvailable)
            {
                TutorialShade.Create(Assets.Source.DeadlyRun.Tutorial.Tools.TutorialShadeSequence.Chest);
            }

            return MenuFlowController.ShowStandartMenu();
        }
    }
}
