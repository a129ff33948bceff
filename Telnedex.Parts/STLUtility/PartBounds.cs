/*
 * Holds an axis-aligned box as six min/max values, given either directly or grown over every
 * corner of a list of nine-float triangles. The sizes are derived from the extremes, and Scaled
 * returns a new box rather than changing this one.
 */
using System;
using System.Collections.Generic;

namespace Telnedex.Parts.STLUtility
{
    /// <summary>
    /// The axis-aligned box around a set of points.
    /// </summary>
    public class PartBounds
    {
        public PartBounds(double minX, double minY, double minZ, double maxX, double maxY, double maxZ)
        {
            MinX = minX; MinY = minY; MinZ = minZ;
            MaxX = maxX; MaxY = maxY; MaxZ = maxZ;
        }

        /// <summary>
        /// Starts with each minimum at double.MaxValue and each maximum at double.MinValue, so the
        /// first corner replaces all six. With no triangles the box keeps these extremes.
        /// </summary>
        public PartBounds(IEnumerable<float[]> triangles)
            : this(double.MaxValue, double.MaxValue, double.MaxValue, double.MinValue, double.MinValue, double.MinValue)
        {
            foreach (float[] t in triangles)
            {
                // Steps through the nine floats three at a time, so i picks x of each corner and i
                // + 1, i + 2 its y and z.
                for (int i = 0; i < 9; i += 3)
                {
                    MinX = Math.Min(MinX, t[i]); MaxX = Math.Max(MaxX, t[i]);
                    MinY = Math.Min(MinY, t[i + 1]); MaxY = Math.Max(MaxY, t[i + 1]);
                    MinZ = Math.Min(MinZ, t[i + 2]); MaxZ = Math.Max(MaxZ, t[i + 2]);
                }
            }
        }

        public double MinX { get; private set; }
        public double MinY { get; private set; }
        public double MinZ { get; private set; }
        public double MaxX { get; private set; }
        public double MaxY { get; private set; }
        public double MaxZ { get; private set; }

        public double SizeX { get { return MaxX - MinX; } }
        public double SizeY { get { return MaxY - MinY; } }
        public double SizeZ { get { return MaxZ - MinZ; } }

        /// <summary>
        /// Multiplies all six values, so sizes scale too: a box from 1 to 3 in X, scaled by 2,
        /// spans 2 to 6 with SizeX 4.
        /// </summary>
        public PartBounds Scaled(double scale)
        {
            return new PartBounds(MinX * scale, MinY * scale, MinZ * scale, MaxX * scale, MaxY * scale, MaxZ * scale);
        }
    }
}
