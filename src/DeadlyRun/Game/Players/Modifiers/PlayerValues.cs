using System;
using System.Collections.Generic;
using System.Linq;
using DeadlyRun.Configs;
using DeadlyRun.Core.Players;
using DeadlyRun.Core.Players.Boosters;
using DeadlyRun.Utils;

namespace DeadlyRun.Game.Players.Modifiers
{
    /// <summary>
    /// A player's parameters: the base values of RunTimeConfig, each scaled by the percent effects
    /// applied to it (two effects of +10% give 1.1 * 1.1).
    /// </summary>
    public class PlayerValues
    {
        private Dictionary<PlayerParam, float> multipliers = new Dictionary<PlayerParam, float>();

        public event Action ParametersChanged = () => { };
        public event Action<BoosterType> BoosterActivated = a => { };

        public float GetBase(PlayerParam parameter)
        {
            return GameGlobalMonoBehaviour<RunTimeConfig>.Instance.GetBasic(parameter);
        }

        public float Get(PlayerParam parameter)
        {
            float multiplier;
            return multipliers.TryGetValue(parameter, out multiplier) ? GetBase(parameter) * multiplier : GetBase(parameter);
        }

        public void ActivateEffect(Effect effect)
        {
            float multiplier;
            if (!multipliers.TryGetValue(effect.Parameter, out multiplier)) multiplier = 1f;
            multipliers[effect.Parameter] = multiplier * (1f + effect.Value / 100f);
            ParametersChanged();
        }

        public void ActivateBooster(Booster booster)
        {
            foreach (var effect in booster.GetEffects())
            {
                ActivateEffect(effect);
            }
            BoosterActivated(booster.Type);
        }

        /// <summary>
        /// Drops every effect, leaving the base values.
        /// </summary>
        public void CleanUp()
        {
            multipliers.Clear();
            ParametersChanged();
        }

        /// <summary>
        /// The effects as parameter number to multiplier, for the other copies of this player.
        /// </summary>
        public Dictionary<int, float> Serialize()
        {
            return multipliers.ToDictionary(pair => (int)pair.Key, pair => pair.Value);
        }

        public void SetFromSerialized(Dictionary<int, float> values)
        {
            multipliers = values.ToDictionary(pair => (PlayerParam)pair.Key, pair => pair.Value);
            ParametersChanged();
        }
    }
}
