namespace DeadlyRun.Utils
{
    /// <summary>
    /// Execution queue priority: the lowest value is served first.
    /// </summary>
    public enum Priority
    {
        Normal
    }
}
