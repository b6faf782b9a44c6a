/*
 * Enums passed to analytics events: where currency came from or went, race kinds, tutorial steps,
 * boost multipliers and what the player did in the customize window.
 */
namespace Analytics
{
    /// <summary>
    /// Where currency came from or went to, as the analytics events name it.
    /// </summary>
    public enum CurrencyItemType
    {
        /// <summary>
        /// None is the enum's zero default.
        /// </summary>
        None,
        Race,
        Arena,
        FriendsRace,
        Quest,
        Chest,
        PickUp,
        Event,
        Tutorial,
        WatchAd,
        InApp,
        Cheat,
        FromOldSave,
        BuyBoosters,
        BuyClothes,
        BuyKeys,
        BuyTickets,
        BuyWeaponSlot,
        Reroll
    }

    public enum RaceType
    {
        Tutorial,
        Multi,
        Arena,
        Friends
    }

    public enum TutorialPart
    {
        JumpLevel,
        JumperLevel,
        BoostLevel,
        WeaponLevel,
        BackToMenu,
        ZombieCreated,
        FirstDailyReward,
        PlayModeComplete,
        CustomizeComplet,
        BoostersComplete,
        ChestComplete,
        QuestsComplete,
        ArenaComplete,
        FriendsComplete,
        Replay
    }

    public enum BoostMultiplier
    {
        /// <summary>
        /// The underlying values are 1, 2 and 3, so a cast to int gives the number the name spells.
        /// </summary>
        One = 1,
        Two = 2,
        Three = 3
    }

    public enum CustomizeWindowAction
    {
        ClosedWithoutActions,
        FitClothes,
        BuyNFit
    }
}
