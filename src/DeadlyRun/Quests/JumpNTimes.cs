/*
 * Each Jump adds one to counter and calls Complete once counter reaches N. FinishRace only calls
 * Update, whatever the place.
 */
using System;
using System.Runtime.Serialization;

namespace DeadlyRun.Quests
{
    /// <summary>
    /// Counts jumps over any number of races; the count is saved when a race ends.
    /// </summary>
    [Serializable]
    public class JumpNTimes : QuestWithCounter
    {
        public override int[] TierValues
        {
            get { return new int[] { 50, 100, 200 }; }
        }

        public override string FullDescription
        {
            get { return "Jump <color={1}>{0}</color> times"; }
        }

        public override void Jump()
        {
            // Every jump at or past N calls Complete again, not just the first.
            counter++;
            if (counter >= N)
                Complete();
        }

        public override void FinishRace(int place)
        {
            Update();
        }

        public static Quest GetRandom(int tier) { return new JumpNTimes(tier); }

        public JumpNTimes(int tier) : base(tier) { }

        /// <summary>
        /// Deserialization constructor, used when a saved quest is restored.
        /// </summary>
        public JumpNTimes(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
