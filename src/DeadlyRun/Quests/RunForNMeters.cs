/*
 * A distance quest adds up horizontal movement across all runs, since nothing here resets the
 * counter. It completes once the total reaches the tier's target.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace DeadlyRun.Quests
{
    [Serializable]
    class RunForNMeters : Quest
    {
        float counter = 0;

        public RunForNMeters(int tier) : base(tier) {  }
		
		public RunForNMeters(SerializationInfo info, StreamingContext context) : base(info, context) { 
			try
            {
                this.counter = info.GetSingle("counter");
            }
            catch (InvalidCastException)
            {
                // The fallback reads the stored value as an int, so any fraction is dropped.
                this.counter = GetJvalue(info, "counter").Value<int>();
            }	
        }

        public override int[] TierValues
        {
            get { return new int[] { 500, 1000, 2000 }; }
        }

        public override string FullDescription
        {
            get { return "Run <color={1}>{0}</color> meters"; }
        }

        /// <summary>
        /// Rounds the remaining distance and clamps it at zero: with N 500 and 320.4 run, it shows
        /// 180.
        /// </summary>
        public override string LeftToDoValue
        {
            get
            {
                int v = Mathf.RoundToInt(N - counter);
                if (v < 0) v = 0;
                return v.ToString();
            }
        }

        public override void Move(Vector3 vector3)
        {
            if (IsCompleted) { return; }
            // Uses the absolute x, so movement in either direction counts.
            counter += Mathf.Abs(vector3.x);
            if (counter >= N)
                Complete();
        }

        public override void FinishRace(int place)
        {
            Update();
        }

        public static Quest GetRandom(int tier) { return new RunForNMeters(tier); }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("counter", this.counter);
        }
    }
}
