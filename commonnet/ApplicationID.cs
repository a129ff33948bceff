namespace commonnet
{
    /// <summary>
    /// The product the program runs as; see DuluthUtil.GetApplicationID.
    /// </summary>
    public enum ApplicationID
    {
        Catalyst,
        CatalystEx,
        Designjet,
        SeniorBeachBuild
    }
}
