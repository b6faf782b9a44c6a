namespace DeadlyRun.Utils
{
    /// <summary>
    /// A global object that AppController keeps, and forgets on a soft reset.
    /// </summary>
    public interface ISingleton
    {
        void RemoveInstanceReference();
    }
}
