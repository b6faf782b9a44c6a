namespace DeadlyRun.UI.Game.Items
{
    /// <summary>
    /// A platform's wall setting: Yes or No override the detected value, Auto keeps it.
    /// </summary>
    public enum WallStatus
    {
        Auto,
        Yes,
        No
    }
}
