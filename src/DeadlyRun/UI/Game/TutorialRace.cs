/*
 * Tutorial race with a single player and no countdown. The player is always placed first in the
 * starting order. The start waits until the tutorial controller raises its flag.
 */
using System.Collections;
using System.Collections.Generic;
using DeadlyRun.Tutorial.Controllers;
using UnityEngine;

namespace DeadlyRun.UI.Game
{
    class TutorialRace : LocalRace
    {
        const int PlayersPlaceInTutorial = 1;
        protected override int PlayersCount => 1;
        protected override bool needStartCountdown => false;

        /// <summary>
        /// Left empty so the base behaviour of this hook does not run.
        /// </summary>
        protected override void OnStartedRace()
        {
        }

        /// <summary>
        /// Moves place 1 to the front. If the base queue were [2,1,3,4], it becomes [1,2,3,4].
        /// </summary>
        protected override List<int> CreateStartingPlacesQueue()
        {
            List<int> queue = base.CreateStartingPlacesQueue();
            queue.Remove(PlayersPlaceInTutorial);
            queue.Insert(0, PlayersPlaceInTutorial);
            return queue;
        }
        
        protected virtual int GetNextPlayerStartingPlace()
        {
            return PlayersPlaceInTutorial;
        }

        protected override IEnumerator PreStartCounter()
        {
            // Waits one frame, then starts the race without counting down.
            yield return null;
            StartRace();
        }
        protected override IEnumerator WaitRaceStartConditions()
        {
            // Polls once per frame until the tutorial allows the start.
            while (TutorialController.StartRace == false)
            {
                yield return null;
            }
            
            startTheRace = true;
        }

        /// <summary>
        /// Left empty so the base behaviour of this hook does not run.
        /// </summary>
        protected override void OnAfterSpawnAllowed()
        {
        }
    }
}
