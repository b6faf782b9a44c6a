/*
 * Base for serializable quests: each quest has a tier that picks its target count N from the
 * subclass's TierValues, and the tier also sets its reward. Game code reports events through the
 * empty virtual hooks such as Jump or FinishRace, which subclasses override to track progress,
 * call Update to raise OnUpdated and call Complete to mark the quest done and raise Completed.
 * GetObjectData and the SerializationInfo constructor save and restore the tier and completion
 * flag. CreateRandomQuest builds one of eight quest kinds at random.
 */
using System;
using DeadlyRun.Configs;
using DeadlyRun.Data;
using DeadlyRun.Game.Items.PlayerItems;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Runtime.Serialization;

namespace DeadlyRun.Quests
{

    [Serializable]
    public abstract class Quest : ISerializable
    {
        /// <summary>
        /// Starts as an empty delegate so Complete can invoke it without a null check. Field
        /// initializers also run in the deserialization constructor, so it is non-null after
        /// loading too. It is not serialized, so handlers must be added again after a load.
        /// </summary>
        [NonSerialized] private Action<Quest> completedInternal = delegate { };
        public abstract int[] TierValues { get; }
        [UsedImplicitly]
        protected Quest(int tier)
        {
            Tier = tier;
        }



        public Quest()
        {

        }

        /// <summary>
        /// Reads plain ints and bools first; when the entries were stored as JValue objects the
        /// typed getters throw InvalidCastException, and the catch reads them as JValue instead.
        /// </summary>
        public Quest(SerializationInfo info, StreamingContext context)
        {
            try
            {
                this.Tier = info.GetInt32("Tier");
                this.IsCompleted = info.GetBoolean("IsCompleted");
            }
            
            // if saved with jvalues 
            catch (InvalidCastException e)
            {
                this.Tier = GetJvalue(info, "Tier").Value<int>();
                this.IsCompleted = GetJvalue(info, "IsCompleted").Value<bool>();
            }
        }

        /// <summary>
        /// Casts the stored object to JValue, so it only works for entries that were saved as
        /// JValue.
        /// </summary>
        protected JValue GetJvalue(SerializationInfo info, string name)
        {
            return (JValue) info.GetValue(name, typeof(JValue));
        }

        public int Reward
        {
            get { return GameValues.RewardForQuestTier(Tier); }
        }

        public virtual string FullDescription
        {
            get { return "Default quest description with param {0}"; }
        }

        public virtual string LeftToDoText
        {
            get { return "{0} left"; }
        }

        public virtual string LeftToDoValue
        {
            get { return N.ToString(); }
        }

        public virtual int N
        {
            // Tier is used as an index, so it must lie within TierValues or this throws; for
            // example TierValues {5, 10, 20} with tier 1 gives N = 10.
            get { return TierValues[Tier]; }
        }

        public virtual string SecondParam
        {
            get { return ""; }
        }

        public event Action OnUpdated;

        public int Tier { get; }

        public bool IsCompleted { get; private set; }

        protected void Update()
        {
            if (OnUpdated != null)
                OnUpdated();
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Stores the concrete type with its assembly so the quest can be rebuilt as the right
            // subclass when loaded.
            info.AddValue("$type", this.GetType().AssemblyQualifiedName);

            info.AddValue("Tier", this.Tier);
            info.AddValue("IsCompleted", this.IsCompleted);
        }

        /// <summary>
        /// Exposes the private delegate as an event, so subscribers can be added and removed while
        /// Complete still invokes the delegate directly.
        /// </summary>
        public event Action<Quest> Completed
        {
            add { completedInternal += value; }
            remove { completedInternal -= value; }
        }

        public virtual bool HasSameTypeAs(Quest quest)
        {
            return GetType() == quest.GetType();
        }

        public static Quest CreateRandomQuest(int tier)
        {
            // The integer overload excludes the upper bound, so values 0 to 7 map one to one onto
            // the cases below.
            var randomNum = Random.Range(0, 8);

            switch (randomNum)
            {
                case 0:
                    return UseWeaponNTimes.GetRandom(tier);
                case 1:
                    return TakeFirstPlaceNTimes.GetRandom(tier);
                case 2:
                    return TakeFirstPlaceNTimesInRow.GetRandom(tier);
                case 3:
                    return JumpNTimes.GetRandom(tier);
                case 4:
                    return UseNDifferentWeapons.GetRandom(tier);
                case 5:
                    return UseJerkNTimes.GetRandom(tier);
                case 6:
                    return RunForNMeters.GetRandom(tier);
                case 7:
                    return JumpNTimesPerRun.GetRandom(tier);
                default:
                    throw new Exception(string.Format("No quest with id {0}", randomNum));
            }
        }

        protected void Complete()
        {
            // The flag is set before the handlers run, so a Completed handler already sees
            // IsCompleted as true.
            IsCompleted = true;
            
            completedInternal(this);
        }

        /// <summary>
        /// The event hooks do nothing here; a quest overrides only the ones it counts, and all
        /// other events are ignored.
        /// </summary>
        public virtual void AddWeaponUsage(PlayerItemType itemType)
        {
        }

        public virtual void Jump()
        {
        }

        public virtual void StartRace()
        {
        }

        public virtual void FinishRace(int place)
        {
        }

        public virtual void FailRace()
        {
        }

        public virtual void Fall(bool isObstacle)
        {
        }

        public virtual void UseJerk()
        {
        }

        public virtual void Move(Vector3 vector3)
        {
        }

    }
}
