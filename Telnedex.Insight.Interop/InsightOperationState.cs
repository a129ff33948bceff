namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// The state of one asynchronous operation.
    /// </summary>
    public enum InsightOperationState
    {
        NotStarted,
        InProgress,
        Canceled,
        Completed,
    }
}
