/*
 * Serializable save record of tutorial progress and menu element states, reported as
 * SaveType.Tutorial through ISaveable. ForCloud builds a new TutorialSave for cloud use with
 * ZombieCreated forced to true and every other field passed through. The parameterless constructor
 * starts ShowCustomizeButton at Highlight and leaves the other fields at their defaults.
 */
using DeadlyRun.Core.Players.Saves;
using UnityEngine;

namespace DeadlyRun.Tutorial
{

    [System.Serializable]
    public class TutorialSave : ISaveable<TutorialSave>
    {
        public bool ZombieCreated;
        public bool TutorialCompleted;
        public bool ArenaTutorialShown;
        public bool PlayedAfterTutorial;
        public int MultiPlayed;
        public int ArenaPlayed;
        public bool ChestsTutorialShown;
        public bool practiceTutorialShown;
        public ShowElementType ShowQuestsButton;
        public ShowElementType ShowCustomizeButton;
        public ShowElementType ShowBoostersButton;
        public bool ShowBoostersInRace;
        public bool MayExitChestRoom;
        public int RacesDoneIncludingTutorial;
        public DailyRewardState DailyRewardState;
        /// <summary>
        /// Computed, so it is not a stored field.
        /// </summary>
        public SaveType Type => SaveType.Tutorial;

        /// <summary>
        /// Arguments follow the constructor's order, in which multiPlayed and arenaPlayed come
        /// after dailyRewardState. Swapping two int or bool arguments here would still compile.
        /// </summary>
        public ISaveable ForCloud()
        {
            return new TutorialSave(true, TutorialCompleted, ArenaTutorialShown, PlayedAfterTutorial, ShowQuestsButton, ShowCustomizeButton, ShowBoostersButton, ShowBoostersInRace, MayExitChestRoom, RacesDoneIncludingTutorial, DailyRewardState, MultiPlayed, ArenaPlayed, ChestsTutorialShown, practiceTutorialShown);
        }

        public TutorialSave()
        {
            ShowCustomizeButton = ShowElementType.Highlight;
        }

        /// <summary>
        /// Each parameter sets the field of the same name; only practiceTutorialShown needs this
        /// because the parameter shares its exact name.
        /// </summary>
        public TutorialSave(bool zombieCreated, bool tutorialCompleted, bool arenaTutorialShown, bool playedAfterTutorial, ShowElementType showQuestsButton, ShowElementType showCustomizeButton, ShowElementType showBoostersButton, bool showBoostersInRace, bool mayExitChestRoom, int racesDoneIncludingTutorial, DailyRewardState dailyRewardState, int multiPlayed, int arenaPlayed, bool chestsTutorialShown, bool practiceTutorialShown)
        {
            ZombieCreated = zombieCreated;
            TutorialCompleted = tutorialCompleted;
            ArenaTutorialShown = arenaTutorialShown;
            PlayedAfterTutorial = playedAfterTutorial;
            ShowQuestsButton = showQuestsButton;
            ShowCustomizeButton = showCustomizeButton;
            ShowBoostersButton = showBoostersButton;
            ShowBoostersInRace = showBoostersInRace;
            MayExitChestRoom = mayExitChestRoom;
            RacesDoneIncludingTutorial = racesDoneIncludingTutorial;
            DailyRewardState = dailyRewardState;
            ArenaPlayed = arenaPlayed;
            MultiPlayed = multiPlayed;
            ChestsTutorialShown = chestsTutorialShown;
            this.practiceTutorialShown = practiceTutorialShown;
        }

      

    }
}
