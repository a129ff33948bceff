using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using System.Diagnostics;

namespace Telnedex.Media3D
{
	/// <summary>
	/// Renders thumbnails through one shared, off-screen Viewport3D whose transforms, camera and
	/// geometry are overwritten on every call. Calls therefore run one at a time, on the thread
	/// that created the instance, since the WPF objects belong to that thread.
	/// </summary>
	public class PartThumbnailGenerator3D
    {
        /// <summary>
        /// Edge length of the cube the part is scaled and moved into. X spans 0..5, Z spans -5..0,
        /// and the part's lowest Y sits at 0.
        /// </summary>
        private const double viewCubeSize = 5.0;

        private PerspectiveCamera camera;
        private GeometryModel3D geom3D;
        private ModelVisual3D modelVis3D;

        private AxisAngleRotation3D rotAxisX;
        private RotateTransform3D rotTransX;
        private AxisAngleRotation3D rotAxisY;
        private RotateTransform3D rotTransY;
        private AxisAngleRotation3D rotAxisZ;
        private RotateTransform3D rotTransZ;
        private RotateTransform3D rotCoord;
        private ScaleTransform3D scalePart;
        private TranslateTransform3D transMoveToOrigin;
        private TranslateTransform3D transToCenter;

        /// <summary>
        /// The lights live in their own visual, separate from modelVis3D, so the bounds taken from
        /// modelVis3D cover only the part.
        /// </summary>
        private Viewport3D vp3D;                //Declarations of all the 3D variables...

        public PartThumbnailGenerator3D()
        {
            try
            {
                Initialize3DEnvironment();
            }
            catch (Exception exc)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("*** Exception in static PartThumbnailGenerator3D constructor - {0}", exc.ToString()));
                // A generator without its scene could only fail later, so the real error is passed on.
                throw;
            }
        }

        public BitmapSource GeneratePartThumbnail(MeshGeometry3D partMesh, double orientX, double orientY, double orientZ, double desiredResolution, bool transparentBackground)
        {
            RenderTargetBitmap rendTarget = null;

            // ZoomToFit moves the camera on each call, so it starts from the fixed pose again to
            // keep results independent of earlier calls.
            ResetCamera();

            geom3D.Geometry = partMesh;

            // The offsets take the mesh's own bounds, so the box's minimum corner moves to the
            // origin before any rotation.
            transMoveToOrigin.OffsetX = -1 * partMesh.Bounds.X;         //Translate to final position
            transMoveToOrigin.OffsetY = -1 * partMesh.Bounds.Y;
            transMoveToOrigin.OffsetZ = -1 * partMesh.Bounds.Z;

            rotAxisX.Angle = orientX;
            rotAxisY.Angle = orientY;                       //Set rotations to direct view                         
            rotAxisZ.Angle = orientZ;

            //Transform the part's bounds
            Rect3D boundTrans = transMoveToOrigin.TransformBounds(partMesh.Bounds);             //Move to origin
            // These bounds steps must follow the same order as the children of the
            // Transform3DGroup built in Initialize3DEnvironment (origin, coordinate, X, Z, Y,
            // scale, centre). If either order changes alone, the computed scale and offsets no
            // longer match what is drawn.
            boundTrans = rotCoord.TransformBounds(boundTrans);                                  //Rotate to proper on-screen orientation
            // TransformBounds returns the axis-aligned box around the rotated box. At angles that
            // are not multiples of 90 this box can be larger than the part, which shrinks the
            // fitted scale.
            boundTrans = rotTransX.TransformBounds(boundTrans);                                 //Rotate on X axis
            boundTrans = rotTransZ.TransformBounds(boundTrans);                                 //Rotate on Z axis
            boundTrans = rotTransY.TransformBounds(boundTrans);                                 //Rotate on Y axis

            //Transform from the original points
            Point3D[] partOrientedPoints = new Point3D[partMesh.Positions.Count];
            partMesh.Positions.CopyTo(partOrientedPoints, 0);

            transMoveToOrigin.Transform(partOrientedPoints);            //Move to origin
            rotCoord.Transform(partOrientedPoints);                     //Rotate to proper on-screen orientation
            rotTransX.Transform(partOrientedPoints);                    //Rotate on X axis
            rotTransZ.Transform(partOrientedPoints);                    //Rotate on Z axis
            rotTransY.Transform(partOrientedPoints);                    //Rotate on Y axis

            //Now calculate the scale amount in all dimensions to just fit in the view cube
            double maxScale = CalcMaxScale(boundTrans.SizeX, boundTrans.SizeY, boundTrans.SizeZ);

            // A uniform scale on all three axes keeps the part's proportions.
            scalePart.ScaleX = maxScale;
            scalePart.ScaleY = maxScale;
            scalePart.ScaleZ = maxScale;

            boundTrans = scalePart.TransformBounds(boundTrans);

            //Now calculate the delta changes required to place the part in the center of the cube
            double deltaX = (viewCubeSize - boundTrans.SizeX) / 2;
            // Zero sets the part's lowest Y on the cube floor, so it is not centred vertically.
            double deltaY = 0;
            // This centres the part in Z within -5..0. For example, SizeZ 3 gives deltaZ -4, so
            // the part spans -4..-1.
            double deltaZ = -viewCubeSize + (viewCubeSize - boundTrans.SizeZ) / 2;

            //Delta coordinates to move the part to the center of the plot cube
            transToCenter.OffsetX = deltaX - boundTrans.X;
            transToCenter.OffsetY = deltaY - boundTrans.Y;
            transToCenter.OffsetZ = deltaZ - boundTrans.Z;

            boundTrans = transToCenter.TransformBounds(boundTrans);

            //Set the viewport size to the desired dimensions.
            vp3D.Width = desiredResolution;
            vp3D.Height = desiredResolution;

            RenderOptions.SetBitmapScalingMode(vp3D, BitmapScalingMode.HighQuality);

            //Determine rendered overall model bounds (now all lights and parts are present, so no change when we actually add the part mesh in)
            Rect3D boundsTarget = Visual3DHelper.FindBounds(modelVis3D);
            if (boundsTarget.IsEmpty) throw new Exception("ThumbnailGenerator3D.GenerateThumbnail failed to find part boundaries");

            // The origin is kept and only the sizes grow, so the extra 0.5 of room is added on the
            // +X and +Z sides only.
            Rect3D boundsTargetExpanded = new Rect3D(new Point3D(boundsTarget.X, boundsTarget.Y, boundsTarget.Z), new Size3D(boundsTarget.SizeX + 0.5, boundsTarget.SizeY, boundsTarget.SizeZ + 0.5));

            //Get the camera zoomed to just fit the model (bounds expanded by 0.5 in the X and Z dimensions to leave some room...)
            ZoomHelper.ZoomToFit(camera, boundsTargetExpanded, vp3D.Width, vp3D.Height);

            //Need to do a 'fake measure/arrange' to force it to actually do a render even though it's not visible
            vp3D.Measure(new Size(desiredResolution, desiredResolution));
            vp3D.Arrange(new Rect(new Size(desiredResolution, desiredResolution)));
            vp3D.UpdateLayout();

            double renderOverscale = 2;
            // The bitmap has twice the pixels at twice 96 DPI, so its size in device-independent
            // units stays at desiredResolution. For example, 100 gives 200x200 pixels at 192 DPI,
            // since (72*2)*96/72 = 192.
            rendTarget = new RenderTargetBitmap((int)(renderOverscale * desiredResolution),
                                                       (int)(renderOverscale * desiredResolution),
                                                       (72 * renderOverscale) * 96 / 72,
                                                       (72 * renderOverscale) * 96 / 72,
                                                       PixelFormats.Pbgra32);


            //Add white background before rendering the part
            if (!transparentBackground)
            {
                DrawingVisual background = new DrawingVisual();
                DrawingContext bckgrCntxt = background.RenderOpen();
                bckgrCntxt.DrawRectangle(Brushes.White, null, new System.Windows.Rect(0, 0, rendTarget.Width, rendTarget.Height));
                bckgrCntxt.Close();

                // The background is drawn first, and the viewport is composited over it in the
                // same bitmap.
                rendTarget.Render(background);
            }

            try
            {
                System.Diagnostics.Trace.WriteLine("* B4 rendTarget.Render()");
                rendTarget.Render(vp3D);
                System.Diagnostics.Trace.WriteLine("* After rendTarget.Render()");
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine("*** Exception on Render call in GeneratePartThumbnail");
            }

            return rendTarget;
        }

        /// <summary>
        /// Renders one bitmap per index, using orientX[i], orientY[i] and orientZ[i] together.
        /// Empty arrays give an empty result.
        /// </summary>
        public BitmapSource[] GeneratePartThumbnailSet(MeshGeometry3D partMesh, double[] orientX, double[] orientY, double[] orientZ, double desiredResolution, bool transparentBackground)
        {
            if (orientX.Count() != orientY.Count() || orientX.Count() != orientZ.Count()) throw new Exception("Arrays of desired orientations must all be of the same length");
            RenderTargetBitmap rendTarget = null;


            // The orientation-independent steps (geometry, move to origin, coordinate rotation,
            // viewport size) run once, outside the loop.
            BitmapSource[] bitmapSet = new BitmapSource[orientX.Count()];

            geom3D.Geometry = partMesh;

            transMoveToOrigin.OffsetX = -1 * partMesh.Bounds.X;         //Translate to final position
            transMoveToOrigin.OffsetY = -1 * partMesh.Bounds.Y;
            transMoveToOrigin.OffsetZ = -1 * partMesh.Bounds.Z;

            //Transform the bounds and points
            Rect3D boundTrans = transMoveToOrigin.TransformBounds(partMesh.Bounds);     //Move to origin
            boundTrans = rotCoord.TransformBounds(boundTrans);                          //Rotate to proper on-screen orientation

            //Transform from the original points
            Point3D[] partOrientedPoints = new Point3D[partMesh.Positions.Count];
            partMesh.Positions.CopyTo(partOrientedPoints, 0);

            transMoveToOrigin.Transform(partOrientedPoints);            //Move to origin
            rotCoord.Transform(partOrientedPoints);                     //Rotate to proper on-screen orientation

            //Set the viewport size to the desired dimensions.
            vp3D.Width = desiredResolution;
            vp3D.Height = desiredResolution;

            RenderOptions.SetBitmapScalingMode(vp3D, BitmapScalingMode.HighQuality);

            //loop through the individual generations
            for (int itr = 0; itr < orientX.Count(); ++itr)
            {
                // ZoomToFit moves the camera, so each orientation starts from the fixed pose, as a
                // single thumbnail does.
                ResetCamera();
                rotAxisX.Angle = orientX[itr];
                rotAxisY.Angle = orientY[itr];               //Set rotations to direct view                         
                rotAxisZ.Angle = orientZ[itr];


                //Transform the bounds and points specific to this orientation
                Rect3D boundTransIndiv = rotTransX.TransformBounds(boundTrans);                 //Rotate on X axis
                boundTransIndiv = rotTransZ.TransformBounds(boundTransIndiv);                   //Rotate on Z axis
                boundTransIndiv = rotTransY.TransformBounds(boundTransIndiv);                   //Rotate on Y axis

                // Each orientation starts from a copy of the shared points, so rotations from one
                // pass do not add up in the next.
                Point3D[] partOrientedPointsIndiv = (Point3D[])partOrientedPoints.Clone();
                rotTransX.Transform(partOrientedPointsIndiv);                                   //Rotate on X axis
                rotTransZ.Transform(partOrientedPointsIndiv);                                   //Rotate on Z axis
                rotTransY.Transform(partOrientedPointsIndiv);                                   //Rotate on Y axis

                //Now calculate the scale amount in all dimensions to just fit in the view cube
                double maxScale = CalcMaxScale(boundTransIndiv.SizeX, boundTransIndiv.SizeY, boundTransIndiv.SizeZ);

                scalePart.ScaleX = maxScale;
                scalePart.ScaleY = maxScale;
                scalePart.ScaleZ = maxScale;

                boundTransIndiv = scalePart.TransformBounds(boundTransIndiv);

                //Now calculate the delta changes required to place the part in the center of the cube
                double deltaX = (viewCubeSize - boundTransIndiv.SizeX) / 2;
                double deltaY = 0;
                double deltaZ = -viewCubeSize + (viewCubeSize - boundTransIndiv.SizeZ) / 2;

                //Delta coordinates to move the part to the center of the plot cube
                transToCenter.OffsetX = deltaX - boundTransIndiv.X;
                transToCenter.OffsetY = deltaY - boundTransIndiv.Y;
                transToCenter.OffsetZ = deltaZ - boundTransIndiv.Z;

                boundTransIndiv = transToCenter.TransformBounds(boundTransIndiv);

                //Determine rendered overall model bounds (now all lights and parts are present, so no change when we actually add the part mesh in)
                Rect3D boundsTarget = Visual3DHelper.FindBounds(modelVis3D);
                if (boundsTarget.IsEmpty) throw new Exception("ThumbnailGenerator3D.GenerateThumbnail failed to find part boundaries");

                Rect3D boundsTargetExpanded = new Rect3D(new Point3D(boundsTarget.X, boundsTarget.Y, boundsTarget.Z), new Size3D(boundsTarget.SizeX + 0.5, boundsTarget.SizeY, boundsTarget.SizeZ + 0.5));

                //Get the camera zoomed to just fit the model (bounds expanded by 0.5 in the X and Z dimensions to leave some room...)
                ZoomHelper.ZoomToFit(camera, boundsTargetExpanded, vp3D.Width, vp3D.Height);

                //Need to do a 'fake measure/arrange' to force it to actually do a render even though it's not visible
                vp3D.Measure(new Size(desiredResolution, desiredResolution));
                vp3D.Arrange(new Rect(new Size(desiredResolution, desiredResolution)));
                vp3D.UpdateLayout();

                double renderOverscale = 2;
                // A new bitmap is created on each pass, so every array entry is a separate image
                // and is not overwritten by the next render.
                rendTarget = new RenderTargetBitmap((int)(renderOverscale * desiredResolution),
                                                           (int)(renderOverscale * desiredResolution),
                                                           (72 * renderOverscale) * 96 / 72,
                                                           (72 * renderOverscale) * 96 / 72,
                                                           PixelFormats.Pbgra32);


                //Add white background before rendering the part
                if (!transparentBackground)
                {
                    DrawingVisual background = new DrawingVisual();
                    DrawingContext bckgrCntxt = background.RenderOpen();
                    bckgrCntxt.DrawRectangle(Brushes.White, null, new System.Windows.Rect(0, 0, rendTarget.Width, rendTarget.Height));
                    bckgrCntxt.Close();

                    rendTarget.Render(background);
                }

                try
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("* B4 rendTarget.Render(), loop counter={0}", itr));
                    rendTarget.Render(vp3D);
                    System.Diagnostics.Trace.WriteLine("* After rendTarget.Render()");
                }
                catch
                {
                    System.Diagnostics.Trace.WriteLine("*** Exception on Render call in GeneratePartThumbnail");
                }

                bitmapSet[itr] = rendTarget;
            }

            return bitmapSet;
        }


        /// <summary>
        /// Takes the smallest per-axis ratio, so the largest dimension just fills the cube. For
        /// example, sizes 10, 2.5 and 5 give 0.5, 2 and 1, so 0.5 is used. A size of zero gives an
        /// infinite ratio for that axis, which Min then passes over, so flat parts still fit by
        /// their other axes.
        /// </summary>
        private double CalcMaxScale(double sizeX, double sizeY, double sizeZ)
        {
            double scaleX = viewCubeSize / sizeX;
            double scaleY = viewCubeSize / sizeY;
            double scaleZ = viewCubeSize / sizeZ;

            return Math.Min(Math.Min(scaleX, scaleY), scaleZ);
        }

        /// <summary>
        /// Builds the fixed scene once: camera, two spot lights, the material, and the chain of
        /// transforms that each render call adjusts.
        /// </summary>
        private void Initialize3DEnvironment()
        {
            //---Viewport initialization---//
            vp3D = new Viewport3D();

            camera = new PerspectiveCamera();
            ResetCamera();

            vp3D.Camera = camera;

            //Add in the lighting
            SpotLight lightL1 = new SpotLight(Colors.White, new Point3D(10, 20, 10), new Vector3D(-7.5, -17.5, -12.5), 90, 180);
            // This grey second light comes from the opposite side and fills shadows left by the
            // main white light.
            SpotLight lightL2 = new SpotLight(Color.FromArgb(255, 119, 119, 119), new Point3D(-5, 4, -20), new Vector3D(7.5, -1.5, 17.5), 90, 180);

            Model3DGroup lightingGrp = new Model3DGroup();
            lightingGrp.Children.Add(lightL1);
            lightingGrp.Children.Add(lightL2);

            ModelVisual3D lightingVis = new ModelVisual3D();
            lightingVis.Content = lightingGrp;
            vp3D.Children.Add(lightingVis);

            //Set up the base geometry model
            geom3D = new GeometryModel3D();

            DiffuseMaterial bodyMatrlDfs = new DiffuseMaterial(new SolidColorBrush(Colors.LightSteelBlue));
            // A white specular layer with power 40 over the diffuse colour gives the part a
            // highlight.
            SpecularMaterial bodyMatrlSpc = new SpecularMaterial(new SolidColorBrush(Colors.White), 40);
            MaterialGroup bodyMtrlGrp = new MaterialGroup();
            bodyMtrlGrp.Children.Add(bodyMatrlDfs);
            bodyMtrlGrp.Children.Add(bodyMatrlSpc);

            geom3D.Material = bodyMtrlGrp;

            //Add the transforms to coordinate/offset/zoom/rotate the graphic
            Transform3DGroup trnsGrp = new Transform3DGroup();

            transMoveToOrigin = new TranslateTransform3D();
            trnsGrp.Children.Add(transMoveToOrigin);

            // Rotating -90 degrees about X maps the model's Z onto Y (y' = z, z' = -y). A Z-up
            // part therefore appears Y-up on screen.
            rotCoord = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), -90));
            trnsGrp.Children.Add(rotCoord);

            //Offsets from initial position to current orientation
            rotAxisX = new AxisAngleRotation3D(new Vector3D(1, 0, 0), 0);
            rotTransX = new RotateTransform3D(rotAxisX);
            trnsGrp.Children.Add(rotTransX);

            rotAxisZ = new AxisAngleRotation3D(new Vector3D(0, 0, 1), 0);
            rotTransZ = new RotateTransform3D(rotAxisZ);
            trnsGrp.Children.Add(rotTransZ);

            rotAxisY = new AxisAngleRotation3D(new Vector3D(0, 1, 0), 0);
            rotTransY = new RotateTransform3D(rotAxisY);
            trnsGrp.Children.Add(rotTransY);

            scalePart = new ScaleTransform3D(new Vector3D(1, 1, 1));
            trnsGrp.Children.Add(scalePart);

            transToCenter = new TranslateTransform3D();
            trnsGrp.Children.Add(transToCenter);


            //Apply the transforms to the geometry model, and add it to the viewport and transfoms
            geom3D.Transform = trnsGrp;

            modelVis3D = new ModelVisual3D();
            modelVis3D.Content = geom3D;
            vp3D.Children.Add(modelVis3D);
        }

        private void ResetCamera()
        {
            // Fixed starting pose only. ZoomToFit later moves the camera to fit the part.
            camera.Position = new Point3D(7.07, 3.89, 6.37);
            camera.LookDirection = new Vector3D(-3.77, -1.1, -6.77);
        }
    }
}
