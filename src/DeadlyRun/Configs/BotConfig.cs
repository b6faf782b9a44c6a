/*
 * Holds three bot jump probabilities and the JSON file name they belong to; the class itself has
 * no loading or lookup logic.
 */
using DeadlyRun.Configs;
using DeadlyRun.Game.Players.BotController;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

namespace DeadlyRun.Configs
{
    public class BotConfig
    {
        private static BotConfig instance;

        public const string FileName = "bots.json";
        public const string DROPBOX_LINK = "https://www.dropbox.com/s/example/botconfig.xml?dl=1";

        public float jumpOnProbability;
        public float jumpOverObstacleProbability;
        public float jumpOverPitProbability;
     
    }
}
