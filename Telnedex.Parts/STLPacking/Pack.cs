using System;
using System.Collections.Generic;
using System.Linq;
using Telnedex.Parts.STLUtility;

namespace Telnedex.Parts.STLPacking
{
    /// <summary>
    /// One build: part copies placed on the tray, each at the front-left corner of its box.
    /// </summary>
    public class Pack
    {
        public class PartCopy
        {
            public PartInPack Part;
            public double X, Y;
        }

        public Pack()
        {
            PartCopies = new List<PartCopy>();
        }

        public List<PartCopy> PartCopies { get; private set; }

        public List<string> PartNameList
        {
            get { return PartCopies.Select(c => c.Part.Name).Distinct().ToList(); }
        }

        public List<int> PartQuantityList
        {
            get { return PartNameList.Select(n => PartCopies.Count(c => c.Part.Name == n)).ToList(); }
        }

        /// <summary>
        /// Places a copy of the part at the first free spot, front to back and left to right,
        /// keeping the gutters between copies; false when it does not fit.
        /// </summary>
        public bool Place(PartInPack part, BuildEnvelope envelope)
        {
            PartBounds b = part.Bounds;
            var spots = new List<double[]> { new double[] { 0, 0 } };
            foreach (PartCopy c in PartCopies)
            {
                spots.Add(new[] { c.X + c.Part.Bounds.SizeX + envelope.GutterX, c.Y });
                spots.Add(new[] { c.X, c.Y + c.Part.Bounds.SizeY + envelope.GutterY });
            }
            foreach (double[] s in spots.OrderBy(s => s[1]).ThenBy(s => s[0]))
            {
                if (s[0] + b.SizeX > envelope.Width || s[1] + b.SizeY > envelope.Depth || b.SizeZ > envelope.Height) continue;
                bool free = PartCopies.All(c =>
                    s[0] >= c.X + c.Part.Bounds.SizeX + envelope.GutterX || c.X >= s[0] + b.SizeX + envelope.GutterX ||
                    s[1] >= c.Y + c.Part.Bounds.SizeY + envelope.GutterY || c.Y >= s[1] + b.SizeY + envelope.GutterY);
                if (free)
                {
                    PartCopies.Add(new PartCopy { Part = part, X = s[0], Y = s[1] });
                    return true;
                }
            }
            return false;
        }

        public void CalcTotalBounds(out double minX, out double maxX, out double minY, out double maxY, out double minZ, out double maxZ)
        {
            minX = minY = minZ = double.MaxValue;
            maxX = maxY = maxZ = double.MinValue;
            foreach (PartCopy c in PartCopies)
            {
                PartBounds b = c.Part.Bounds;
                minX = Math.Min(minX, c.X); maxX = Math.Max(maxX, c.X + b.SizeX);
                minY = Math.Min(minY, c.Y); maxY = Math.Max(maxY, c.Y + b.SizeY);
                minZ = Math.Min(minZ, 0); maxZ = Math.Max(maxZ, b.SizeZ);
            }
        }

        /// <summary>
        /// The placed copies' triangles in internal units, each copy moved to its spot and set
        /// on the tray.
        /// </summary>
        public List<float[]> PlacedTriangles()
        {
            var result = new List<float[]>();
            foreach (PartCopy c in PartCopies)
            {
                double scale = c.Part.Scale * c.Part.STLUnitScale;
                PartBounds b = c.Part.PartSTLFile.Bounds;
                double[] offset = { c.X - b.MinX * scale, c.Y - b.MinY * scale, -b.MinZ * scale };
                foreach (float[] t in c.Part.PartSTLFile.Triangles)
                {
                    var moved = new float[9];
                    for (int i = 0; i < 9; i++) moved[i] = (float)(t[i] * scale + offset[i % 3]);
                    result.Add(moved);
                }
            }
            return result;
        }
    }
}
