/*
 * Holds tutorial progress counters and the tutorial state as public fields; GetDefoultSave returns
 * a new instance with zeroed counters and State at its enum default.
 */
using DeadlyRun.Tutorial;
using DeadlyRun.Utils;
using UnityEngine;

namespace DeadlyRun.Assets.Source.DeadlyRun.Tutorial
{
    class PlayFabTutorialSave
    {
        public int MultiPlayed;
        public int ArenaPlayed;
        public int RacesDoneIncludingTutorial;
        public PlayerTutorial.TutorialState State;

        public static PlayFabTutorialSave GetDefoultSave()
        {
            return new PlayFabTutorialSave();
        }
    }
}
