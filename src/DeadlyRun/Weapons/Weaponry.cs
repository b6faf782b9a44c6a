/*
 * Turns a level into a weapon slot count.
 */
using System.Collections.Generic;
using System.Linq;

namespace DeadlyRun.Weapons
{
    public class Weaponry
    {
        private readonly Dictionary<int, int> availableSlotsOnLevels = new Dictionary<int, int>()
        {
            [1] = 2,
            [4] = 3,
            [10] = 4
        };

        /// <summary>
        /// Level 5 matches thresholds 1 and 4, giving max(2, 3) = 3; any level below 1 matches
        /// none, and Max throws InvalidOperationException.
        /// </summary>
        public int GetAvailableSlosts(int level)
        {
            return availableSlotsOnLevels.Where(pair => pair.Key <= level).Max(pair => pair.Value);
        }
    }
}
