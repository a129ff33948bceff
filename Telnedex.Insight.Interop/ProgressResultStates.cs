namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// How the last progress-reporting command ended.
    /// </summary>
    public enum ProgressResultStates
    {
        Unknown = 0,
        Interrupted = 1,
        Failed = 2,
        OK = 3,
    }
}
