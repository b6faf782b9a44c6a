using System;
using System.Runtime.Serialization;

namespace DeadlyRun.Quests
{
    /// <summary>
    /// Counts jerks (the burst of speed from eating the gathered brains at once) over any number
    /// of races; the count is saved when a race ends.
    /// </summary>
    [Serializable]
    public class UseJerkNTimes : QuestWithCounter
    {
        public override int[] TierValues
        {
            get { return new int[] { 5, 10, 20 }; }
        }

        public override string FullDescription
        {
            get { return "Use jerk <color={1}>{0}</color> times"; }
        }

        public override void UseJerk()
        {
            counter++;
            if (counter >= N)
                Complete();
        }

        public override void FinishRace(int place)
        {
            Update();
        }

        public static Quest GetRandom(int tier) { return new UseJerkNTimes(tier); }

        public UseJerkNTimes(int tier) : base(tier) { }

        public UseJerkNTimes(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
