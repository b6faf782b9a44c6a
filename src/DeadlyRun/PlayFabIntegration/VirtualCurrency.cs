namespace DeadlyRun.PlayFabIntegration
{
    /// <summary>
    /// The title's virtual currencies: CoinZ and golden teeth.
    /// </summary>
    public enum VirtualCurrency
    {
        CZ,
        GT
    }
}
