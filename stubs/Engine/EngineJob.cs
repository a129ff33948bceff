// Part of the engine stand-in (see Engine.cs): the job operations. Insight reads ASCII and binary
// STL files into a list of facets, rotates them, and "slices", "supports" and "toolpaths" the
// model only by counting layers and working out material volumes and build time from the mesh
// volume, its bounding box and the settings; the job is saved as a CMB header. Spdq and Admin
// hand files to the printer stand-in. Long commands report progress in a few slowed steps and
// stop at the first report after an interrupt.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Telnedex.Insight.Interop
{
    internal partial class Engine
    {
        /// <summary>
        /// Milliseconds between progress steps, so that a cancel can land while a command runs.
        /// </summary>
        private const int StepDelay = 5;

        private string scratchDir;
        private double[] mesh, loadedMesh;     // x y z of each facet's three corners, in inches
        private int layers;
        private bool supports, toolpath;

        partial void InitJob()
        {
            switch (name)
            {
                case "Insight": InitInsightJob(); break;
                case "Spdq":
                    commands["sendFileCMB"] = a => Send(a[1], a[2], "jobs",
                        a[4] + (a[2].EndsWith(".gz", StringComparison.OrdinalIgnoreCase) ? ".cmb.gz" : ".cmb"), "Sending file");
                    break;
                case "Admin":
                    commands["sendFile"] = a => Send(a[1], a[2], a[4], Path.GetFileName(a[2]), "Sending software");
                    commands["getConfigFiles"] = a => GetConfigFiles(a[1], a[2]);
                    break;
            }
        }

        private void InitInsightJob()
        {
            scratchDir = Path.Combine(Path.GetTempPath(), "telnedex-insight-" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(scratchDir);
            this["stlScale"] = "1";
            this["stlPath"] = "";
            this["modelSize"] = "Unknown";
            Drop(0);
            commands["fileOpenJob"] = a => Open(a[1]);
            commands["doSlice"] = a => Slice();
            commands["doSupports"] = a => Supports();
            commands["doToolpath"] = a => Toolpath();
            commands["saveToolpathFile"] = a => Save(a[1]);
            commands["slicesExist"] = a => layers > 0 ? "true" : "false";
            commands["supportsExist"] = a => supports ? "true" : "false";
            commands["toolpathsExist"] = a => toolpath ? "true" : "false";
            commands["showCmd"] = a => a[1] == "DL" ? Drop(0) : Fail("unknown show command " + a[1]);
            commands["removeSupports"] = a => Drop(1);
            commands["deleteToolpath"] = a => Drop(2);
            commands["fileDefaultJob"] = a =>
            {
                mesh = loadedMesh;
                if (mesh != null) SetSize();
                return Drop(0);
            };
            commands["fileCloseJob"] = a =>
            {
                mesh = loadedMesh = null;
                this["stlPath"] = "";
                this["modelSize"] = "Unknown";
                Drop(0);
                return "true";
            };
            commands["cleanupScratchFiles"] = a =>
            {
                foreach (string f in Directory.GetFiles(scratchDir)) File.Delete(f);
                return "";
            };
            Func<string[], string> setVar = commands["setVar"];
            commands["setVar"] = a =>
            {
                if (VarName(a[1]) == "stlUnits" && a.Length > 2) Units(a[2]);
                return setVar(a);
            };
            commands["rotateSTL"] = a => Rotate(a[1], Dbl(a[2]));
            commands["StlFitsInEnvelope"] = a =>
            {
                Model();
                double[] size = Size(), envelope = Envelope();
                return Fits(size, envelope) ? "ok" : string.Format(
                    "The model ({0} x {1} x {2} in) does not fit in the build envelope of {3} ({4} x {5} x {6} in).",
                    Num(size[0]), Num(size[1]), Num(size[2]), Profiles.Value(CurrentType, "name"),
                    Num(envelope[0]), Num(envelope[1]), Num(envelope[2]));
            };
        }

        #region steps

        /// <summary>
        /// Reports count steps, StepDelay apart. False, and progressResult "interrupted", as soon
        /// as a report finds the command interrupted; progressResult "ok" after the last step.
        /// </summary>
        private bool Steps(int count, Func<int, string> message)
        {
            for (int i = 1; i <= count; i++)
            {
                if (!Report(100 * i / count, message(i)))
                {
                    if (name == "Insight") this["progressResult"] = "interrupted";
                    return false;
                }
                Thread.Sleep(StepDelay);
            }
            if (name == "Insight") this["progressResult"] = "ok";
            return true;
        }

        /// <summary>
        /// Drops the job's results from a step on: 0 slices, 1 supports, 2 toolpath (each needs
        /// the ones before it). Without a toolpath there are no estimates.
        /// </summary>
        private string Drop(int step)
        {
            if (step <= 0) layers = 0;
            if (step <= 1) supports = false;
            toolpath = false;
            this["mainMatlVolume"] = this["altMatlVolume"] = this["estimatedTime"] = "-1";
            return "";
        }

        private void Model()
        {
            if (mesh == null) Fail("no STL file is loaded");
        }

        private double SliceHeight
        {
            get { return Dbl(this["sliceHeight"]); }
        }

        #endregion

        #region STL

        /// <summary>
        /// Loads an STL: the stl* variables, the units (AutoDetect takes millimetres when the
        /// numbers do not fit the current type's envelope as inches) and the model's size.
        /// </summary>
        private string Open(string path)
        {
            ClearInterrupt();
            if (!File.Exists(path)) return FileFail("couldn't open \"" + path + "\": no such file", path);
            byte[] data = File.ReadAllBytes(path);
            string comment;
            float[] normals;
            double[] corners = ReadStl(data, out comment, out normals);
            if (corners == null) return FileFail("\"" + path + "\" is not an STL file", path);
            if (!Steps(2, i => "Loading STL")) return "";

            int facets = corners.Length / 9, degenerate = 0, flipped = 0;
            var vertices = new Dictionary<Tuple<double, double, double>, int>();
            var edges = new Dictionary<long, int>();
            for (int f = 0; f < facets; f++)
            {
                var v = new int[3];
                for (int k = 0; k < 3; k++)
                {
                    var p = Tuple.Create(corners[9 * f + 3 * k], corners[9 * f + 3 * k + 1], corners[9 * f + 3 * k + 2]);
                    if (!vertices.TryGetValue(p, out v[k])) vertices[p] = v[k] = vertices.Count;
                }
                for (int k = 0; k < 3; k++)
                {
                    long key = ((long)Math.Min(v[k], v[(k + 1) % 3]) << 32) | (long)Math.Max(v[k], v[(k + 1) % 3]);
                    int n;
                    edges.TryGetValue(key, out n);
                    edges[key] = n + 1;
                }
                double[] normal = Normal(corners, f);
                if (normal.All(c => c == 0)) degenerate++;
                else if (normal[0] * normals[3 * f] + normal[1] * normals[3 * f + 1] + normal[2] * normals[3 * f + 2] < 0) flipped++;
            }

            double[] raw = Size(corners), envelope = Envelope();
            string units = this["defaultStlUnits"];
            if (units != "English" && units != "Metric") units = Fits(raw, envelope) ? "English" : "Metric";
            double scale = Dbl(this["stlScale"]) / (units == "Metric" ? 25.4 : 1);
            mesh = loadedMesh = corners.Select(c => c * scale).ToArray();

            this["stlPath"] = path;
            this["stlComment"] = comment;
            this["stlUnits"] = units;
            this["originalStlSize"] = string.Join(" ", raw.Select(Num));
            this["stlFacets"] = facets.ToString();
            this["stlFacetCount"] = (facets - degenerate).ToString();
            this["stlUniqueVertices"] = vertices.Count.ToString();
            this["stlUniqueEdges"] = edges.Count.ToString();
            this["stlFreeEdges"] = edges.Values.Count(n => n == 1).ToString();
            this["stlFlipNormal"] = flipped.ToString();
            this["stlVeryBadFacets"] = degenerate.ToString();
            this["stlBadFacets"] = (degenerate + flipped).ToString();
            foreach (string v in new[] { "stlAutoClose", "stlMerged", "stlOpenIsle", "stlSelfIntersect", "stlSmall" }) this[v] = "0";
            this["stlUseNormals"] = normals.Any(n => n != 0) ? "true" : "false";
            this["stlMemory"] = Num(data.Length / 1048576.0);
            Drop(0);
            SetSize();
            if (this["checkStlSize"] == "true" && this["modelSize"] == "Oversized")
            {
                string message = "STL model is oversized for " + Profiles.Value(CurrentType, "name");
                throw new EngineError(message, "ErrorMsg||" + message + "||fileOpenJob");
            }
            return "";
        }

        /// <summary>
        /// The corners of an STL file's facets (null when it is not an STL), its comment and the
        /// facet normals it states.
        /// </summary>
        private static double[] ReadStl(byte[] data, out string comment, out float[] normals)
        {
            var corners = new List<double>();
            var stated = new List<float>();
            comment = "";
            normals = null;
            if (data.Length >= 84 && 84 + 50L * BitConverter.ToUInt32(data, 80) == data.Length)
            {
                comment = Encoding.ASCII.GetString(data, 0, 80).Trim('\0', ' ');
                for (int at = 84; at < data.Length; at += 50)
                {
                    for (int k = 0; k < 3; k++) stated.Add(BitConverter.ToSingle(data, at + 4 * k));
                    for (int k = 3; k < 12; k++) corners.Add(BitConverter.ToSingle(data, at + 4 * k));
                }
            }
            else
            {
                string text = Encoding.ASCII.GetString(data);
                string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0] != "solid") return null;
                comment = text.TrimStart().Split('\n')[0].Trim().Substring(5).Trim();
                try
                {
                    for (int i = 0; i < words.Length; i++)
                    {
                        if (words[i] == "normal") for (int k = 1; k <= 3; k++) stated.Add((float)Dbl(words[i + k]));
                        if (words[i] == "vertex") for (int k = 1; k <= 3; k++) corners.Add(Dbl(words[i + k]));
                    }
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
                {
                    return null;
                }
            }
            normals = stated.ToArray();
            int facets = corners.Count / 9;
            return facets == 0 || corners.Count != 9 * facets || stated.Count != 3 * facets ? null : corners.ToArray();
        }

        /// <summary>
        /// The (unnormalised) normal of facet f by its corner order; zero for a degenerate facet.
        /// </summary>
        private static double[] Normal(double[] c, int f)
        {
            int a = 9 * f;
            double ux = c[a + 3] - c[a], uy = c[a + 4] - c[a + 1], uz = c[a + 5] - c[a + 2];
            double vx = c[a + 6] - c[a], vy = c[a + 7] - c[a + 1], vz = c[a + 8] - c[a + 2];
            return new[] { uy * vz - uz * vy, uz * vx - ux * vz, ux * vy - uy * vx };
        }

        /// <summary>
        /// Rotates the model about an axis ("+Z", "-X", ...); a multiple of 90 degrees is exact.
        /// </summary>
        private string Rotate(string axis, double degrees)
        {
            Model();
            int a = "XYZ".IndexOf(axis[1]), u = (a + 1) % 3, v = (a + 2) % 3;
            double turn = (axis[0] == '-' ? -degrees : degrees) / 90, cos, sin;
            if (turn == Math.Floor(turn))
            {
                int q = (int)(((turn % 4) + 4) % 4);
                cos = new[] { 1, 0, -1, 0 }[q];
                sin = new[] { 0, 1, 0, -1 }[q];
            }
            else
            {
                cos = Math.Cos(turn * Math.PI / 2);
                sin = Math.Sin(turn * Math.PI / 2);
            }
            var rotated = (double[])mesh.Clone();
            for (int i = 0; i < rotated.Length; i += 3)
            {
                rotated[i + u] = mesh[i + u] * cos - mesh[i + v] * sin;
                rotated[i + v] = mesh[i + u] * sin + mesh[i + v] * cos;
            }
            mesh = rotated;
            SetSize();
            return Drop(0);
        }

        /// <summary>
        /// New units for the loaded STL's numbers: the model is rescaled between inches and
        /// millimetres, and its slices, supports and toolpath are dropped.
        /// </summary>
        private void Units(string units)
        {
            string from = this["stlUnits"];
            if (mesh == null || from == units || (units != "English" && units != "Metric")) return;
            double factor = units == "Metric" ? 1 / 25.4 : 25.4;
            mesh = mesh.Select(c => c * factor).ToArray();
            loadedMesh = loadedMesh.Select(c => c * factor).ToArray();
            SetSize();
            Drop(0);
        }

        private void SetSize()
        {
            double[] size = Size();
            this["stlSize"] = string.Join(" ", size.Select(Num));
            this["modelSize"] = Fits(size, Envelope()) ? "Normal" : "Oversized";
        }

        private double[] Size(double[] corners = null)
        {
            corners = corners ?? mesh;
            return Enumerable.Range(0, 3).Select(k =>
            {
                IEnumerable<double> c = corners.Where((x, i) => i % 3 == k);
                return c.Max() - c.Min();
            }).ToArray();
        }

        private double[] Envelope()
        {
            return Profiles.List(CurrentType, "envelope").Select(Dbl).ToArray();
        }

        private static bool Fits(double[] size, double[] envelope)
        {
            return size.Zip(envelope, (s, e) => s <= e + 1e-9).All(fits => fits);
        }

        /// <summary>
        /// The volume the mesh encloses (sum of the signed tetrahedra of its facets).
        /// </summary>
        private double Volume()
        {
            double sum = 0;
            for (int a = 0; a < mesh.Length; a += 9)
                sum += mesh[a] * (mesh[a + 4] * mesh[a + 8] - mesh[a + 5] * mesh[a + 7])
                     - mesh[a + 1] * (mesh[a + 3] * mesh[a + 8] - mesh[a + 5] * mesh[a + 6])
                     + mesh[a + 2] * (mesh[a + 3] * mesh[a + 7] - mesh[a + 4] * mesh[a + 6]);
            return Math.Abs(sum / 6);
        }

        #endregion

        #region slices, supports, toolpath

        private string Slice()
        {
            Model();
            ClearInterrupt();
            Drop(0);
            double height = Size()[2], slice = SliceHeight;
            int steps = Math.Max(5, (int)Math.Ceiling(height * 10));     // a report every tenth of an inch
            if (!Steps(steps, i => "Slicing at@l" + Num(height * i / steps) + "@")) return "false";
            layers = Math.Max(1, (int)Math.Ceiling(height / slice - 1e-6));
            File.WriteAllLines(Path.Combine(scratchDir, "slices"), Enumerable.Range(1, layers).Select(i => Num(i * slice)));
            return "true";
        }

        private string Supports()
        {
            if (layers == 0) return Fail("the model is not sliced");
            ClearInterrupt();
            Drop(1);
            double height = Size()[2];
            if (!Steps(5, i => i == 1 ? "Detecting support bottoms" : "Supports at@l" + Num(height * (i - 1) / 4) + "@")) return "false";
            supports = true;
            return "true";
        }

        /// <summary>
        /// The toolpath's estimates: the model material is the mesh volume filled by the interior
        /// style; the support material fills the rest of the bounding box at the support style's
        /// density, over a base of four layers under the footprint; the time deposits both at a
        /// rate that grows with the slice height, adds a layer change per layer, and is scaled by
        /// the type's timeEstFactor.
        /// </summary>
        private string Toolpath()
        {
            if (layers == 0) return Fail("the model is not sliced");
            ClearInterrupt();
            Drop(2);
            double[] size = Size();
            if (!Steps(6, i => (i <= 2 ? "Finding interior@l" : "Create toolpath@l") + Num(size[2] * i / 6) + "@")) return "false";
            double slice = SliceHeight, part = Volume();
            double fill;
            switch (this["partInteriorStyle"])
            {
                case "sparse": fill = 0.5; break;
                case "semisparse": fill = 0.75; break;
                case "doublesparse": fill = 0.65; break;
                default: fill = 1; break;
            }
            double density = this["supportType"] == "sparse" ? 0.25 : this["supportType"] == "surround" ? 0.6 : 0.4;
            double model = part * fill;
            double support = supports ? size[0] * size[1] * (4 * slice + size[2] * density) - part * density : 0;
            double time = ((model + support) / (slice * 0.15) + layers * 8) * Dbl(Profiles.Value(CurrentType, "timeEstFactor"));
            toolpath = true;
            this["mainMatlVolume"] = Num(model);
            this["altMatlVolume"] = Num(support);
            this["estimatedTime"] = Num(Math.Round(time));
            return "true";
        }

        /// <summary>
        /// Writes the toolpath as a CMB: materials and tips are the type's first, the box sits on
        /// the tray, centred in the envelope when autoCenterToolpath is set.
        /// </summary>
        private string Save(string path)
        {
            if (!toolpath) return Fail("no toolpath to save");
            ClearInterrupt();
            double model = Dbl(this["mainMatlVolume"]), support = Dbl(this["altMatlVolume"]);
            if (!Steps(5, i => "Writing toolpath@v" + Num((model + support) * i / 5) + "@")) return "false";
            double[] size = Size(), envelope = Envelope();
            bool center = this["autoCenterToolpath"] == "true";
            double x = center ? (envelope[0] - size[0]) / 2 : 0, y = center ? (envelope[1] - size[1]) / 2 : 0;
            string type = CurrentType;
            new CmbFile
            {
                SliceHeight = SliceHeight, PartVolume = model, SupportVolume = support,
                PartMaterial = Profiles.List(type, "modelMaterials")[0], SupportMaterial = Profiles.List(type, "supportMaterials")[0],
                PartTip = Profiles.List(type, "modelTips")[0], SupportTip = Profiles.List(type, "supportTips")[0],
                MinX = x, MinY = y, MinZ = 0, MaxX = x + size[0], MaxY = y + size[1], MaxZ = size[2],
                NumLayers = layers, Comment = this["applicationName"] + "!!!!!" + this["userName"],
                BuildVersion = this["productVersion"], MachineType = type, TimeEstimate = Dbl(this["estimatedTime"]),
            }.Write(path);
            return "";
        }

        #endregion

        #region printers

        /// <summary>
        /// Sends a file to the printer at ip, into its folder kind; nothing is delivered when the
        /// send is interrupted.
        /// </summary>
        private string Send(string ip, string path, string kind, string fileName, string message)
        {
            PrinterStandIn printer = PrinterStandIn.At(ip);
            if (printer == null) return "error: no printer answers at " + ip;
            if (!File.Exists(path)) return "error: no such file " + path;
            int steps = (int)Math.Max(5, Math.Min(100, new FileInfo(path).Length / 4096));    // a report every 4 KB
            if (!Steps(steps, i => message + "@s" + (100 * i / steps) + "%@")) return "error: interrupted";
            printer.Receive(kind, path, fileName);
            return "";
        }

        private string GetConfigFiles(string modeler, string savePath)
        {
            PrinterStandIn printer = PrinterStandIn.Named(modeler);
            if (printer == null) return "error: no printer named " + modeler;
            string[] files = printer.Files("config");
            if (!Steps(Math.Max(1, files.Length), i => "Getting configuration files")) return "error: interrupted";
            Directory.CreateDirectory(savePath);
            foreach (string f in files) File.Copy(f, Path.Combine(savePath, Path.GetFileName(f)), true);
            return "";
        }

        #endregion
    }
}
