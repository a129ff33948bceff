using System;

namespace Telnedex.Media3D
{
    /// <summary>
    /// Where a 3D view's camera stands and where it looks, in build coordinates (Z up).
    /// </summary>
    public class Viewpoint
    {
        public Viewpoint(double[] position, double[] lookDirection, double[] upDirection)
        {
            Position = position;
            LookDirection = lookDirection;
            UpDirection = upDirection;
        }

        public double[] Position { get; private set; }
        public double[] LookDirection { get; private set; }
        public double[] UpDirection { get; private set; }

        /// <summary>
        /// A camera in front of, to the right of and above a box standing at the origin, looking
        /// at the box's centre from twice the length of its diagonal.
        /// </summary>
        public static Viewpoint GetViewpointRelativeToBoundingBox(double width, double depth, double height)
        {
            double diagonal = Math.Sqrt(width * width + depth * depth + height * height);
            double[] center = { width / 2, depth / 2, height / 2 };
            double[] direction = { 1, -2, 1.5 };
            double length = Math.Sqrt(1 + 4 + 2.25);
            double[] position = new double[3];
            double[] look = new double[3];
            for (int i = 0; i < 3; i++)
            {
                position[i] = center[i] + direction[i] / length * 2 * diagonal;
                look[i] = center[i] - position[i];
            }
            return new Viewpoint(position, look, new double[] { 0, 0, 1 });
        }
    }
}
