using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Telnedex.Insight.Interop;
using Telnedex.Printers;
using Xunit;

// The engines are one per process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telnedex.Tests
{
    /// <summary>
    /// A scratch folder per test run, and printer stand-ins answering at loopback addresses.
    /// </summary>
    internal static class TestEnvironment
    {
        internal static readonly string Root = Path.Combine(Path.GetTempPath(), "telnedex-tests-" + Guid.NewGuid().ToString("N"));

        static TestEnvironment()
        {
            Directory.CreateDirectory(Root);
            // Mono's file dialog reopens the folder it was last in (kept in ~/.mono/mwf_config)
            // and hangs when that folder is gone, so each run starts without it.
            string dialogConfig = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono", "mwf_config");
            if (File.Exists(dialogConfig)) File.Delete(dialogConfig);
            Environment.SetEnvironmentVariable("TELNEDEX_PRINTERS", Path.Combine(Root, "printers"));
            // The engines take the product at their first use, whichever test class comes first.
            PrinterInfo.Initialize("TestProduct", "9.9");
        }

        internal static string NewFolder(string name)
        {
            string folder = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(folder);
            return folder;
        }

        internal static PrinterStandIn Printer(string address, string type = "hana", string serial = "S100", string name = "printer1")
        {
            return PrinterStandIn.Install(address, type, serial, name);
        }

        /// <summary>
        /// Writes a kona job named name into folder: a CMB whose box is width x depth x 2 in at
        /// (1, 1), as change leaves it.
        /// </summary>
        internal static string Job(string folder, string name, double width, double depth, Action<CmbFile> change = null)
        {
            var cmb = new CmbFile
            {
                MachineType = "kona", PartMaterial = "ABS", SupportMaterial = "SR10", PartTip = "T10", SupportTip = "T10",
                SliceHeight = 0.01, MinX = 1, MinY = 1, MinZ = 0, MaxX = 1 + width, MaxY = 1 + depth, MaxZ = 2,
                PartVolume = width * depth, SupportVolume = 1, TimeEstimate = 600 * width, NumLayers = 200,
                BuildVersion = "9.0.1234", Comment = "made by hand!!!!!" + name,
            };
            if (change != null) change(cmb);
            string path = Path.Combine(folder, name + ".cmb.gz");
            cmb.Write(path);
            return path;
        }

        // Corners of the box's 12 facets (bit 0 = x, 1 = y, 2 = z), counter-clockwise seen from
        // outside, two per face; each face's outward normal as axis and sign.
        internal static readonly int[] Corners = { 0, 2, 3, 0, 3, 1, 4, 5, 7, 4, 7, 6, 0, 1, 5, 0, 5, 4, 2, 6, 7, 2, 7, 3, 0, 4, 6, 0, 6, 2, 1, 3, 7, 1, 7, 5 };
        internal static readonly int[] Normals = { -3, 3, -2, 2, -1, 1 };

        /// <summary>
        /// Writes a box STL of the given size at the origin, ASCII or binary.
        /// </summary>
        internal static string Box(string path, double x, double y, double z, bool binary)
        {
            var facets = Enumerable.Range(0, 12).Select(f =>
                Enumerable.Range(0, 3).Select(k => Normals[f / 2] == (k + 1) ? 1f : Normals[f / 2] == -(k + 1) ? -1f : 0f)
                .Concat(Enumerable.Range(0, 9).Select(i => (Corners[3 * f + i / 3] >> (i % 3) & 1) == 0 ? 0f : (float)new[] { x, y, z }[i % 3]))
                .ToArray()).ToList();
            if (binary)
            {
                using (var w = new BinaryWriter(File.Create(path)))
                {
                    w.Write(new byte[80]);
                    w.Write(facets.Count);
                    foreach (float[] f in facets)
                    {
                        foreach (float v in f) w.Write(v);
                        w.Write((short)0);
                    }
                }
            }
            else
            {
                Func<float[], int, string> xyz = (f, at) => string.Join(" ", f.Skip(at).Take(3).Select(v => v.ToString(CultureInfo.InvariantCulture)));
                File.WriteAllLines(path, new[] { "solid box" }.Concat(facets.SelectMany(f => new[]
                {
                    "facet normal " + xyz(f, 0), "outer loop", "vertex " + xyz(f, 3), "vertex " + xyz(f, 6), "vertex " + xyz(f, 9), "endloop", "endfacet"
                })).Concat(new[] { "endsolid box" }));
            }
            return path;
        }
    }
}
