/*
 * Names four booster types, picks one at random from the public list and maps each type to its
 * display name.
 */
using System.Collections.Generic;
using DeadlyRun.Core.Players.Boosters;
using DeadlyRun.Tools;

namespace DeadlyRun.Weapons
{
    public class Boostery
    {
        private readonly Dictionary<BoosterType, string> boosterNames = new Dictionary<BoosterType, string>()
        {
            [BoosterType.Speed] = "Speed Boost",
            [BoosterType.Acceleration] = "Acceleration Boost",
            [BoosterType.Jump] = "Jump Boost",
            [BoosterType.Cooldown] = "Weapon Cooldown Boost"
        };

        public readonly List<BoosterType> boosters = new List<BoosterType>()
        {
            BoosterType.Speed,
            BoosterType.Acceleration,
            BoosterType.Jump,
            BoosterType.Cooldown,
        };

        /// <summary>
        /// Calls RandomElement on every read rather than storing a pick.
        /// </summary>
        public BoosterType randomBooster => boosters.RandomElement();

        /// <summary>
        /// The indexer throws KeyNotFoundException for a type missing from the name table.
        /// </summary>
        public string GetBoosterName(BoosterType boosterType) {
            return boosterNames[boosterType];
        }

    }
}
