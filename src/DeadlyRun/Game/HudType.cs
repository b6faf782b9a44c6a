namespace DeadlyRun.Game
{
    /// <summary>
    /// The race scene's HUD panels: Main before the start and after the finish, Race while
    /// running, Boosters for the pre-race booster choice.
    /// </summary>
    public enum HudType
    {
        Main,
        Race,
        Boosters
    }
}
