/*
 * Menu events, from button clicks to pop-ups and scene loads, kept in alphabetical order.
 */
namespace DeadlyRun.UI.States
{
    /// <summary>
    /// Trigger parameters of the menu Animator; each member's name is the parameter's name.
    /// </summary>
    public enum UiTrigger
    {
        AnimationIsOver,
        ArenaClicked,
        BackClicked,
        BoostersClicked,
        ChestClicked,
        CoinsBankClicked,
        CustomizeClicked,
        ExitClicked,
        GetDailyRewards,
        KeyClicked,
        LoadingComplete,
        LoadLevel,
        MenuSceneLoaded,
        NextClicked,
        OnFriendsClicked,
        OnLeaderboardsClicked,
        OnLevelSelectClicked,
        OnMessagesClicked,
        OutsideClick,
        QuestsClicked,
        RaceClicked,
        ShowCloseQuestPopUp,
        ShowExitPopUp,
        ShowGameModeHint,
        ShowLobbyDisconectedPopUp,
        ShowMessagePopUp,
        ShowNoAdsPopUp,
        ShowSettings,
        ShowUnlockSlotPopUp,
        SkipDailyRewards,
        StartRace,
        TeethBankClicked,
        TicketsBankClicked,
        TutorialLevelCalled,
        Unexit
    }
}
