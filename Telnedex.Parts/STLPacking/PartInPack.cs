using System.IO;
using Telnedex.Parts.STLUtility;

namespace Telnedex.Parts.STLPacking
{
    /// <summary>
    /// A part loaded into a packing session, from an STL file.
    /// </summary>
    public class PartInPack
    {
        public PartInPack(string filename, STLFile stlFile, double stlUnitScale)
        {
            Filename = filename;
            Name = Path.GetFileNameWithoutExtension(filename);
            PartSTLFile = stlFile;
            STLUnitScale = stlUnitScale;
            Scale = 1.0;
            NumCopies = 1;
        }

        public string Name { get; private set; }
        public string Filename { get; private set; }
        public STLFile PartSTLFile { get; private set; }

        /// <summary>
        /// From the STL's units to internal units (inches).
        /// </summary>
        public double STLUnitScale { get; private set; }

        /// <summary>
        /// The user's scale, on top of the unit scale.
        /// </summary>
        public double Scale { get; set; }

        public double OrientX { get; set; }
        public double OrientY { get; set; }
        public double OrientZ { get; set; }
        public int OrientationIndex { get; set; }
        public int NumCopies { get; set; }

        /// <summary>
        /// The part's box in internal units.
        /// </summary>
        public PartBounds Bounds
        {
            get { return PartSTLFile.Bounds.Scaled(Scale * STLUnitScale); }
        }
    }
}
