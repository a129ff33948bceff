namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Commands on the loaded STL.
    /// </summary>
    public interface IInsightSTL
    {
        void RotateSTL(RotationDirections direction, float degrees);
        string StlFitsInEnvelope();
    }
}
