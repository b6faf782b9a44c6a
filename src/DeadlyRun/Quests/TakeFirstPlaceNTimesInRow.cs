/*
 * Tracks a streak of first places: FinishRace adds one on a win and resets to zero on any other
 * place, and FailRace also resets. Update follows every change.
 */
using System;
using System.Runtime.Serialization;

namespace DeadlyRun.Quests
{
    /// <summary>
    /// Counts races finished first one after another; any other finish or a failed race starts
    /// the count again.
    /// </summary>
    [Serializable]
    public class TakeFirstPlaceNTimesInRow : QuestWithCounter
    {
        public override int[] TierValues
        {
            get { return new int[] { 2, 3, 4 }; }
        }

        public override string FullDescription
        {
            get { return "Take first place <color={1}>{0}</color> times in a row"; }
        }

        public override void FinishRace(int place)
        {
            // With N = 3, the places 1, 1, 2, 1 give the counts 1, 2, 0, 1, so the quest is not
            // complete yet.
            counter = place == 1 ? counter + 1 : 0;
            Update();
            if (counter >= N)
                Complete();
        }

        public override void FailRace()
        {
            // There is no Complete check here, since the count can only drop.
            counter = 0;
            Update();
        }

        public static Quest GetRandom(int tier) { return new TakeFirstPlaceNTimesInRow(tier); }

        public TakeFirstPlaceNTimesInRow(int tier) : base(tier) { }

        public TakeFirstPlaceNTimesInRow(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
