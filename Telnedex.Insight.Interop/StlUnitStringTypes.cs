namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// The units an STL was made in, as the engine names them.
    /// </summary>
    public enum StlUnitStringTypes
    {
        AutoDetect = 0,
        English = 1,
        Metric = 2,
    }
}
