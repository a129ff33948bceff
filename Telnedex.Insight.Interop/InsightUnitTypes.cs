namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// The measures that progress messages carry.
    /// </summary>
    public enum InsightUnitTypes
    {
        ProgressLengthUnits,
        ProgressVolumeUnits,
    }
}
