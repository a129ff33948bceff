namespace commonnet
{
    /// <summary>
    /// What the printer is doing, as far as sending it a job is concerned.
    /// </summary>
    public enum ModelerState
    {
        Idle,
        Disconnected,
        ConfigurationError,
        UpgradingBL
    }
}
