/*
 * Lets player tuning parameters be changed while the game runs and keeps them in a local save.
 * ConfigSave wraps a PlayerParam-to-float dictionary, and its parameterless constructor seeds
 * defaults from AppConfig.GameConfig. RunTimeConfig loads that save in Init, answers GetBasic
 * lookups and writes a new ConfigSave after each UpdateParameter. ParameterSlider binds one slider
 * to one parameter, so every drag step is saved at once. The Use methods fire items on whichever
 * player or AI controller the scene search finds.
 */
using System;
using System.Collections.Generic;
using DeadlyRun.Core.Players;
using DeadlyRun.Core.Players.Models;
using DeadlyRun.Core.Players.Saves;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players.BotController;
using UnityEngine;
using DG.Tweening;
using DeadlyRun.Game.Players;
using DeadlyRun.UI;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine.UI;

namespace DeadlyRun.Configs
{
    [Serializable]
    public class ConfigSave : ISaveable<ConfigSave>
    {
        public SaveType Type
        {
            get { return SaveType.Config; }
        }

        /// <summary>
        /// Returns the same instance, so the cloud copy and the local copy are one object.
        /// </summary>
        public ISaveable ForCloud()
        {
            return this;
        }

        /// <summary>
        /// Only the constructors set this, but callers get the live dictionary and can still change
        /// its contents.
        /// </summary>
        public IDictionary<PlayerParam, float> Configs { get; private set; }

        public ConfigSave(IDictionary<PlayerParam, float> configs)
        {
            Configs = configs;
        }

        /// <summary>
        /// Default values for when nothing is saved yet; AdditionalXp and AdditionalCoins are not
        /// seeded, so GetBasic reads them as 0.
        /// </summary>
        public ConfigSave()
        {
            var gameConfig = AppConfig.GameConfig;
            Configs = new Dictionary<PlayerParam, float>
            {
                {PlayerParam.Speed, gameConfig.BasicPlayerRunSpeed},
                {PlayerParam.Jump, gameConfig.JumpForce},
                {PlayerParam.LongJump, gameConfig.LongJumpForce},
                {PlayerParam.WeaponCooldownTime, gameConfig.WeaponCooldownTime},
                {PlayerParam.RecoveryTime, gameConfig.RecoveryTime},
                {PlayerParam.RespawnTime, gameConfig.RespawnTime},
                {PlayerParam.Acceleration, gameConfig.BoosterSpeedModifier},
                {PlayerParam.WingsDuration, gameConfig.WingsDuration},
                {PlayerParam.TobascoDuration, gameConfig.TobascoDuration},
                {PlayerParam.TobascoDistance, gameConfig.TobascoFlameMaxDistance},
                {PlayerParam.UfoDuration, gameConfig.UfoDuration},
                {PlayerParam.LegoDeceleration, gameConfig.LegoSpeedDeceleration},
                {PlayerParam.ImmortalityDuration, gameConfig.ImmortalityDuration},
                {PlayerParam.SlideDistance, gameConfig.SlideDistance},
                {PlayerParam.MissileDistance, gameConfig.MissileDistance},
                {PlayerParam.LandMineRadius, gameConfig.LandMineRadius},
                {PlayerParam.DiscoBallDuration, gameConfig.DiscoBallDuration},
                {PlayerParam.BotJumpProbability_01, gameConfig.BotStrength[0]},
                {PlayerParam.BotJumpProbability_02, gameConfig.BotStrength[1]},
                {PlayerParam.BotJumpProbability_03, gameConfig.BotStrength[2]},
            };
        }

    }

    public static class PlayerParamsExtension
    {
        public static int Sign(this PlayerParam param)
        {
            // Only RecoveryTime and WeaponCooldownTime give -1; every other parameter gives 1.
            if (param == PlayerParam.RecoveryTime || param == PlayerParam.WeaponCooldownTime)
            {
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// Five parameters get fixed labels; any other falls back to the enum member name, so
        /// LandMineRadius shows as LandMineRadius.
        /// </summary>
        public static string Description(this PlayerParam param)
        {
            switch (param)
            {
                case PlayerParam.RecoveryTime:
                    return "Recovery";
                case PlayerParam.WeaponCooldownTime:
                    return "Cooldown";
                case PlayerParam.Acceleration:
                    return "Boost";
                case PlayerParam.AdditionalXp:
                    return "Bonus XP";
                case PlayerParam.AdditionalCoins:
                    return "Bonus CoinZ";
                default:
                    return param.ToString();
            }
        }
    }


    public class RunTimeConfig : GameGlobalMonoBehaviour<RunTimeConfig>
    {
        [SerializeField, EditorAssigned] GameObject panel;
        IDictionary<PlayerParam, float> configs = new Dictionary<PlayerParam, float>();

        protected override void Init()
        {
            // Key of the loaded pair is the ConfigSave; until this runs the field holds an empty
            // dictionary, so earlier lookups return 0.
            configs = SaveController.LoadLocal<ConfigSave>(SaveType.Config).Key.Configs;
        }

        public float GetBasic(PlayerParam parameter)
        {
            return configs.ContainsKey(parameter) ? configs[parameter] : 0;
        }

        public void UpdateParameter(PlayerParam parameter, float value)
        {
            // The indexer adds or overwrites, and the whole dictionary is saved on every call.
            configs[parameter] = value;
            Save();
        }

        public void SwitchPanel()
        {
            panel.SetActive(!panel.activeSelf);
        }
        
        private void Save()
        {
            SaveController.Save(new ConfigSave(configs));
        }

        public void UseDisco()
        {
            // Does nothing when no AI controller exists; with several, it acts on whichever one
            // Unity returns first.
            FindObjectOfType<PlayerAIController>()?.UseWeapon(PlayerItemType.DiscoBall);
        }

        public void UseUfo()
        {
            FindObjectOfType<PlayerAIController>()?.UseWeapon(PlayerItemType.Ufo);
        }

        public void UseRocket()
        {
            FindObjectOfType<PlayerAIController>()?.UseWeapon(PlayerItemType.Missile);
        }

        public void UseTobasko()
        {
            FindObjectOfType<PlayerController>()?.UseWeapon(PlayerItemType.Tobasco);
        }

        public void UseWings()
        {
            FindObjectOfType<PlayerController>()?.UseWeapon(PlayerItemType.AngelWings);
        }
    }

    public class ParameterSlider : MonoBehaviour
    {
        [SerializeField, EditorAssigned] Slider slider;
        [SerializeField, EditorAssigned] Text label;
        [SerializeField, EditorAssigned] Text value;
        [SerializeField, EditorAssigned] PlayerParam param;

        private void Start()
        {

            // The value is set before the listener is added, so the initial value does not trigger
            // OnValueChanged and an extra save.
            slider.value = RunTimeConfig.Instance.GetBasic(param);
            // Two decimals, so 12.5 shows as 12.50.
            value.text = $"{slider.value:F2}";
            slider.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(float arg)
        {
            value.text = $"{arg:F2}";
            RunTimeConfig.Instance.UpdateParameter(param, arg);
        }
    }
}
