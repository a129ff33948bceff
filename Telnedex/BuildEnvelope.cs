using System;
using System.Runtime.CompilerServices;

namespace Telnedex
{
    /// <summary>
    /// Printer build envelope dimensions. Used in CompareTo for jobs containing RP models.
    /// Since jobs can only contain models from a single printer, uses the printer's build
    /// envelope for sorting.
    /// </summary>
    public class BuildEnvelope : IEquatable<BuildEnvelope>, IComparable<BuildEnvelope>
    {
        public double Width { get; set; }
        public double Depth { get; set; }
        public double Height { get; set; }
        public double GutterX { get; set; }
        public double GutterY { get; set; }

        /// <summary>
        /// Creates the object and sets initial values.
        /// </summary>
        /// <param name="width">Width (x)in mm.</param>
        /// <param name="depth">Depth (y)in mm.</param>
        /// <param name="height">Height (z)in mm.</param>
        public BuildEnvelope(double width, double depth, double height, double gutterX, double gutterY)
        {
            Width = width;
            Depth = depth;
            Height = height;
            GutterX = gutterX;
            GutterY = gutterY;
        }

        /// <summary>
        /// Condition is predefined below.
        /// </summary>
        /// <param name="obj">Condition is predefined below.</param>
        /// <returns>Condition is predefined below.</returns>
        public override bool Equals(Object obj)
        {
            return this.Equals(obj as BuildEnvelope);
        }

        /// <summary>
        /// Condition is predefined below.
        /// </summary>
        /// <returns>Condition is predefined below.</returns>
        public override int GetHashCode()
        {
            return Width.GetHashCode() ^ Depth.GetHashCode() ^ Height.GetHashCode() ^GutterX.GetHashCode() ^ GutterY.GetHashCode();
        }

        public static bool operator ==(BuildEnvelope b1, BuildEnvelope b2)
        {
            if (Object.ReferenceEquals(b1, null))
            {
                if (!Object.ReferenceEquals(b2, null))
                {
                    return false;
                }
                return true;
            }

            return b1.Equals(b2);
        }

        public static bool operator !=(BuildEnvelope b1, BuildEnvelope b2)
        {
            return !(b1 == b2);
        }

        public static bool operator <(BuildEnvelope b1, BuildEnvelope b2)
        {
            if (Object.ReferenceEquals(b1, null))
            {
                return false;
            }

            if (b1.CompareTo(b2) >= 0)
            {
                return false;
            }

            return true;
        }

        public static bool operator >(BuildEnvelope b1, BuildEnvelope b2)
        {
            if (Object.ReferenceEquals(b1, null))
            {
                return false;
            }

            if (b1.CompareTo(b2) <= 0)
            {
                return false;
            }

            return true;
        }

        public static bool operator <=(BuildEnvelope b1, BuildEnvelope b2)
        {
            // CompareTo also gives 0 for unequal envelopes of the same volume and base area.
            if (b1 == b2 || (!Object.ReferenceEquals(b1, null) && b1.CompareTo(b2) <= 0))
            {
                return true;
            }

            return false;
        }

        public static bool operator >=(BuildEnvelope b1, BuildEnvelope b2)
        {
            if (b1 == b2 || (!Object.ReferenceEquals(b1, null) && b1.CompareTo(b2) >= 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Condition is predefined below.
        /// </summary>
        /// <param name="benv">Condition is predefined below.</param>
        /// <returns>Condition is predefined below.</returns>
        public bool Equals(BuildEnvelope benv)
        {
            if (Object.ReferenceEquals(benv, null))
            {
                return false;
            }

            return Width == benv.Width && Depth == benv.Depth && Height == benv.Height
                 && GutterX == benv.GutterX && GutterY == benv.GutterY;
        }


        /// <summary>
        /// Condition is predefined below for &lt; and &gt; operators.
        /// </summary>
        /// <param name="benv">Condition is predefined below.</param>
        /// <returns>Condition is predefined below.</returns>
        public int CompareTo(BuildEnvelope benv)
        {
            if (Object.ReferenceEquals(benv, null))
            {
                return 1;
            }

            if (this.Equals(benv))
            {
                return 0;
            }

            if (this.Volume() == benv.Volume())
            {
                if (this.BaseArea() == benv.BaseArea())
                {
                    return 0;
                }

                if (this.BaseArea() > benv.BaseArea())
                {
                    return 1;
                }

                return (-1);
            }
            else if (this.Volume() > benv.Volume())
            {
                return 1;
            }

            return (-1);
        }

        /// <summary>
        /// Build envelope base area.
        /// </summary>
        /// <returns>Build envelope base area.</returns>
        public double BaseArea()
        {
            return Width * Depth;
        }

        public override string ToString()
        {
            return String.Format("(width={0}, depth={1}, height={2})", Width,  Depth, Height);
        }

        /// <summary>
        /// Build envelope volume.
        /// </summary>
        /// <returns>Build envelope volume.</returns>
        public double Volume()
        {
            return this.BaseArea() * Height;
        }
    }


    public struct Size3D
    {
        double X, Y, Z;

        public Size3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Size3D(string xyzSize)
        {
            string[] parts = xyzSize.Split(' ');
            X = Double.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
            Y = Double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
            Z = Double.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
