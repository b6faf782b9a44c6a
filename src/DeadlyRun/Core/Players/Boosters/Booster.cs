/*
 * Models a booster as a type plus a list of effects on player parameters. Instances come only from
 * the static factories: CreateRandom picks one of the four types at random, and CreateByType maps
 * each type to one fixed Effect. Callers read the effects through GetEffects or the Effects list.
 */
using System.Collections.Generic;
using System.Linq;
using DeadlyRun.Configs;
using DeadlyRun.UI.Components;
using UnityEngine;

namespace DeadlyRun.Core.Players.Boosters
{
    public class Booster
    {
        public BoosterType Type { get; private set; }
        public List<Effect> Effects { get; private set; }

        /// <summary>
        /// The constructor is private, so only CreateByType creates instances; ToList copies the
        /// params array into a new list.
        /// </summary>
        private Booster(BoosterType type, params Effect[] effects)
        {
            Type = type;
            Effects = effects.ToList();
        }

        /// <summary>
        /// Yields the current list items lazily, so changing Effects while a caller iterates makes
        /// the list enumerator throw.
        /// </summary>
        public virtual IEnumerable<Effect> GetEffects()
        {
            foreach (var effect in Effects)
                yield return effect;
        }
        
        public static Booster CreateRandom()
        {
            // With int arguments Random.Range excludes the upper bound, so iType is 0 to 3, one
            // value for each case below.
            var iType = Random.Range(0, 4);
            switch (iType)
            {
                case 0:
                    return CreateByType(BoosterType.Speed);
                case 1:
                    return CreateByType(BoosterType.Acceleration);
                case 2:
                    return CreateByType(BoosterType.Jump);
                case 3:
                    return CreateByType(BoosterType.Cooldown);
                default:
                    return null;
            }
        }

        public static Booster CreateByType(BoosterType type)
        {
            switch (type)
            {
                case BoosterType.Speed:
                    return new Booster(type, new Effect( PlayerParam.Speed, 10));
                case BoosterType.Acceleration:
                    return new Booster(type, new Effect( PlayerParam.Acceleration, 10));
                case BoosterType.Jump:
                    return new Booster(type, new Effect( PlayerParam.Jump, 10));
                case BoosterType.Cooldown:
                    // Cooldown is the only type with a negative value: it lowers
                    // WeaponCooldownTime, while the others raise their parameter.
                    return new Booster(type, new Effect(PlayerParam.WeaponCooldownTime, -20));
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
