namespace DeadlyRun.Tutorial
{
    /// <summary>
    /// The menu controls a tutorial shade can highlight.
    /// </summary>
    public enum TutorialShadeTarget
    {
        None,
        PlayButton,
        WeaponsButton,
        StartWeapons,
        RerrolButton,
        NextButton,
        Cutomize,
        Quests,
        Boosters,
        Chest,
        ChestButton,
        ArenaButton,
        TicketShop,
        PwfButton,
        FindFriendPanel
    }
}
