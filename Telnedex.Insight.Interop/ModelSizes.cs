namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// How the loaded model's size compares with the build envelope.
    /// </summary>
    public enum ModelSizes
    {
        Unknown = 0,
        Normal = 1,
        Oversized = 2,
    }
}
