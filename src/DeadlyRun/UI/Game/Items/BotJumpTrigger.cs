/*
 * A level item that gives AI bots a randomized spring jump. It acts only on a PlayerAIController
 * that can jump and passes its per-bot probability roll. The bot receives force plus a random
 * offset, each axis bounded by error.
 */
using DeadlyRun.Configs;
using DeadlyRun.Core.Players;
using static DeadlyRun.Core.Players.Profile;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.BotController;
using DeadlyRun.Game.Players.Commands;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DeadlyRun.UI.Game.Items
{
    public class BotJumpTrigger : LevelItem
    {
        public Vector2 force;
        [SerializeField] private Vector2 error;

        public override void Interact(PlayerController player)
        {
            if (player is PlayerAIController)
            {
                if (player.CanJump)
                {
                    if (CanJump((player as PlayerAIController).BotNumber))
                    {
                        // Each axis gets a random sign times a value in [0,1]. With force (10,5)
                        // and error (2,1), x lands in 8..12 and y in 4..6.
                        var jumpForce = force
                                        + new Vector2(error.x * RandomSign * Random.value,
                                            error.y * RandomSign * Random.value);
                        player.HandleCommand(new SpringCommand(jumpForce));
                    }
                }
            
            }
        }

        float RandomSign
        {
            get
            {
                // Returns 1 or -1, each about half the time.
                return Random.value > .5f ? 1 : -1;
            }
        }
        
        /// <summary>
        /// The test uses &lt;=, so a probability of 1 always jumps, and 0 jumps only when
        /// Random.value is exactly 0.
        /// </summary>
        bool CanJump(int botNum)
        {

            // Bot numbers count from 1, so bot 1 reads BotJumpProbability_01 and bot n reads the n−1'th
            // param after it.
            return Random.value <= Profile.LocalPlayerValues.Get((PlayerParam)((int)PlayerParam.BotJumpProbability_01 + botNum - 1));
        }
    }
}
