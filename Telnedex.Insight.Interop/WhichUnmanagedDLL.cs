namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// The engine library a command runs in.
    /// </summary>
    public enum WhichUnmanagedDLL
    {
        Insight,
        Spdq,
        Admin,
    }
}
