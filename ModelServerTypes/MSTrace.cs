using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace ModelServerTypes
{
    /// <summary>
    /// Traces kept in the program's data directory.
    /// </summary>
    public static class MSTrace
    {
        /// <summary>
        /// The file in the data directory that Dbg2 adds to.
        /// </summary>
        public const string DownloadTraceFile = "download.trace";

        /// <summary>
        /// Adds one line for a job sent to a printer: the time, the job's type, materials, tips,
        /// layer height, box, estimates, the part IDs in it and the sacrificial-tower settings.
        /// Tracing never stops a download: a trace that cannot be written is skipped.
        /// </summary>
        public static void Dbg2(string dataDir, string machineType, string partMaterial, string partTip,
            string supportMaterial, string supportTip, double sliceHeight, double[,] boundingBox,
            double timeEstimate, double partVolume, double supportVolume, string partIDs,
            bool sacTower, double towerHeight, bool fullHeightTower)
        {
            var line = new StringBuilder();
            line.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            line.AppendFormat(CultureInfo.InvariantCulture, "\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}", machineType, partMaterial, partTip, supportMaterial, supportTip, sliceHeight);
            line.AppendFormat(CultureInfo.InvariantCulture, "\t{0} {1} {2} {3} {4} {5}", boundingBox[0, 0], boundingBox[0, 1], boundingBox[0, 2], boundingBox[1, 0], boundingBox[1, 1], boundingBox[1, 2]);
            line.AppendFormat(CultureInfo.InvariantCulture, "\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}", timeEstimate, partVolume, supportVolume, partIDs, sacTower, towerHeight, fullHeightTower);
            try
            {
                Directory.CreateDirectory(dataDir);
                File.AppendAllText(Path.Combine(dataDir, DownloadTraceFile), line.ToString() + Environment.NewLine);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(string.Format("MSTrace.Dbg2: trace not written, [{0}]", ex.Message));
            }
        }
    }
}
