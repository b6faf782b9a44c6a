using DeadlyRun.Game.Players.Commands;
using DeadlyRun.Tutorial.Controllers;
using UnityEngine;

namespace DeadlyRun.UI.Controls
{
    /// <summary>
    /// The user's controls for the local player: a tap or Space jumps, Up (or W) jumps long, Left
    /// (or A) throws back. A tap is a short press: the jump's push ends on the next frame, while a
    /// long jump is pushed to its full force.
    /// </summary>
    public class InputHandler : CommandHandler
    {
        private bool jumpPressed;

        public override Command HandleInput()
        {
            // The jump tutorial holds the player by hiding its jump button: no input while it is hidden.
            if (JumpTutorialController.Instance && GameObject.Find("JumpButton/Button") == null)
            {
                return null;
            }
            if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
            {
                jumpPressed = true;
                return new JumpBeginCommand();
            }
            if (jumpPressed)
            {
                jumpPressed = false;
                return new JumpEndCommand();
            }
            if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
            {
                return new LongJumpCommand();
            }
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
            {
                return new ThrowBackCommand();
            }
            return null;
        }
    }
}
