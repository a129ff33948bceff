using System.Collections.Generic;

namespace Telnedex.Media3D
{
    /// <summary>
    /// The 3D view of one pack: the build envelope and the boxes of the part copies placed in it.
    /// </summary>
    public class PackView3D
    {
        public PackView3D(double width, double depth, double height)
        {
            Width = width;
            Depth = depth;
            Height = height;
            Boxes = new List<double[]>();
        }

        public double Width { get; private set; }
        public double Depth { get; private set; }
        public double Height { get; private set; }

        /// <summary>
        /// One box a part copy: min X, Y, Z, then max X, Y, Z.
        /// </summary>
        public List<double[]> Boxes { get; private set; }
    }
}
