/*
 * Two config enums: the clothing slots, and the keys of tunable player and game values.
 */
namespace DeadlyRun.Configs
{
    public enum ClothType
    {
        Hat,
        Top,
        Gloves,
        Pants,
        Shoes,
        Legs
    }

    /// <summary>
    /// A tunable player or game value, read through PlayerValues.
    /// </summary>
    public enum PlayerParam
    {
        Speed,
        Acceleration,
        Jump,
        LongJump,
        SlideDistance,
        RecoveryTime,
        RespawnTime,
        WeaponCooldownTime,
        AdditionalCoins,
        AdditionalXp,
        ImmortalityDuration,
        WingsDuration,
        UfoDuration,
        DiscoBallDuration,
        TobascoDuration,
        TobascoDistance,
        /// <summary>
        /// LegoWeapon, for one, reads this key as a percent through owner.Values.Get.
        /// </summary>
        LegoDeceleration,
        MissileDistance,
        LandMineRadius,
        BotJumpProbability_01,
        BotJumpProbability_02,
        BotJumpProbability_03
    }
}
