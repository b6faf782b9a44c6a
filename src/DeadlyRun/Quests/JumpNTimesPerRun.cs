/*
 * A per-race jump quest: Jump only calls IncrementCounterAndCheck from QuestWithCounterPerRun,
 * which does the counting and the completion check. The per-tier targets are 20, 30 and 40.
 */
using System;
using System.Runtime.Serialization;

namespace DeadlyRun.Quests
{
    /// <summary>
    /// Counts jumps within a single race.
    /// </summary>
    [Serializable]
    class JumpNTimesPerRun : QuestWithCounterPerRun
    {
        public override int[] TierValues
        {
            get { return new int[] { 20, 30, 40 }; }
        }

        public override string FullDescription
        {
            get { return "Jump <color={1}>{0}</color> times in one race"; }
        }

        public override void Jump()
        {
            IncrementCounterAndCheck();
        }

        public static Quest GetRandom(int tier) { return new JumpNTimesPerRun(tier); }

        public JumpNTimesPerRun(int tier) : base(tier) { }

        /// <summary>
        /// Restores a saved quest through the base class's serialization constructor.
        /// </summary>
        public JumpNTimesPerRun(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
