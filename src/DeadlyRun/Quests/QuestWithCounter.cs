/*
 * Adds a progress counter to a quest, saved and loaded next to the base tier and completion flag,
 * and shows the remaining progress as N minus the counter.
 */
using System.Runtime.Serialization;
using DeadlyRun.Game.Items.PlayerItems;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Utils;
using Random = UnityEngine.Random;

namespace DeadlyRun.Quests
{
    [System.Serializable]
    public abstract class QuestWithCounter : Quest
    {
        protected int counter;

        public QuestWithCounter(int tier) : base(tier)
        {
        }

        /// <summary>
        /// Runs after the base constructor has restored Tier and IsCompleted, then reads counter
        /// with the same plain-int-then-JValue fallback.
        /// </summary>
        public QuestWithCounter(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            try
            {
                this.counter = info.GetInt32("counter");
            }
            catch (System.InvalidCastException e)
            {
                this.counter = this.GetJvalue(info, "counter").Value<int>();
            }
            
        }

        public override string LeftToDoValue
        {
            // Example: N = 10 and counter = 3 gives "7".
            get { return (N - counter).ToString(); }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            
            info.AddValue("counter", this.counter);

        }
    }
}
