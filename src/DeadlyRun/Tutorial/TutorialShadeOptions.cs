/*
 * Describes one step of the menu tutorial shade: the UI target to point at, the lines of text,
 * whether to draw an arrow, how to align the hero, and which UI event ends the step. InitTrigger
 * subscribes the private OnTriggered handler to the single static event chosen by ExitTrigger.
 * When that event fires, OnTriggered unsubscribes from the same event and raises Exit, so a step
 * reacts once per InitTrigger call. The static properties are ready-made steps, and each read
 * produces a fresh instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeadlyRun.UI.Components.Indicators;
using DeadlyRun.UI.Windows.Abstract;

namespace DeadlyRun.Tutorial
{
    public class TutorialShadeOptions
    {
        /// <summary>
        /// Each value other than None names one static UI event that InitTrigger hooks. With None
        /// nothing is subscribed, so OnTriggered never runs and Exit is never raised.
        /// </summary>
        public enum ExitTriggerEnum
        {
            None,
            OnNextClicked,
            OnChestsClick,
            OnChestOpened,
            OnCustomizeClick,
            OnRaceClicked,
            OnQuestsClick,
            OnBoostersClick,
            OnArenaClicked,
            OnPwfClicked
        }

        /// <summary>
        /// Set this before InitTrigger and leave it unchanged until the event fires. OnTriggered
        /// switches on it again to choose the event to leave, so a changed value would unsubscribe
        /// from the wrong event and leave the handler attached.
        /// </summary>
        public ExitTriggerEnum ExitTrigger = ExitTriggerEnum.None;

        /// <summary>
        /// This is the same enum UiTutorialTaget uses as its key in TutorialShade.TutorialTargets.
        /// </summary>
        public TutorialShadeTarget Target { get; set; } = TutorialShadeTarget.None;

        /// <summary>
        /// Get-only, so presets fill it with collection initializers, which call Add on this
        /// existing list. A \n inside a string is a line break.
        /// </summary>
        public List<string> TextsForGeneral { get; } = new List<string>();

        public bool UseArrow { get; set; }= false;

        public TutorialHero.Aligment Aligment = TutorialHero.Aligment.Nevermind;

        /// <summary>
        /// Raised by OnTriggered only after it has unsubscribed.
        /// </summary>
        public event Action Exit;

        /// <summary>
        /// Because the events are static, the UI classes hold a reference to this instance until
        /// the event fires. Calling this twice subscribes twice, and one firing then raises Exit
        /// twice.
        /// </summary>
        public void InitTrigger()
        {
            switch (ExitTrigger)
            {
                case ExitTriggerEnum.None:
                    break;
                case ExitTriggerEnum.OnNextClicked:
                    UI.Windows.Abstract.Menu.NextButton.OnNextClick += OnTriggered;
                    break;
                case ExitTriggerEnum.OnChestsClick:
                    KeyIndicator.OnChestClicked += OnTriggered;
                    break;
                case ExitTriggerEnum.OnCustomizeClick:
                    ObjectsPanel.CustomizeClicked += OnTriggered;
                    break;
                case ExitTriggerEnum.OnChestOpened:
                    ChestRoomWindow.OnChestOpened += OnTriggered;
                    break;
                case ExitTriggerEnum.OnRaceClicked:
                    SideMenuWindow.RaceClicked += OnTriggered;
                    break;
                case ExitTriggerEnum.OnQuestsClick:
                    ObjectsPanel.QuestsClicked += OnTriggered;
                    break;
                case ExitTriggerEnum.OnBoostersClick:
                    ObjectsPanel.BoostersClicked += OnTriggered;
                    break;
                case ExitTriggerEnum.OnArenaClicked:
                    SideMenuWindow.ArenaClicked += OnTriggered;
                    break;
                case ExitTriggerEnum.OnPwfClicked:
                    SideMenuWindow.PwfClicked += OnTriggered;
                    break;
                default:
                    // Reached only for a value outside the declared enum, such as a cast integer.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The unsubscribe comes before Exit, so a handler reacting to Exit by firing the same UI
        /// event does not reach this method again.
        /// </summary>
        private void OnTriggered()
        {
            switch (ExitTrigger)
            {
                case ExitTriggerEnum.None:
                    break;
                case ExitTriggerEnum.OnNextClicked:
                    UI.Windows.Abstract.Menu.NextButton.OnNextClick -= OnTriggered;
                    break;
                case ExitTriggerEnum.OnChestsClick:
                    KeyIndicator.OnChestClicked -= OnTriggered;
                    break;
                case ExitTriggerEnum.OnCustomizeClick:
                    ObjectsPanel.CustomizeClicked -= OnTriggered;
                    break;
                case ExitTriggerEnum.OnChestOpened:
                    ChestRoomWindow.OnChestOpened -= OnTriggered;
                    break;
                case ExitTriggerEnum.OnRaceClicked:
                    SideMenuWindow.RaceClicked -= OnTriggered;
                    break;
                case ExitTriggerEnum.OnQuestsClick:
                    ObjectsPanel.QuestsClicked -= OnTriggered;
                    break;
                case ExitTriggerEnum.OnBoostersClick:
                    ObjectsPanel.BoostersClicked -= OnTriggered;
                    break;
                case ExitTriggerEnum.OnArenaClicked:
                    SideMenuWindow.ArenaClicked -= OnTriggered;
                    break;
                case ExitTriggerEnum.OnPwfClicked:
                    SideMenuWindow.PwfClicked -= OnTriggered;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The null-conditional lets a step with no Exit listeners still unsubscribe without
            // throwing.
            Exit?.Invoke();
        }

        /// <summary>
        /// Every preset is expression-bodied, so each read builds a new object with its own list
        /// and no Exit subscribers, and edits to one read do not carry over. This step has no
        /// ExitTrigger, so it never raises Exit on its own.
        /// </summary>
        public static TutorialShadeOptions PreCustomizeButton => new TutorialShadeOptions()
        {
            Target = TutorialShadeTarget.None,
            TextsForGeneral =
            {
                "Good race, well done!\nBut...",
                "You stink like a corpse!\nGo change your clothes."
                
            }
        };

        /// <summary>
        /// Ends when ObjectsPanel.CustomizeClicked fires, but only after InitTrigger has been
        /// called on this instance.
        /// </summary>
        public static TutorialShadeOptions CustomizeButton => new TutorialShadeOptions()
        {
            Target = TutorialShadeTarget.Cutomize,
            ExitTrigger = ExitTriggerEnum.OnCustomizeClick,
            TextsForGeneral ={ "\nClick here!"}
        };

        /// <summary>
        /// Text only, left-aligned, with Target left at None and no exit event.
        /// </summary>
        public static TutorialShadeOptions CustomizeWindow => new TutorialShadeOptions()
        {
            Aligment = TutorialHero.Aligment.Left,
            TextsForGeneral =
            {
                "Here you can buy and \nchange your outfit.",
                "Locked items can \nbe unlocked later."
            }
        };
        
     /// <summary>
     /// Points an arrow at WeaponsButton and has no exit event.
     /// </summary>
     public static TutorialShadeOptions WeaponsHint => new TutorialShadeOptions()
        {
            Target = TutorialShadeTarget.WeaponsButton,
            UseArrow = true,
            Aligment = TutorialHero.Aligment.Left,
            TextsForGeneral =
            {
                "Here you can look at your \nweapons and practice them.",
                "Locked weapons can \nbe unlocked later."
            }
        };

        /// <summary>
        /// Ends on SideMenuWindow.RaceClicked.
        /// </summary>
        public static TutorialShadeOptions PlayButton => new TutorialShadeOptions
        {
            Target = TutorialShadeTarget.PlayButton,
            ExitTrigger = ExitTriggerEnum.OnRaceClicked,
            TextsForGeneral = { "Tap Play to start a race!" },
            Aligment = TutorialHero.Aligment.Left,
        };
        
          /// <summary>
          /// Text only, with two entries and default alignment.
          /// </summary>
          public static TutorialShadeOptions WeaponryWindow => new TutorialShadeOptions()
        {
            TextsForGeneral ={ "Before every race you \nget a few weapons..", "from the selection \nyou've unlocked" }
        };

        /// <summary>
        /// Arrow at StartWeapons, with no exit event.
        /// </summary>
        public static TutorialShadeOptions StartWeapons => new TutorialShadeOptions()
        {
            Target = TutorialShadeTarget.StartWeapons,
            UseArrow = true
            ,
            TextsForGeneral = { "You can watch an ad to unlock \nan extra weapon slot for this race." }
        };

        /// <summary>
        /// Arrow at the reroll target, with no exit event.
        /// </summary>
        public static TutorialShadeOptions Reroll => new TutorialShadeOptions()
        {
            Target = TutorialShadeTarget.RerrolButton,
            
            UseArrow = true,
            TextsForGeneral = { "If you don't like your weapons,\ntap here to reroll." }
        };

        /// <summary>
        /// Shares the static Next click with CollectChestRewardClick and RaceArena, so any Next
        /// click ends whichever of them has been armed with InitTrigger.
        /// </summary>
        public static TutorialShadeOptions  StartRace => new TutorialShadeOptions()
        {
            Target = TutorialShadeTarget.NextButton,
            ExitTrigger = ExitTriggerEnum.OnNextClicked,
            TextsForGeneral = { "Great! \nNow click RACE to start!!!" }
        };

        /// <summary>
        /// Text only, with no target and no exit event.
        /// </summary>
        public static TutorialShadeOptions ChestsPreview => new TutorialShadeOptions()
        {
            TextsForGeneral = { "Congratulations! \nYou got your first key." }
        };
        
        /// <summary>
        /// Ends on KeyIndicator.OnChestClicked.
        /// </summary>
        public static TutorialShadeOptions ChestsButton => new TutorialShadeOptions()
        {
            Target = TutorialShadeTarget.ChestButton,
            ExitTrigger = ExitTriggerEnum.OnChestsClick,
            TextsForGeneral = { "Let's go use it!" }
        };        
        
        /// <summary>
        /// Text only and left-aligned, with no exit event.
        /// </summary>
        public static TutorialShadeOptions ChestsWindow => new TutorialShadeOptions()
        {
            TextsForGeneral =
            {
                "Keys are used to open chests.",
                "Here you can unlock new weapons, \noutfits and win awesome prizes!"
            },
            Aligment = TutorialHero.Aligment.Left
        };
        
        /// <summary>
        /// Ends on ChestRoomWindow.OnChestOpened, so the chest must actually open, not just be
        /// tapped.
        /// </summary>
        public static TutorialShadeOptions ChestsClick => new TutorialShadeOptions()
        {
            Target = TutorialShadeTarget.Chest,
            ExitTrigger = ExitTriggerEnum.OnChestOpened,
            TextsForGeneral = { "Tap CHEST to open it!" }
        };
        
        /// <summary>
        /// Ends on the Next click, like StartRace.
        /// </summary>
        public static TutorialShadeOptions CollectChestRewardClick => new TutorialShadeOptions()
        {
            Target = TutorialShadeTarget.NextButton,
            ExitTrigger = ExitTriggerEnum.OnNextClicked,
            TextsForGeneral = { "It's a new weapon! Claim it!" }
        };
        
        /// <summary>
        /// Ends on ObjectsPanel.QuestsClicked.
        /// </summary>
        public static TutorialShadeOptions ForQuestsButton => new TutorialShadeOptions()
        {
           Target = TutorialShadeTarget.Quests,
           ExitTrigger = ExitTriggerEnum.OnQuestsClick,
           TextsForGeneral = {"Complete daily quests to \nearn coinZ! Tap to see it!"}
        };
        
        /// <summary>
        /// Text only and left-aligned, with no exit event.
        /// </summary>
        public static TutorialShadeOptions InsideQuests => new TutorialShadeOptions()
        {
           
           TextsForGeneral = {"Some quests can be skipped.", "Your quest list will be \nrefreshed tomorrow."},
           Aligment = TutorialHero.Aligment.Left
        };        
        /// <summary>
        /// Ends on ObjectsPanel.BoostersClicked. The order of assignments in the initializer does
        /// not matter here.
        /// </summary>
        public static TutorialShadeOptions ForBoostersButton => new TutorialShadeOptions()
        {
           Target = TutorialShadeTarget.Boosters,
           TextsForGeneral = {"\nLet's check out your boosters!"},
           ExitTrigger = ExitTriggerEnum.OnBoostersClick
        };
        
        /// <summary>
        /// Sets Target to None explicitly, which is the same as the default; no exit event.
        /// </summary>
        public static TutorialShadeOptions InsideBoosters => new TutorialShadeOptions()
        {
           Target = TutorialShadeTarget.None,
           TextsForGeneral = {"Here you can buy boosters that \ngive you advantages during races", "Use them by tapping them in \nthe beginning of the race."},
        };

        /// <summary>
        /// Text only and left-aligned.
        /// </summary>
        public static TutorialShadeOptions PrePwf => new TutorialShadeOptions()
        {
           TextsForGeneral = {"Hey! Now you can play \nwith your friends!"},
           Aligment = TutorialHero.Aligment.Left
        };
        
        /// <summary>
        /// Ends on SideMenuWindow.PwfClicked.
        /// </summary>
        public static TutorialShadeOptions PwfButton => new TutorialShadeOptions()
        {
           ExitTrigger = ExitTriggerEnum.OnPwfClicked,
           Target = TutorialShadeTarget.PwfButton,
           TextsForGeneral = {"Let`s see \nhow it works!"}
        };
        
        /// <summary>
        /// Text only, with two entries and no exit event.
        /// </summary>
        public static TutorialShadeOptions PwfWindow => new TutorialShadeOptions()
        {
           TextsForGeneral = {"Your friend list will \nappear right here.", "You can challenge them to \nrace and choose the level."},
        };
        
        /// <summary>
        /// Arrow at FindFriendPanel, with no exit event.
        /// </summary>
        public static TutorialShadeOptions PwfFindFriendHint => new TutorialShadeOptions()
        {
           Target=TutorialShadeTarget.FindFriendPanel,
           UseArrow = true,
           TextsForGeneral = {"To find friends, connect to \nFacebook or enter their game ID."}
        };

        /// <summary>
        /// Text only, with no exit event.
        /// </summary>
        public static TutorialShadeOptions PwfWindowEnd => new TutorialShadeOptions()
        {
           TextsForGeneral = {"You can also add random players \nin the end of normal races."}
        };
        
        /// <summary>
        /// Left-aligned, and ends on SideMenuWindow.ArenaClicked.
        /// </summary>
        public static TutorialShadeOptions ArenaButton => new TutorialShadeOptions()
        {
           Aligment = TutorialHero.Aligment.Left,
           ExitTrigger = ExitTriggerEnum.OnArenaClicked,
           Target = TutorialShadeTarget.ArenaButton,
           TextsForGeneral = {"Hey! You've unlocked the Arena! \nTap to check it out!"}
        };
        /// <summary>
        /// Text only, with three entries and no exit event.
        /// </summary>
        public static TutorialShadeOptions InsideArena => new TutorialShadeOptions()
        {
           TextsForGeneral = {"In the Arena you can win \namazing prizes..", "much greater than \nin a normal race.", "But to enter, you'll \nneed a ticket."}
        };
        
        /// <summary>
        /// Arrow at TicketShop, with no exit event.
        /// </summary>
        public static TutorialShadeOptions TicketShop => new TutorialShadeOptions()
        {
           Target = TutorialShadeTarget.TicketShop,
           UseArrow = true,
           TextsForGeneral = {"Here's a free ticket! You can later \nbuy more at the ticket store."}
        };
        
        /// <summary>
        /// Left-aligned, and ends on the same static Next click as StartRace.
        /// </summary>
        public static TutorialShadeOptions RaceArena => new TutorialShadeOptions()
        {
           Aligment = TutorialHero.Aligment.Left,
           ExitTrigger = ExitTriggerEnum.OnNextClicked,
           Target = TutorialShadeTarget.NextButton,
           TextsForGeneral = {"Now let's start your \nfirst Arena race!"}
        };

    }
}
