/*
 * Declares the signatures through which the engine's native entry points are called.
 */
using System;
using System.Text;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// The shapes of the engine entry points that the invokers call.
    /// </summary>
    public static class APIDelegates
    {
        /// <summary>
        /// A C-style main: an argument count and the argument strings, returning an int.
        /// </summary>
        public delegate Int32 MainDelegate(Int32 argc, String[] argv);

        /// <summary>
        /// The callee writes its reply into result, and capacity passes the size of that buffer.
        /// </summary>
        public delegate void CommandResultDelegate(String cmd, StringBuilder result, Int32 capacity);

        /// <summary>
        /// Text comes back in caller-allocated StringBuilders, numbers come back through out
        /// parameters, and the pack string and contour data come back as raw pointers.
        /// </summary>
        public delegate void GetCmbInfoDelegate(String cmbPath, out IntPtr packString, StringBuilder comment,
            StringBuilder machineType, StringBuilder partMaterial, StringBuilder partTip,
            StringBuilder supportMaterial, StringBuilder supportTip, StringBuilder buildVersion, StringBuilder buildMode,
            out double sliceHeight, out int majorVersion, out int minorVersion,
            out double timeEstimate, out double partVolume, out double supportVolume,
            double[,] boundingBox,
            out int numContour, out IntPtr contourCounts, out int numPts, out IntPtr contourPts,
            out int numLayers, out int errCode);
    }
}
