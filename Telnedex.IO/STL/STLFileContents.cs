using System.IO;
using System.Windows.Media.Media3D;

namespace Telnedex.IO.STL
{
    /// <summary>
    /// Interface for helper for StlWriter to become more generic
    /// </summary>
    public abstract class STLFileContents
    {
        /// <summary>
        /// Mesh starts empty; the setter is private, so subclasses fill the mesh's collections
        /// rather than replace it.
        /// </summary>
        public STLFileContents()
        {
            Mesh = new MeshGeometry3D();
        }
        public STLFileContents(Point3DCollection points)
        {
            Mesh = new MeshGeometry3D();
            // The given collection is assigned, not copied, so later edits to it show up in Mesh.
            Mesh.Positions = points;
        }
        public MeshGeometry3D Mesh { get; private set; }

        public abstract void WriteFileContents(Stream stream);
    }
}
