namespace DeadlyRun.UI.States
{
    /// <summary>
    /// Bool and int parameters of the menu Animator; each member's name is the parameter's name.
    /// </summary>
    public enum UiParam
    {
        AutoLoadNextLevel,
        BlockHudButtons,
        ForceToLobby,
        FriendsWeaponState,
        GameMode,
        HasNotRewardedQuests,
        InGame,
        InMenu,
        IsFirstDailyReward,
        IsRace,
        IsRandomLevel,
        IsTutorialRace,
        ModalWindowsEnabled,
        ModalWindowShown,
        NotYetRewardedForLevelup,
        OldFbAccountLoaded,
        PlayWithFriendsHost,
        PlayWithFriendsState,
        PopupShown,
        ReturnToLevelSelection,
        RewardForAdvertisingShow,
        WepaonTutorial,
        ZombieNotCreatedYet
    }
}
