/*
 * Tuning values for movement, items and bots, kept as public fields under the file named by
 * FileName. ConfigSave's parameterless constructor copies most of them into a PlayerParam
 * dictionary, and the Balance field feeds the reward formulas in GameValues.
 */
using DeadlyRun.Utils;
using Newtonsoft.Json;
using UnityEngine;
using JsonConvert = Newtonsoft.Json.JsonConvert;

namespace DeadlyRun.Configs
{
    public sealed class GameConfig
    {
        public static readonly string FileName = "game.json";
        public float[] BrainsDuration;

        public float BasicPlayerRunSpeed;
        public float WeaponCooldownTime;
        public float BoosterRespawnTime;

		public float JumpForce;
		public float LongJumpForce;
        public float ImmortalityDuration;

		public float RespawnTime;
		public float RecoveryTime;
        public float BoosterSpeedModifier;

        public float MissileFlyingSpeed;
		public float MissileBackDistance;

        public float LegoDistance;
        public float LegoSpeedDeceleration;
        public float LegoWidth;
		public float LegoDensity;
    
        public float TobascoRotationSpeed;
        public float TobascoSpreadAngle;
        public float TobascoDuration;
        public float TobascoFlameMaxDistance;
    
        public float UfoDuration;
        public float WingsDuration;

        public Balance Balance;

        public float SlideDistance;
        public float MissileDistance;

        public float DiscoBallDuration;

        public float LandMineRadius;

        /// <summary>
        /// ConfigSave reads indexes 0, 1 and 2 as the three bot jump probabilities, so this array
        /// needs at least three entries or building a default save throws.
        /// </summary>
        public float[] BotStrength;
    }
}
