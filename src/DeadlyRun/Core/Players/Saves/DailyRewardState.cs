/*
 * Whether the next daily reward is the tutorial one or a normal one.
 */
namespace DeadlyRun.Core.Players.Saves
{
    public enum DailyRewardState
    {
        TutorialReward,
        NormalDaily
    }
}
