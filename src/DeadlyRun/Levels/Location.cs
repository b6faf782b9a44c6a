namespace DeadlyRun.Levels
{
    /// <summary>
    /// The background setting of a track; each value names the scene loaded behind it.
    /// </summary>
    public enum Location
    {
        Cemetary
    }
}
