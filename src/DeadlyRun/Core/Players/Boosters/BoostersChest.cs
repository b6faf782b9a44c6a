/*
 * Holds a player's boosters as a list of (type, count) pairs, limited to Capacity distinct types,
 * with a cached total kept in step with every change. AddBooster and DecrementOrRemove update the
 * list, report the change through An, adjust the total and then raise Modified. Neither the total
 * nor the event is serialized, so OnDeserialized recounts the total from Boosters.
 */
#define ANALYTICS

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Analytics;
using UnityEngine;

namespace DeadlyRun.Core.Players.Boosters
{
    [Serializable]
    public class BoostersChest
    {
        [NonSerialized]
        private Action modified;
        /// <summary>
        /// Not serialized; counted again from Boosters after deserialization.
        /// </summary>
        [NonSerialized]
        private int totalBoostersCount;
        public event Action Modified
        {
            add { modified += value; }
            remove { modified -= value; }
        }

        /// <summary>
        /// AddBooster creates a pair only when the type has none, so each type appears once and
        /// Count is the number of distinct types held.
        /// </summary>
        public List<Tuple<BoosterType, int>> Boosters { get; private set; }
        public int Capacity { get; private set; }

        public bool HasAnyBoosters
        {
            get
            {
                return TotalBoostersCount > 0;
            }
        }

        public int TotalBoostersCount
        {
            get { return totalBoostersCount; }
            private set
            {
                // A negative total is clamped to zero and logged rather than stored.
                if (value < 0)
                {
                    Debug.LogWarning("Booster count is <0");
                    totalBoostersCount = 0;
                }
                else
                {
                    totalBoostersCount = value;
                }
            }
        }

        public BoostersChest(int capacity)
        {
            // An empty handler is subscribed so that modified() can be invoked without a null
            // check.
            Modified += () => { };
            Capacity = capacity;
            Boosters = new List<Tuple<BoosterType, int>>();
            TotalBoostersCount = 0;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            TotalBoostersCount = Boosters.Sum(pair => pair.Second);
        }

        public bool HasSpaceForBooster(BoosterType type)
        {
            // Capacity limits distinct types, not amounts: with capacity 3 and three types held, a
            // fourth type fails but more of a held type still fits.
            return Boosters.Count < Capacity || Boosters.Any(pair => pair.First == type);
        }

        public void AddBooster(BoosterType type, int number, CurrencyItemType source)
        {
            var existingPair = Boosters.FirstOrDefault(pair => pair.First == type);
            if (existingPair == null)
                Boosters.Add(new Tuple<BoosterType, int>(type, number));
            else
                existingPair.Second += number;
            An.GetBoosters(number, source, type);
            TotalBoostersCount += number;
            modified();
        }

        public void DecrementOrRemove(BoosterType boosterType, CurrencyItemType source)
        {
            var existingBooster = Boosters.FirstOrDefault(tuple => tuple.First == boosterType);
            // An unknown type returns silently, with no analytics call and no Modified event.
            if (existingBooster == null)
                return;
            // A count of 1 removes the pair, freeing its type slot; a count of 3 would become 2.
            if (existingBooster.Second == 1)
            {
                Boosters.Remove(existingBooster);
            }
            else
            {
                existingBooster.Second--;
            }
            An.SpendBoosters(1, source, boosterType);
            TotalBoostersCount--;
            modified();
        }

        public int GetBoosterAmounts(BoosterType booster)
        {
            var existingBooster = Boosters.FirstOrDefault(tuple => tuple.First == booster);
            if (existingBooster == null)
                return 0;
            return existingBooster.Second;
        }
    }

}
