using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telnedex.Jobs;
using Telnedex.Media3D;
using Telnedex.Parts.STLUtility;
using Telnedex.Units;

namespace Telnedex.Parts.STLPacking
{
    /// <summary>
    /// A packing session: STL parts placed into packs that fit one build envelope; each pack is
    /// printed as one job.
    /// </summary>
    public class PackedParts
    {
        public PackedParts(BuildEnvelope envelope, UnitSystems unitSystem)
        {
            Envelope = envelope;
            UnitSystem = unitSystem;
            Parts = new List<PartInPack>();
            PackList = new List<Pack>();
            PackViewList = new List<PackView3D>();
            PackViewInfo = new PackViewInfo(envelope, unitSystem);
            AddPack();
        }

        public BuildEnvelope Envelope { get; private set; }
        public UnitSystems UnitSystem { get; private set; }
        public List<PartInPack> Parts { get; private set; }
        public List<Pack> PackList { get; private set; }
        public List<PackView3D> PackViewList { get; private set; }
        public PackViewInfo PackViewInfo { get; private set; }

        /// <summary>
        /// Loads an STL, in the session's unit system, and places one copy in the first pack with
        /// room, or in a new pack.
        /// </summary>
        public PartInPack LoadPart(string filename)
        {
            var stlFile = new STLFile(filename);
            if (!stlFile.ValidSTLFile) throw new InvalidDataException(string.Format("{0} is not an STL file", filename));
            var part = new PartInPack(filename, stlFile, DisplayUnits.ScaleToInternal(DisplayUnitTypes.STLUnits, UnitSystem));
            if (!PackList.Any(p => p.Place(part, Envelope)) && !AddPack().Place(part, Envelope))
                throw new InvalidOperationException(string.Format("{0} does not fit in the build envelope", part.Name));
            Parts.Add(part);
            UpdateViews();
            return part;
        }

        /// <summary>
        /// Removes the part and its copies; packs left empty go, but the first one stays.
        /// </summary>
        public void UnloadPart(PartInPack part)
        {
            foreach (Pack pack in PackList) pack.PartCopies.RemoveAll(c => c.Part == part);
            Parts.Remove(part);
            for (int i = PackList.Count - 1; i > 0; i--)
            {
                if (PackList[i].PartCopies.Count > 0) continue;
                PackList.RemoveAt(i);
                PackViewList.RemoveAt(i);
            }
            UpdateViews();
        }

        /// <summary>
        /// Writes each pack's placed copies as one STL, and returns a job per pack, in pack order.
        /// </summary>
        public List<JobInfo> InitiatePrint()
        {
            if (Parts.Count == 0) throw new InvalidOperationException("There are no parts to print");
            string folder = Path.Combine(Path.GetTempPath(), "telnedex-packs", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var jobs = new List<JobInfo>();
            for (int i = 0; i < PackList.Count; i++)
            {
                string name = string.Format("{0}_{1}", Parts[0].Name, i + 1);
                string stl = Path.Combine(folder, name + ".stl");
                STLFile.Write(stl, PackList[i].PlacedTriangles());
                jobs.Add(new JobInfo { JobName = name, STLFilename = stl, CMBFilename = name + ".cmb", CMBFilenameActual = Path.Combine(folder, name + ".cmb") });
            }
            return jobs;
        }

        private Pack AddPack()
        {
            var pack = new Pack();
            PackList.Add(pack);
            PackViewList.Add(new PackView3D(Envelope.Width, Envelope.Depth, Envelope.Height));
            PackViewInfo.PackCount = PackList.Count;
            return pack;
        }

        private void UpdateViews()
        {
            PackViewInfo.PackCount = PackList.Count;
            for (int i = 0; i < PackList.Count; i++)
            {
                PackViewList[i].Boxes.Clear();
                foreach (Pack.PartCopy c in PackList[i].PartCopies)
                {
                    PartBounds b = c.Part.Bounds;
                    PackViewList[i].Boxes.Add(new[] { c.X, c.Y, 0, c.X + b.SizeX, c.Y + b.SizeY, b.SizeZ });
                }
            }
        }
    }
}
