using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Globalization;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// This is a implementation of a subset of InsightCMB (part of the Insight API)
    /// which Noodles needs.
    /// </summary>
    class InsightCMB : IInsightCMB
    {
        #region IInsightCMB members

        /// <summary>
        /// Binding to Insight's AddCmb command
        /// </summary>
        /// <param name="CMBPath">Path to a CMB file</param>
        /// <param name="id">a numeric id that noodles creates on its own to identify this CMB in Noodles.</param>
        public void AddCmb(string CMBPath, uint id)
        {
            // The numeric id comes first, then the path, each wrapped in braces; backslashes
            // become forward slashes so the engine does not read them as escapes.
            InteropHelper.DoSpdqCommand(String.Format("AddCmb {{{0}}} {{{1}}}",
                id.ToString(CultureInfo.InvariantCulture),
                CMBPath.Replace("\\", "/"))   // http://www.eggheadcafe.com/software/aspnet/29191648/c-wrapping-around-net-css.aspx
                );
        }   // AddCmb #
        
        /// <summary>
        /// Binding to Insight's GetCmbInfo command
        /// </summary>
        /// <param name="CMBPath">Path to a CMB file</param>
        public void GetCmbInfo(string CMBPath, out string packString, out string comment, out PrinterTypes machineType,
                out string partMaterial, out string partTip, out string supportMaterial, out string supportTip,
                out string buildVersion, out string buildMode,
                out double sliceHeight, out int majorVersion, out int minorVersion,
                out double timeEstimate, out double partVolume, out double supportVolume,
                out double[,] boundingBox,
                out int numContour, out int[] contourCounts, out int numPts, out float[][,] contourPts, 
                out int numLayers, out int errCode)
        {
            // Turned out to be way easier to DIY in C# rather than via the API.
            // For what it's worth, we can use the C# COM library to read out CMB files, too.
            // http://support.microsoft.com/kb/303537

            IntPtr packStringPntr = IntPtr.Zero;
            // These capacities are the buffer sizes the native call can fill; longer strings in
            // the file are cut to fit.
            var commentSB = new StringBuilder(500);
            var machineTypeSB = new StringBuilder(100);
            var partMatSB = new StringBuilder(100);
            var partTipSB = new StringBuilder(100);
            var supportMatSB = new StringBuilder(100);
            var supportTipSB = new StringBuilder(100);
            var buildVersionSB = new StringBuilder(100);
            var buildModeSB = new StringBuilder(100);
            sliceHeight = 0;
            majorVersion = 0;  minorVersion = 0;
            timeEstimate = 0;  partVolume = 0;  supportVolume = 0;
            numContour = 0;  numPts = 0;  numLayers = 0;
            errCode = 0;
            IntPtr contourCountsPntr = IntPtr.Zero;
            IntPtr contourPtsPntr = IntPtr.Zero;
            // Two rows of three coordinates; the native call fills this array in place, so it is
            // not read back from args.
            boundingBox = new double[2,3];

            // The order of args must match GetCmbInfoDelegate exactly; by-ref outputs are read
            // back from their positions after the call.
            var args = new object[] { CMBPath, packStringPntr, commentSB, machineTypeSB, 
                partMatSB, partTipSB, supportMatSB, supportTipSB, 
                buildVersionSB, buildModeSB,
                null, null, null, 
                null, null, null, boundingBox, 
                null, null, null, null,
                null, null};
            InsightInvoker.Instance.Invoke ( new APIDelegates.GetCmbInfoDelegate(InsightInterop.getCmbInfo), args);

            packStringPntr  = (IntPtr)args[1];
            sliceHeight     = (double)args[10];   
            majorVersion    = (int)args[11];      
            minorVersion    = (int)args[12];      
            timeEstimate    = (double)args[13];   
            partVolume      = (double)args[14];   
            supportVolume   = (double)args[15];
            numContour      = (int)args[17];
            contourCountsPntr= (IntPtr)args[18];
            numPts          = (int)args[19];      
            contourPtsPntr  = (IntPtr)args[20];   
            numLayers       = (int)args[21];      
            errCode         = (int)args[22];

            // Each contour count gives how many points that contour holds; the counts should add
            // up to numPts.
            contourCounts = new int[numContour];
            Marshal.Copy(contourCountsPntr, contourCounts, 0, numContour);
            contourPts = new float[numContour][,];
            for (int i = 0; i < numContour; i++)
                contourPts[i] = new float[contourCounts[i], 2];

            // Points are packed as x,y pairs in contour order; for example counts 3 and 2 give
            // numPts 5 and ten floats, with contour 1 starting at index 6.
            float[] pts = new float[numPts*2];
            Marshal.Copy(contourPtsPntr, pts, 0, numPts*2);
            int idx = 0;
            for (int i = 0; i < numContour; i++) {
                for (int j = 0; j < contourCounts[i]; j++) {
                    contourPts[i][j, 0] = pts[idx];
                    contourPts[i][j, 1] = pts[idx+1];
                    idx += 2;
                }
            }

            // The BSTR is copied into a managed string before it is freed below; reading it after
            // FreeBSTR would use freed memory.
            packString = Marshal.PtrToStringBSTR(packStringPntr);
            comment = commentSB.ToString();
            machineType = EnumMapper<PrinterTypes>.FromString(machineTypeSB.ToString());
            partMaterial = partMatSB.ToString();
            partTip = partTipSB.ToString();
            supportMaterial = supportMatSB.ToString();
            supportTip = supportTipSB.ToString();
            buildVersion = buildVersionSB.ToString();
            buildMode = buildModeSB.ToString();

            // Critical clean up.  I didn't realize that the built-in interop routines handed these out; Sharp Develop warns that you should call the appropriate free calls.
            Marshal.FreeBSTR(packStringPntr);
            Marshal.FreeCoTaskMem(contourCountsPntr);
            Marshal.FreeCoTaskMem(contourPtsPntr);

            return;
        }   // GetCmbInfo #
        #endregion
    }
}
