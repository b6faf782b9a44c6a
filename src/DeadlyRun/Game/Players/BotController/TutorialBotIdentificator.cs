/*
 * Component holding an integer Id set on a bot object.
 */
using UnityEngine;

namespace DeadlyRun.Game.Players.BotController
{
    public class TutorialBotIdentificator : MonoBehaviour
    {
        public int Id;
    }
}
