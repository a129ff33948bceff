/*
 * Declares the engine operations on CMB files.
 */
namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Commands on CMB files.
    /// </summary>
    public interface IInsightCMB
    {
        void AddCmb(string CMBPath, uint id);
        /// <summary>
        /// Mirrors APIDelegates.GetCmbInfoDelegate with managed types: strings in place of
        /// StringBuilders, PrinterTypes for the machine type, and arrays where the delegate hands
        /// back pointers.
        /// </summary>
        void GetCmbInfo(string CMBPath, out string packString, out string comment, out PrinterTypes machineType,
                out string partMaterial, out string partTip, out string supportMaterial, out string supportTip,
                out string buildVersion, out string buildMode,
                out double sliceHeight, out int majorVersion, out int minorVersion,
                out double timeEstimate, out double partVolume, out double supportVolume,
                out double[,] boundingBox,
                out int numContour, out int[] contourCounts, out int numPts, out float[][,] contourPts,
                out int numLayers, out int errCode);
    }
}
