using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Telnedex.Media3D
{
    public static class Visual3DHelper
    {
        /// <summary>
        /// The box around a visual and all of its children, in its parent's coordinates.
        /// </summary>
        public static Rect3D FindBounds(Visual3D visual)
        {
            Rect3D bounds = VisualTreeHelper.GetDescendantBounds(visual);
            Transform3D transform = (Transform3D)visual.GetValue(ModelVisual3D.TransformProperty);
            return transform == null || bounds.IsEmpty ? bounds : transform.TransformBounds(bounds);
        }
    }

    public static class ZoomHelper
    {
        /// <summary>
        /// Moves the camera along its look direction until the sphere around the bounds fills the
        /// narrower of the two fields of view of a view of the given size.
        /// </summary>
        public static void ZoomToFit(PerspectiveCamera camera, Rect3D bounds, double width, double height)
        {
            Vector3D direction = camera.LookDirection;
            direction.Normalize();
            Point3D center = new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2);
            double radius = new Vector3D(bounds.SizeX, bounds.SizeY, bounds.SizeZ).Length / 2;

            double halfHorizontal = camera.FieldOfView * Math.PI / 360;
            double halfVertical = Math.Atan(Math.Tan(halfHorizontal) * height / width);
            double distance = radius / Math.Sin(Math.Min(halfHorizontal, halfVertical));

            camera.Position = center - direction * distance;
            camera.LookDirection = direction * distance;
        }
    }
}
