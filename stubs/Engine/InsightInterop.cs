// Stand-in for the entry points of the Insight engine library (see Engine.cs).
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Telnedex.Insight.Interop
{
    public static class InsightInterop
    {
        public delegate void InteropProgressHandler(int percentage, string message);

        public static int insightMain(int argc, string[] argv)
        {
            Engine.Insight.Start(argv);
            return 0;
        }

        public static void doInsightCmd(string cmd, StringBuilder result, int capacity)
        {
            Engine.Insight.Do(cmd, result, capacity);
        }

        public static void getInsightString(string name, StringBuilder result, int capacity)
        {
            Engine.Put(Engine.Insight[Engine.VarName(name)], result, capacity);
        }

        public static void insightExit()
        {
        }

        public static void SetInsightProgressCallback(InteropProgressHandler handler)
        {
            Engine.Insight.Progress = (p, m) => handler(p, m);
        }

        /// <summary>
        /// The header and outline of a CMB file, as the native call hands them out: the pack
        /// string as a BSTR, the contour counts and points in task memory.
        /// </summary>
        public static void getCmbInfo(string cmbPath, out IntPtr packString, StringBuilder comment,
            StringBuilder machineType, StringBuilder partMaterial, StringBuilder partTip,
            StringBuilder supportMaterial, StringBuilder supportTip, StringBuilder buildVersion, StringBuilder buildMode,
            out double sliceHeight, out int majorVersion, out int minorVersion,
            out double timeEstimate, out double partVolume, out double supportVolume,
            double[,] boundingBox,
            out int numContour, out IntPtr contourCounts, out int numPts, out IntPtr contourPts,
            out int numLayers, out int errCode)
        {
            // A file that cannot be read gives errCode 1 and empty values, as the native call does
            // not throw.
            CmbFile cmb;
            try { cmb = CmbFile.Read(cmbPath); errCode = 0; }
            catch (Exception) { cmb = new CmbFile { Version = 0, Increment = 0 }; errCode = 1; }
            packString = Marshal.StringToBSTR("{" + string.Join(" ", cmb.PackList) + "}");
            Engine.Put(cmb.Comment, comment, comment.Capacity);
            Engine.Put(cmb.MachineType, machineType, machineType.Capacity);
            Engine.Put(cmb.PartMaterial, partMaterial, partMaterial.Capacity);
            Engine.Put(cmb.PartTip, partTip, partTip.Capacity);
            Engine.Put(cmb.SupportMaterial, supportMaterial, supportMaterial.Capacity);
            Engine.Put(cmb.SupportTip, supportTip, supportTip.Capacity);
            Engine.Put(cmb.BuildVersion, buildVersion, buildVersion.Capacity);
            Engine.Put(cmb.BuildMode, buildMode, buildMode.Capacity);
            sliceHeight = cmb.SliceHeight;
            majorVersion = cmb.Version;
            minorVersion = cmb.Increment;
            timeEstimate = cmb.TimeEstimate;
            partVolume = cmb.PartVolume;
            supportVolume = cmb.SupportVolume;
            boundingBox[0, 0] = cmb.MinX; boundingBox[0, 1] = cmb.MinY; boundingBox[0, 2] = cmb.MinZ;
            boundingBox[1, 0] = cmb.MaxX; boundingBox[1, 1] = cmb.MaxY; boundingBox[1, 2] = cmb.MaxZ;
            // The outline is the footprint rectangle of the bounding box, one closed contour.
            float[] pts = { (float)cmb.MinX, (float)cmb.MinY, (float)cmb.MaxX, (float)cmb.MinY,
                            (float)cmb.MaxX, (float)cmb.MaxY, (float)cmb.MinX, (float)cmb.MaxY };
            numContour = 1;
            numPts = 4;
            contourCounts = Marshal.AllocCoTaskMem(sizeof(int));
            Marshal.Copy(new[] { numPts }, 0, contourCounts, 1);
            contourPts = Marshal.AllocCoTaskMem(sizeof(float) * pts.Length);
            Marshal.Copy(pts, 0, contourPts, pts.Length);
            numLayers = cmb.NumLayers;
        }
    }
}
