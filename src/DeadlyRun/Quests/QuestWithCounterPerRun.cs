/*
 * A quest counts events within a single run. Subclasses call IncrementCounterAndCheck, and each
 * race end resets the counter. By default the quest completes as soon as one run reaches N. When
 * OnlyCheckOnFinish is true, only FinishRace checks the best run, topCounter, so failed runs never
 * count. Both counters are saved and restored through the serialization constructor and
 * GetObjectData.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;
using UnityEngine;



namespace DeadlyRun.Quests
{
    [Serializable]
    abstract class QuestWithCounterPerRun : Quest
    {
        /// <summary>
        /// Events in the current run; reset to zero at every race end.
        /// </summary>
        int counter = 0;

        /// <summary>
        /// Best single-run count so far.
        /// </summary>
        int topCounter = 0;

        public QuestWithCounterPerRun(int tier) : base(tier){}

        public QuestWithCounterPerRun(SerializationInfo info, StreamingContext context) : base(info, context) { 
            try
            {
                this.counter = info.GetInt32("counter");
                this.topCounter = info.GetInt32("topCounter");
            }
            catch (InvalidCastException)
            {
                this.counter = GetJvalue(info, "counter").Value<int>();
                this.topCounter = GetJvalue(info, "topCounter").Value<int>();
                
            }
        }

        public override string LeftToDoText
        {
            get { return ""; }
        }

        public override string LeftToDoValue
        {
            get { return ""; }
        }

        protected virtual bool OnlyCheckOnFinish
        {
            get { return false; }
        }

        protected void IncrementCounterAndCheck()
        {
            counter++;

            if (!OnlyCheckOnFinish)
            {
                if (counter >= N)
                {
                    topCounter = counter;
                    Complete();
                }
            }
        }

        /// <summary>
        /// In finish-only mode, a failed run is discarded without touching topCounter.
        /// </summary>
        public override void FailRace()
        {
            if (!OnlyCheckOnFinish)
            {
                topCounter = Mathf.Max(topCounter, counter);
            }

            counter = 0;
        }

        public override void FinishRace(int place)
        {
            // Example: with N 5, runs of 3 then 6 leave topCounter at 6, so the second finish
            // completes the quest.
            topCounter = Mathf.Max(topCounter, counter);
            counter = 0;

            if (OnlyCheckOnFinish)
            {
                if (topCounter >= N)
                {
                    Complete();
                }
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("counter", this.counter);
            info.AddValue("topCounter", this.topCounter);
        }
    }
}
