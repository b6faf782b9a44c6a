/*
 * A quest counting first-place finishes: FinishRace ignores every other place, and on a win it
 * adds one, calls Update, then checks the target N.
 */
using System;
using System.Runtime.Serialization;

namespace DeadlyRun.Quests
{
    /// <summary>
    /// Counts races finished first.
    /// </summary>
    [Serializable]
    public class TakeFirstPlaceNTimes : QuestWithCounter
    {
        public override int[] TierValues
        {
            get { return new int[] { 1, 3, 5 }; }
        }

        public override string FullDescription
        {
            get { return "Take first place <color={1}>{0}</color> times"; }
        }

        public override void FinishRace(int place)
        {
            if (place != 1)
                return;

            counter++;
            // Update runs before Complete, so it sees the raised count even on the winning race
            // that completes the quest.
            Update();
            if (counter >= N)
                Complete();
        }

        public static Quest GetRandom(int tier) { return new TakeFirstPlaceNTimes(tier); }

        public TakeFirstPlaceNTimes(int tier) : base(tier) { }

        public TakeFirstPlaceNTimes(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
