/*
 * Adds one tutorial bot to the running race at spawnTransform and tags it with botId, so triggers
 * that search by Id can find it. It strips the bot's weapons and sets its speed, either as a fixed
 * multiplier or through a BotSpeedLimiter when a positive distance is given. The alreadyAdded flag
 * makes repeat starts return early, and those early returns skip End.
 */
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.BotController;
using DeadlyRun.UI.Game;
using JetBrains.Annotations;
using UnityEngine;
using Utils;

namespace DeadlyRun.Tutorial.Triggers
{
    public class BotsSpawnerTrigger : TutorialTrigger
    {
        [SerializeField] private float SpeedMultiplier = 1f;
        [SerializeField] private float SpeedMultiplierClosePlayer = 1f;
        /// <summary>
        /// Zero or below picks the fixed SpeedMultiplier path. Only a positive value adds a
        /// BotSpeedLimiter that also gets SpeedMultiplierClosePlayer and this distance.
        /// </summary>
        [SerializeField] private float requiredForSecondSpeedDistanceFromThePlayer = -1f;
        
        protected override bool timeScale => false;
        public Transform spawnTransform;

        private bool alreadyAdded = false;
        [SerializeField] private int botId;

        /// <summary>
        /// Editor gizmo: a wire cube of the object's lossy scale with a fixed two-unit X through
        /// its centre. It is blue with a line to spawnTransform when one is set, and red when none
        /// is.
        /// </summary>
        public void OnDrawGizmos()
        {
            if (spawnTransform)
            {
                Gizmos.color = Color.blue;
            }
            else
            {
                Gizmos.color = Color.red;
            }
            var size = gameObject.transform.lossyScale;
            Gizmos.DrawWireCube(transform.position, size);
            Gizmos.DrawLine(transform.position + new Vector3(-1, -1), transform.position + new Vector3(1, 1));
            Gizmos.DrawLine(transform.position + new Vector3(1, -1), transform.position + new Vector3(-1, 1));

            if (spawnTransform)
            {
                Gizmos.DrawLine(transform.position, spawnTransform.transform.position);
            }
        }

        protected override void StartTutorial()
        {
            if (alreadyAdded)
                return;

            alreadyAdded = true;

            var race = SingletonMonoBehaviour<GameSceneController>.Instance.Race;
            var ai = race.AddBotInMidGame(spawnTransform.position);
            var identificator = ai.gameObject.AddComponent<TutorialBotIdentificator>();
            identificator.Id = botId;
            // Both slots are None and the stack is emptied, so the bot starts unarmed until
            // something sets its weapons, as BotAttackTrigger does.
            ai.weapons = new Tuple<PlayerItemType, PlayerItemType>(PlayerItemType.None, PlayerItemType.None);
            ai.stackWeapons.Clear();

            if (requiredForSecondSpeedDistanceFromThePlayer > 0)
            {
                var speedLimiter = ai.gameObject.AddComponent<BotSpeedLimiter>();
                speedLimiter.Init(SpeedMultiplier, SpeedMultiplierClosePlayer, requiredForSecondSpeedDistanceFromThePlayer);
            }
            else
            {
                ai.SpeedMultiplier = SpeedMultiplier;
            }


            // On a fall the AI component is switched off; the handler ignores its argument.
            ai.OnFall += (b) => { ai.enabled = false; };


            ai.GetComponent<PlayerAnimator>().InitOrder(botId);
            End();
        }
    }
}
