/*
 * Gives each PlayerController found in the open scenes an animator order, counting 0, 1, 2 and so
 * on along the array FindObjectsOfType returns.
 */
using DeadlyRun.Game.Players;
using UnityEngine;

namespace DeadlyRun.Queue.Commands.Game
{
    public class SetAnimatorOrdersCommand : GameCommand
    {
        public override void Start()
        {
            PlayerController[] playerControllers = GameObject.FindObjectsOfType<PlayerController>();
            int index = 0;
            foreach (PlayerController p in playerControllers)
            {
                p.Animator.InitOrder(index++);
            }
        }
    }
}
