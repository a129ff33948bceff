/*
 * Loads an STL file's triangles as nine floats each, choosing the binary or the ASCII reader by
 * whether the byte length matches the binary layout. It computes the bounds only when parsing
 * produced at least one triangle. Write goes the other way, emitting a binary STL with a zero
 * header, the triangle count and a normal computed from each triangle's corners.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Telnedex.Parts.STLUtility
{
    /// <summary>
    /// The triangles of an STL file, ASCII or binary.
    /// </summary>
    public class STLFile
    {
        /// <summary>
        /// Reads the file; a missing file throws, a file that is not an STL leaves ValidSTLFile
        /// false.
        /// </summary>
        public STLFile(string filename)
        {
            Filename = filename;
            Triangles = new List<float[]>();
            byte[] data = File.ReadAllBytes(filename);
            try
            {
                // Binary layout is an 80-byte header, a 4-byte count, then 50 bytes per triangle;
                // a count of 2 needs exactly 84 + 100 = 184 bytes. 50L keeps the product in long
                // arithmetic.
                if (data.Length >= 84 && 84 + 50L * BitConverter.ToUInt32(data, 80) == data.Length)
                    ReadBinary(data);
                else
                    ReadAscii(Encoding.ASCII.GetString(data));
                // A file that parses but yields no triangles counts as not an STL.
                ValidSTLFile = Triangles.Count > 0;
            }
            catch (FormatException)
            {
                ValidSTLFile = false;
            }
            // Bounds stays null when the file is not valid.
            if (ValidSTLFile) Bounds = new PartBounds(Triangles);
        }

        public string Filename { get; private set; }
        public bool ValidSTLFile { get; private set; }

        /// <summary>
        /// Each triangle as x, y, z of its three corners.
        /// </summary>
        public List<float[]> Triangles { get; private set; }

        public int VertexCount
        {
            get { return Triangles.Count * 3; }
        }

        public PartBounds Bounds { get; private set; }

        private void ReadBinary(byte[] data)
        {
            uint count = BitConverter.ToUInt32(data, 80);
            for (int t = 0; t < count; t++)
            {
                var triangle = new float[9];
                // Each 50-byte record begins with a 12-byte normal, which is skipped, then nine
                // floats; for t = 1 the first x sits at 84 + 50 + 12 = 146.
                for (int i = 0; i < 9; i++) triangle[i] = BitConverter.ToSingle(data, 84 + t * 50 + 12 + i * 4);
                Triangles.Add(triangle);
            }
        }

        private void ReadAscii(string text)
        {
            // A null separator array splits on any whitespace, so line breaks and indentation are
            // both separators.
            string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Text not starting with "solid" adds no triangles, which leaves ValidSTLFile false.
            if (words.Length == 0 || words[0] != "solid") return;
            var corners = new List<float>();
            for (int i = 0; i < words.Length; i++)
            {
                if (words[i] != "vertex") continue;
                // A word after "vertex" that is not a number throws FormatException, which the
                // constructor turns into an invalid file.
                for (int k = 1; k <= 3; k++) corners.Add(float.Parse(words[i + k], CultureInfo.InvariantCulture));
                // Every three vertex lines close one triangle.
                if (corners.Count == 9)
                {
                    Triangles.Add(corners.ToArray());
                    corners.Clear();
                }
            }
        }

        /// <summary>
        /// Writes triangles as a binary STL.
        /// </summary>
        public static void Write(string filename, ICollection<float[]> triangles)
        {
            using (var writer = new BinaryWriter(File.Create(filename)))
            {
                writer.Write(new byte[80]);
                writer.Write((uint)triangles.Count);
                foreach (float[] t in triangles)
                {
                    float ux = t[3] - t[0], uy = t[4] - t[1], uz = t[5] - t[2];
                    float vx = t[6] - t[0], vy = t[7] - t[1], vz = t[8] - t[2];
                    // The normal is the cross product of the edges from the first corner to the
                    // second and to the third.
                    float nx = uy * vz - uz * vy, ny = uz * vx - ux * vz, nz = ux * vy - uy * vx;
                    float length = (float)Math.Sqrt(nx * nx + ny * ny + nz * nz);
                    // A degenerate triangle has zero length and is written with a zero normal
                    // rather than divided by zero.
                    if (length > 0) { nx /= length; ny /= length; nz /= length; }
                    writer.Write(nx); writer.Write(ny); writer.Write(nz);
                    foreach (float c in t) writer.Write(c);
                    writer.Write((ushort)0);
                }
            }
        }
    }
}
