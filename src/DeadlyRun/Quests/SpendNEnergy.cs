/*
 * A placeholder quest that completes itself both when created and when deserialized. It therefore
 * never tracks progress and only pays out its reward.
 */
using System;
using System.Runtime.Serialization;

namespace DeadlyRun.Quests
{
    [Serializable, Obsolete]
    public class SpendNEnergy : QuestWithCounter
    {
        public override string FullDescription
        {
            get
            {
                return "I'm not a real quest. Just giving you some money.";
            }
        }

        public override int[] TierValues
        {
            get { return new int[] { 5, 10, 15 }; }
        }

        public SpendNEnergy(int tier)
            : base(tier)
        {
            Complete();
        }

        public SpendNEnergy(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Complete();
        }
    }
}
