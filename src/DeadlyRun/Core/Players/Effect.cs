/*
 * Pairs a player parameter with a percentage value and formats that value for display.
 */
using System;
using DeadlyRun.Configs;

namespace DeadlyRun.Core.Players
{
    [Serializable]
    public class Effect
    {
        public PlayerParam Parameter { get; set; }
        public float Value { get; set; }

        /// <summary>
        /// Positive values get an explicit plus sign: 5 gives "+5%", while -3 gives "-3%" and 0
        /// gives "0%".
        /// </summary>
        public string FormattedValue => Value > 0 ? $"+{Value}%" : $"{Value}%";

        public Effect(PlayerParam parameter, float value)
        {
            Parameter = parameter;
            Value = value;
        }
        
        public override string ToString()
        {
            return $"Parameter: {Parameter}, Value: {Value}";
        }
    }
}
