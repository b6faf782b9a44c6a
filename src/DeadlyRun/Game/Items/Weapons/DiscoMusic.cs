/*
 * Keeps a player dancing for a set time. Use registers the item on the player, sends a
 * DanceCommand, stores an absolute finish time and starts a global coroutine. The coroutine checks
 * the time every frame while this instance is still the player's active DiscoMusic. While the item
 * is active, ProcessCommand turns run and jump commands into dancing. AddTime pushes the deadline
 * back, and ForceFinish removes the item, ends headphones and resumes running. The disco image is
 * shown and hidden only for the local player.
 */
using System.Collections;
using DeadlyRun.Configs;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Commands;
using DeadlyRun.UI.Game;
using DG.Tweening;
using UnityEngine;
using Utils;

namespace DeadlyRun.Game.Items.Weapons
{
    class DiscoMusic : IPlayerItem
    {
        private PlayerController playerController;
        private Tween destroyingCall;
        private float finishTime;

        /// <summary>
        /// Use must have run first so playerController is set. finishTime is absolute game time, so
        /// a deadline of 20 plus AddTime(5) ends at 25.
        /// </summary>
        public void AddTime(float myTime)
        {
            finishTime += myTime;
            if (playerController.IsControlledByLocalPlayer)
            {
                // The image gets only the added seconds, which it uses as the sound length.
                GameSceneController.Instance.GameUi.DiscoBallImage?.Show(myTime);
            }
        }

        public PlayerItemType Type => PlayerItemType.DiscoMusic;

        public void ForceFinish(bool causedByFall)
        {
            if (causedByFall)
                return; // Ничего не делаем - правилами вечеринки не рекомендуется играть в нее будучи под действием гравитации

            // Removing the item first also ends the coroutine loop at its next check when the
            // finish comes from outside.
            playerController.RemoveActiveItem(this);
            // Any active headphones end together with the music, including ones given by the disco
            // ball.
            playerController.GetActiveItem(PlayerItemType.ProtectiveHeadphones)?.ForceFinish(false);
            playerController.HandleCommand(new RunCommand());
            if (playerController.IsControlledByLocalPlayer)
            {
                GameSceneController.Instance.GameUi.DiscoBallImage?.Hide();
            }
        }

        public void Use(PlayerController playerController)
        {
            this.playerController = playerController;

            playerController.AddActiveItem(this);
            playerController.HandleCommand(new DanceCommand(null));
            var time = playerController.Values.Get(PlayerParam.DiscoBallDuration);
            if (playerController.IsControlledByLocalPlayer)
            {
                GameSceneController.Instance.GameUi.DiscoBallImage?.Show(time);
            }
            finishTime = Time.time + time;
            Coroutiner.StartGlobalCoroutine(CheckIfShouldFinish());
        }

        IEnumerator CheckIfShouldFinish()
        {
            // The loop stops without finishing if the item was removed or replaced by another
            // DiscoMusic.
            while (playerController.GetActiveItem(Type) == this)
            {
                if (finishTime < Time.time)
                {
                    ForceFinish(false);
                    yield break;
                }

                yield return null;
            }
        }


        /// <summary>
        /// Run and jump commands are wrapped in a DanceCommand that keeps the original command.
        /// Every other command passes through unchanged.
        /// </summary>
        public Command ProcessCommand(Command command)
        {
            if (command is RunCommand || command is JumpBeginCommand || command is JumpEndCommand ||
                command is LongJumpCommand)
            {
                return new DanceCommand(command);
            }

            return command;
        }
    }
}
