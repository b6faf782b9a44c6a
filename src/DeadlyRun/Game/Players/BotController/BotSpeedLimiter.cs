using DeadlyRun.UI.Game;
using UnityEngine;

namespace DeadlyRun.Game.Players.BotController
{
    /// <summary>
    /// Keeps a tutorial bot at one speed multiplier while it is within a distance of the user's
    /// player and at another farther away.
    /// </summary>
    public class BotSpeedLimiter : MonoBehaviour
    {
        private PlayerController bot;
        private float speedMultiplier;
        private float closeSpeedMultiplier;
        private float closeDistance;

        public void Init(float speedMultiplier, float closeSpeedMultiplier, float closeDistance)
        {
            bot = GetComponent<PlayerController>();
            this.speedMultiplier = speedMultiplier;
            this.closeSpeedMultiplier = closeSpeedMultiplier;
            this.closeDistance = closeDistance;
        }

        private void Update()
        {
            var player = GameSceneController.Instance.LocalPlayer;
            if (player == null)
            {
                return;
            }
            var close = Mathf.Abs(bot.transform.position.x - player.transform.position.x) <= closeDistance;
            bot.SpeedMultiplier = close ? closeSpeedMultiplier : speedMultiplier;
        }
    }
}
