// Part of the engine stand-in (see Engine.cs): the packing commands. Spdq keeps the jobs on the
// tray (id -> file, footprint, turn and offset), the tray size and gutter; it answers fit and
// overlap queries from the jobs' footprints, merges a pack list into one CMB, writes the
// sacrificial tower and sends CMBs to printers. Insight answers which configurations a printer
// type allows. A footprint is the rectangle of the file's bounding box, turned about its centre.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Telnedex.Insight.Interop
{
    internal partial class Engine
    {
        /// <summary>
        /// Comment of the tower CMB that makeSacrificeCMB writes: the text shown follows the
        /// !!!!! marker, as in every job's comment.
        /// </summary>
        internal const string SacrificeComment = "!!!!!sacrificial tower";

        /// <summary>
        /// Side of the tower's square footprint, in inches.
        /// </summary>
        internal const double TowerSide = 0.5;

        private const double Tolerance = 1e-5;

        private class TrayJob
        {
            internal double MinX, MinY, MaxX, MaxY, Angle, X, Y;

            /// <summary>
            /// minX, minY, maxX, maxY of the rectangle turned by Angle about its centre and moved
            /// by (X, Y).
            /// </summary>
            internal double[] Footprint()
            {
                double[] box = Turned(MinX, MinY, MaxX, MaxY, Angle);
                double cx = (MinX + MaxX) / 2 + X, cy = (MinY + MaxY) / 2 + Y;
                return new[] { box[0] + cx, box[1] + cy, box[2] + cx, box[3] + cy };
            }
        }

        private readonly Dictionary<string, TrayJob> tray = new Dictionary<string, TrayJob>();
        private double trayWidth = 10.3, trayDepth = 10.3, gutter = 0.25;

        partial void InitPack()
        {
            switch (name)
            {
                case "Insight":
                    commands["isConfigurationAllowed"] = IsConfigurationAllowed;
                    break;
                case "Spdq":
                    commands["AddCmb"] = a =>
                    {
                        CmbFile cmb = ReadCmb(a[2]);
                        lock (tray) tray[a[1]] = new TrayJob { MinX = cmb.MinX, MinY = cmb.MinY, MaxX = cmb.MaxX, MaxY = cmb.MaxY };
                        return "";
                    };
                    commands["RemoveCmb"] = a => { lock (tray) tray.Remove(a[1]); return ""; };
                    commands["MoveCmb"] = a =>
                    {
                        TrayJob job = Job(a[1]);
                        job.X += Dbl(a[2]);
                        job.Y += Dbl(a[3]);
                        return "";
                    };
                    commands["RotateCmb"] = a => { Job(a[1]).Angle += Dbl(a[2]); return ""; };
                    commands["MoveEnvelopeOrigin"] = a =>
                    {
                        lock (tray)
                        {
                            foreach (TrayJob job in tray.Values)
                            {
                                job.X -= Dbl(a[1]);
                                job.Y -= Dbl(a[2]);
                            }
                        }
                        return "";
                    };
                    commands["SetGutter"] = a => { gutter = Dbl(a[1]); return ""; };
                    commands["SetEnvelopeSize"] = a => { trayWidth = Dbl(a[1]); trayDepth = Dbl(a[2]); return ""; };
                    commands["CmbFits"] = a => CmbFits(a[1]) ? "cmbPackSuccess" : "cmbPackFail";
                    commands["packCmbs"] = PackCmbs;
                    commands["areFilesIdentical"] = a =>
                        File.Exists(a[1]) && File.Exists(a[2]) && File.ReadAllBytes(a[1]).SequenceEqual(File.ReadAllBytes(a[2])) ? "true" : "false";
                    commands["tempFilename"] = a => TempFilename(a[1]);
                    break;
            }
        }

        #region tray

        private TrayJob Job(string id)
        {
            TrayJob job;
            lock (tray)
            {
                if (!tray.TryGetValue(id, out job)) Fail("no CMB " + id + " in the pack");
            }
            return job;
        }

        /// <summary>
        /// The job lies inside the tray and no other job comes within the gutter of it.
        /// </summary>
        private bool CmbFits(string id)
        {
            double[] box = Job(id).Footprint();
            if (box[0] < -Tolerance || box[1] < -Tolerance || box[2] > trayWidth + Tolerance || box[3] > trayDepth + Tolerance)
                return false;
            lock (tray) return !tray.Where(j => j.Key != id).Any(j => Overlap(box, j.Value.Footprint()));
        }

        private bool Overlap(double[] a, double[] b)
        {
            return a[0] < b[2] + gutter && b[0] < a[2] + gutter && a[1] < b[3] + gutter && b[1] < a[3] + gutter;
        }

        /// <summary>
        /// flags[k] becomes 1 when job ids[k] comes within the gutter of another of the listed
        /// jobs, else 0.
        /// </summary>
        internal void OverlapAll(int n, int[] ids, int[] flags)
        {
            double[][] boxes = ids.Take(n).Select(id => Job(id.ToString(CultureInfo.InvariantCulture)).Footprint()).ToArray();
            for (int k = 0; k < n; k++)
            {
                flags[k] = 0;
                for (int j = 0; j < n; j++)
                {
                    if (j != k && Overlap(boxes[k], boxes[j])) flags[k] = 1;
                }
            }
        }

        /// <summary>
        /// The box, relative to its centre, of the rectangle turned by angle degrees about that
        /// centre.
        /// </summary>
        private static double[] Turned(double minX, double minY, double maxX, double maxY, double angle)
        {
            double r = angle * Math.PI / 180, cos = Math.Cos(r), sin = Math.Sin(r);
            double hw = (maxX - minX) / 2, hh = (maxY - minY) / 2;
            double w = Math.Abs(hw * cos) + Math.Abs(hh * sin), h = Math.Abs(hw * sin) + Math.Abs(hh * cos);
            return new[] { -w, -h, w, h };
        }

        #endregion

        #region files

        private static CmbFile ReadCmb(string path)
        {
            try
            {
                return CmbFile.Read(path);
            }
            catch (Exception e)
            {
                FileFail(e.Message, path);
                return null;
            }
        }

        /// <summary>
        /// A path like the one given that no file has yet: a number is put before the extension
        /// (".cmb.gz" counts as one) while the name is taken.
        /// </summary>
        private static string TempFilename(string path)
        {
            path = path.Replace('\\', '/');
            string ext = path.EndsWith(".cmb.gz", StringComparison.OrdinalIgnoreCase) ? path.Substring(path.Length - 7) : Path.GetExtension(path);
            string stem = path.Substring(0, path.Length - ext.Length);
            string candidate = path;
            for (int n = 1; File.Exists(candidate); n++) candidate = stem + n.ToString(CultureInfo.InvariantCulture) + ext;
            return candidate;
        }

        #endregion

        #region merge

        /// <summary>
        /// packCmbs "list" "jobName" "comment" "ctrlCmbVer" "orderByMode" estimateOnly: each
        /// list line is "{path} footprintMinX footprintMinY angle shiftX shiftY"; a job is turned
        /// by angle about its box centre, which then lies at (shiftX, shiftY) from the footprint's
        /// corner. Times and volumes add up (times scaled by buildTimeEstFactor), the box is the
        /// union of the placed boxes, each from its footprint corner to its turned far corner.
        /// Estimate only sets cumulativeBuildTime, cmbModelAmount and cmbSupportAmount; otherwise
        /// the merged CMB is written at jobName, with the first job's materials, tips, layer
        /// height and build mode, the controller's version and the comment.
        /// </summary>
        private string PackCmbs(string[] a)
        {
            var jobs = new List<Tuple<CmbFile, double[], string>>();
            foreach (string line in File.ReadAllLines(a[1]).Where(l => l.Trim().Length > 0))
            {
                int close = line.LastIndexOf('}');
                string path = line.Substring(line.IndexOf('{') + 1, close - line.IndexOf('{') - 1);
                double[] place = line.Substring(close + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Dbl).ToArray();
                jobs.Add(Tuple.Create(ReadCmb(path), place, Path.GetFileName(path)));
            }
            if (jobs.Count == 0) return Fail("the pack list is empty");
            if (a[5] == "true") jobs = jobs.OrderBy(j => j.Item1.BuildMode, StringComparer.Ordinal).ToList();

            double minX = double.MaxValue, minY = double.MaxValue, minZ = double.MaxValue;
            double maxX = double.MinValue, maxY = double.MinValue, maxZ = double.MinValue;
            double time = 0, partVolume = 0, supportVolume = 0;
            int layers = 0;
            for (int i = 0; i < jobs.Count; i++)
            {
                CmbFile cmb = jobs[i].Item1;
                double[] p = jobs[i].Item2;
                double[] box = Turned(cmb.MinX, cmb.MinY, cmb.MaxX, cmb.MaxY, p[2]);
                double cx = p[0] + p[3], cy = p[1] + p[4];
                // The low corner is the footprint's, as the list gives it: the shift is a rounded
                // float, so the centre less the half size would miss it by that rounding.
                minX = Math.Min(minX, p[0]);
                minY = Math.Min(minY, p[1]);
                maxX = Math.Max(maxX, cx + box[2]);
                maxY = Math.Max(maxY, cy + box[3]);
                minZ = Math.Min(minZ, cmb.MinZ);
                maxZ = Math.Max(maxZ, cmb.MaxZ);
                time += cmb.TimeEstimate;
                partVolume += cmb.PartVolume;
                supportVolume += cmb.SupportVolume;
                layers = Math.Max(layers, cmb.NumLayers);
                if (!Report((i + 1) * 100 / jobs.Count, "Merging jobs")) return Fail("merge interrupted");
            }
            double factor;
            if (double.TryParse(this["buildTimeEstFactor"], NumberStyles.Float, CultureInfo.InvariantCulture, out factor)) time *= factor;

            if (a[6] == "true")
            {
                this["cumulativeBuildTime"] = Num(time);
                this["cmbModelAmount"] = Num(partVolume);
                this["cmbSupportAmount"] = Num(supportVolume);
                return "";
            }
            CmbFile first = jobs[0].Item1;
            string[] version = a[4].Split('.');
            int major, minor;
            var merged = new CmbFile
            {
                Version = int.TryParse(version[0], out major) ? major : first.Version,
                Increment = version.Length > 1 && int.TryParse(version[1], out minor) ? minor : first.Increment,
                SliceHeight = first.SliceHeight, PartVolume = partVolume, SupportVolume = supportVolume,
                PartMaterial = first.PartMaterial, SupportMaterial = first.SupportMaterial,
                PartTip = first.PartTip, SupportTip = first.SupportTip,
                MinX = minX, MinY = minY, MinZ = minZ, MaxX = maxX, MaxY = maxY, MaxZ = maxZ,
                NumLayers = layers, Comment = a[3], PackList = jobs.Select(j => j.Item3).ToList(),
                BuildVersion = first.BuildVersion, BuildMode = first.BuildMode, TimeEstimate = time,
                MachineType = this["modelerType"].Length > 0 ? this["modelerType"] : first.MachineType,
            };
            merged.Write(a[2]);
            return "";
        }

        /// <summary>
        /// Writes a sacrificial tower for the first job into the temp folder and puts its path in
        /// outPath: a square column of TowerSide whose top is the z of layer layers (the second
        /// layer at zSecondLayer, one layer height per layer after it), in the first job's
        /// printer type, materials, tips and version. Its time is the first job's time per cubic
        /// inch of model. The stand-in builds every tower the same way, so mode, zFirstLayer,
        /// zShrink and firstLayerBeadArea do not change it.
        /// </summary>
        internal void MakeTower(string firstJobPath, int layers, int mode, double sliceHeight, double zFirstLayer,
            double zSecondLayer, double zShrink, double firstLayerBeadArea, StringBuilder outPath)
        {
            CmbFile first = CmbFile.Read(firstJobPath);
            double height = zSecondLayer + (layers - 2) * sliceHeight;
            double volume = TowerSide * TowerSide * height;
            var tower = new CmbFile
            {
                Version = first.Version, Increment = first.Increment, SliceHeight = sliceHeight,
                PartVolume = volume, PartMaterial = first.PartMaterial, SupportMaterial = first.SupportMaterial,
                PartTip = first.PartTip, SupportTip = first.SupportTip, MaxX = TowerSide, MaxY = TowerSide, MaxZ = height,
                NumLayers = layers, Comment = SacrificeComment, BuildVersion = first.BuildVersion,
                MachineType = first.MachineType, BuildMode = first.BuildMode,
                TimeEstimate = first.PartVolume > 0 ? first.TimeEstimate * volume / first.PartVolume : 0,
            };
            string path = TempFilename(this["tempFileDir"] + "/sacrifice.cmb");
            tower.Write(path);
            Put(path, outPath, outPath.Capacity);
        }

        #endregion

        /// <summary>
        /// isConfigurationAllowed type partMaterial partTip supportMaterial supportTip sliceHeight:
        /// "model", "modtip", "support", "suptip" or "slice" for the first setting the type's
        /// profile does not offer (a type without such a list takes any), else "ok".
        /// </summary>
        private string IsConfigurationAllowed(string[] a)
        {
            string[] keys = { "modelMaterials", "modelTips", "supportMaterials", "supportTips" };
            string[] answers = { "model", "modtip", "support", "suptip" };
            for (int i = 0; i < keys.Length; i++)
            {
                string[] offered = Profiles.List(a[1], keys[i]);
                if (offered.Length > 0 && !offered.Contains(a[2 + i])) return answers[i];
            }
            string[] heights = Profiles.List(a[1], "sliceHeight.values");
            double height = Dbl(a[6].Replace(',', '.'));
            if (heights.Length > 0 && !heights.Any(h => Math.Abs(Dbl(h) - height) < 1e-4)) return "slice";
            return "ok";
        }
    }
}
