/*
 * The five kinds of booster; BoosterReward adds one kind to the chest.
 */
namespace DeadlyRun.Core.Players.Boosters
{
    public enum BoosterType
    {
        Speed,
        Acceleration,
        Jump,
        Cooldown,
        Immortality
    }
}
