/*
 * Collects brains picked up during a run and turns them into a timed speed boost. Add stores food
 * until the count reaches Capacity, which is one slot per entry of the configured BrainsDuration
 * table. EatAll sets the multiplier from the player's Acceleration value, schedules ResetStomach
 * after the duration for the current fill level, and empties the stomach. Events report fullness,
 * eating state and multiplier changes, while analytics counters track brains picked in total and
 * since the last boost.
 */
#define ANALYTICS

using System;
using System.Collections.Generic;
using Analytics;
using DeadlyRun.Configs;
using DeadlyRun.Core.Players;
using DeadlyRun.Game.Players.Modifiers;
using DeadlyRun.UI.Game.Items;
using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.Game.Players
{
    public class Stomach
    {
        public int Capacity { get; private set; }
        public event Action<int> FoodEaten = delegate { };
        public event Action<int> StomachFullnessChanged = delegate { };

        public event Action AbleToEat = delegate { };
        public event Action UnableToEat = delegate { };

        public event Action<float> MultiplierChanged = delegate { };

        private float multiplier = 1f;
        public float Multiplier
        {
            get { return multiplier; }
            private set
            {
                // Raises MultiplierChanged only when the value really changes, so setting 1 while
                // already at 1 is silent.
                if (multiplier != value)
                {
                    multiplier = value;
                    MultiplierChanged(value);
                }
            }
        }
        
        /// <summary>
        /// Must be assigned before EatAll, which reads the Acceleration parameter from it.
        /// </summary>
        public PlayerValues Values { get; set; }

        public int Count
        {
            get { return foodInside.Count; }
        }

        public float AddedPercentage { get; set; } = 0;

        private readonly List<Nutrition> foodInside = new List<Nutrition>();
        private int boostUsageTotal = 0;
        private int totalPickedBrains = 0;
        private int afterBoostPickedBrains = 0;

        public bool IsFull
        {
            get { return foodInside.Count == Capacity; }
        }
        
        public Stomach()
        {
            Capacity = AppConfig.GameConfig.BrainsDuration.Length;
        }

        public void Add(Nutrition nutrition, bool sendToAnalytics)
        {
            // Both counters rise even when the stomach is full and the brain is not stored.
            totalPickedBrains++;
            afterBoostPickedBrains++;
            if (sendToAnalytics)
            {
                An.GetBrains(totalPickedBrains, afterBoostPickedBrains);
            }

            if (IsFull)
            {
                return;
            }

            foodInside.Add(nutrition);
            StomachFullnessChanged(foodInside.Count);
        }

        public void EatAll(bool sendToAnalytics)
        {
            if (Count == 0)
            {
                return;
            }

            UnableToEat();
            Multiplier = Values.Get(PlayerParam.Acceleration);

            // The duration must be read here, before foodInside is cleared, because it indexes
            // BrainsDuration by Count - 1. For example, three brains use BrainsDuration[2]. The
            // early return above keeps the index from being -1.
            DOVirtual.DelayedCall(AccelerationDuration, ResetStomach, false);

            
            FoodEaten(foodInside.Count);
            
            // The count is captured before Clear empties the list.
            var multiplier = (BoostMultiplier)Count;
            foodInside.Clear();
            StomachFullnessChanged(0);

            if (sendToAnalytics)
            {
                var usageCount = ++boostUsageTotal;
                An.UseBoost(multiplier, usageCount);
            }

            // Restarts the since-last-boost count that Add reports.
            afterBoostPickedBrains = 0;
        }

        private float AccelerationDuration
        {
            get { return AppConfig.GameConfig.BrainsDuration[foodInside.Count - 1]; }
        }
        
        public void ResetStomach()
        {
            AbleToEat();
            Multiplier = 1;
            FoodEaten(0);
        }
    }
}
