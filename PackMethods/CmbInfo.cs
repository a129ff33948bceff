using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Telnedex.Insight.Interop;
using Telnedex.IO.CMB;

namespace PackMethods
{
	/// <summary>
	/// One job of the pack: what the engine's getCmbInfo tells of its CMB file (header and
	/// outline), and where it lies on the tray. Lengths are inches; boxes are [0,*] minimum x, y,
	/// z and [1,*] maximum.
	/// </summary>
	public class CmbInfo
	{
		/// <summary>
		/// The comment the engine gives the sacrificial tower it writes: like every job's comment,
		/// the text shown follows the !!!!! marker.
		/// </summary>
		public const string SacrificeComment = "!!!!!sacrificial tower";

		public CmbInfoStatus infoStatus;

		public string fullPath;

		/// <summary>
		/// The file the user picked; fullPath may be a copy of it under a valid name.
		/// </summary>
		public string originalPath;

		public DateTime lastWriteTime;

		public int partID;

		/// <summary>
		/// The job's number in the pack and in the engine.
		/// </summary>
		public int modelNumber;

		public StringBuilder packString = new StringBuilder();

		public StringBuilder comment = new StringBuilder(500);

		public StringBuilder machineType = new StringBuilder(100);

		public StringBuilder partMaterial = new StringBuilder(100);

		public StringBuilder partTip = new StringBuilder(100);

		public StringBuilder supportMaterial = new StringBuilder(100);

		public StringBuilder supportTip = new StringBuilder(100);

		public StringBuilder buildVersion = new StringBuilder(100);

		public StringBuilder buildMode = new StringBuilder(100);

		public double sliceHeight;

		public int majorVersion;

		public int minorVersion;

		public double timeEstimate;

		public double partVolume;

		public double supportVolume;

		public int numLayers;

		/// <summary>
		/// The file's own box.
		/// </summary>
		public double[,] boundingBox = new double[2, 3];

		/// <summary>
		/// The outline contours, in the file's coordinates.
		/// </summary>
		public List<PointF[]> contourList = new List<PointF[]>();

		/// <summary>
		/// The outline turned by rotateAngle about the centre of boundingBox, relative to that
		/// centre.
		/// </summary>
		public List<PointF[]> rotatedContourList = new List<PointF[]>();

		/// <summary>
		/// Degrees counterclockwise, 0 up to 360.
		/// </summary>
		public double rotateAngle;

		/// <summary>
		/// Where the turning centre lies from the footprint's minimum corner.
		/// </summary>
		public PointF shiftContours;

		/// <summary>
		/// The turned outline's box where the job lies on the tray.
		/// </summary>
		public double[,] footprintBbox = new double[2, 3];

		/// <summary>
		/// The footprint's centre when the job was first drawn.
		/// </summary>
		public PointF nodeLocation;

		public bool overlap;

		public bool sacrificePart;

		// The header carries neither the first layers' z, the shrink nor the first layer's bead
		// area: the layers are taken one layer height each from the tray, with no shrink, and
		// the bead area as not known (0).
		public double zFirstLayer;

		public double zSecondLayer;

		public double zShrink = 1.0;

		public double firstLayerBeadArea;

		/// <summary>
		/// Reads the job through the engine. The engine reads compressed files itself, so
		/// nothing is unpacked to a temporary file and deleteTempFile has nothing to delete.
		/// </summary>
		public CmbInfo(string path, bool deleteTempFile, int partID)
		{
			fullPath = path;
			originalPath = path;
			this.partID = partID;
			try
			{
				lastWriteTime = File.GetLastWriteTime(path);
				readFromEngine(path);
				string[] newest = CmbHeaderInfo.CompatibleVersion().Split('.');
				int newestMajor = int.Parse(newest[0]);
				int newestMinor = int.Parse(newest[1]);
				infoStatus = majorVersion > newestMajor || (majorVersion == newestMajor && minorVersion > newestMinor) ? CmbInfoStatus.FutureCMBVersion : CmbInfoStatus.OK;
			}
			catch (Exception ex) when (ex is CMBNotFoundException || ex is IOException || ex is UnauthorizedAccessException)
			{
				infoStatus = CmbInfoStatus.ExceptionFileError;
				return;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Debug.WriteLine(string.Format("CATEX: ** Excep in CmbInfo reading [{0}], [{1}]", path, ex.Message));
				infoStatus = CmbInfoStatus.ExceptionError;
				return;
			}
			sacrificePart = comment.ToString() == SacrificeComment;
			zFirstLayer = sliceHeight;
			zSecondLayer = 2.0 * sliceHeight;
			BBox.CopyBox(footprintBbox, boundingBox);
			double cx = (boundingBox[0, 0] + boundingBox[1, 0]) / 2.0;
			double cy = (boundingBox[0, 1] + boundingBox[1, 1]) / 2.0;
			shiftContours = new PointF((float)(cx - boundingBox[0, 0]), (float)(cy - boundingBox[0, 1]));
			setRotation(0.0);
		}

		public CmbInfo(CmbInfo info)
		{
			infoStatus = info.infoStatus;
			fullPath = info.fullPath;
			originalPath = info.originalPath;
			lastWriteTime = info.lastWriteTime;
			partID = info.partID;
			modelNumber = info.modelNumber;
			packString = new StringBuilder(info.packString.ToString());
			comment = new StringBuilder(info.comment.ToString());
			machineType = new StringBuilder(info.machineType.ToString());
			partMaterial = new StringBuilder(info.partMaterial.ToString());
			partTip = new StringBuilder(info.partTip.ToString());
			supportMaterial = new StringBuilder(info.supportMaterial.ToString());
			supportTip = new StringBuilder(info.supportTip.ToString());
			buildVersion = new StringBuilder(info.buildVersion.ToString());
			buildMode = new StringBuilder(info.buildMode.ToString());
			sliceHeight = info.sliceHeight;
			majorVersion = info.majorVersion;
			minorVersion = info.minorVersion;
			timeEstimate = info.timeEstimate;
			partVolume = info.partVolume;
			supportVolume = info.supportVolume;
			numLayers = info.numLayers;
			BBox.CopyBox(boundingBox, info.boundingBox);
			contourList = info.contourList.ConvertAll(c => (PointF[])c.Clone());
			rotatedContourList = info.rotatedContourList.ConvertAll(c => (PointF[])c.Clone());
			rotateAngle = info.rotateAngle;
			shiftContours = info.shiftContours;
			BBox.CopyBox(footprintBbox, info.footprintBbox);
			nodeLocation = info.nodeLocation;
			overlap = info.overlap;
			sacrificePart = info.sacrificePart;
			zFirstLayer = info.zFirstLayer;
			zSecondLayer = info.zSecondLayer;
			zShrink = info.zShrink;
			firstLayerBeadArea = info.firstLayerBeadArea;
		}

		/// <summary>
		/// Turns the job to angle degrees about its turning centre, which stays where it lies on
		/// the tray: rotatedContourList, shiftContours and the footprint follow.
		/// </summary>
		public void setRotation(double angle)
		{
			angle %= 360.0;
			if (angle < 0.0)
			{
				angle += 360.0;
			}
			double centreX = footprintBbox[0, 0] + shiftContours.X;
			double centreY = footprintBbox[0, 1] + shiftContours.Y;
			double cx = (boundingBox[0, 0] + boundingBox[1, 0]) / 2.0;
			double cy = (boundingBox[0, 1] + boundingBox[1, 1]) / 2.0;
			double r = angle * Math.PI / 180.0;
			double cos = Math.Cos(r);
			double sin = Math.Sin(r);
			double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
			var turned = new List<PointF[]>();
			foreach (PointF[] contour in contourList)
			{
				var points = new PointF[contour.Length];
				for (int i = 0; i < contour.Length; i++)
				{
					double x = contour[i].X - cx;
					double y = contour[i].Y - cy;
					points[i] = new PointF((float)(x * cos - y * sin), (float)(x * sin + y * cos));
					minX = Math.Min(minX, points[i].X);
					minY = Math.Min(minY, points[i].Y);
					maxX = Math.Max(maxX, points[i].X);
					maxY = Math.Max(maxY, points[i].Y);
				}
				turned.Add(points);
			}
			rotateAngle = angle;
			rotatedContourList = turned;
			shiftContours = new PointF((float)(-minX), (float)(-minY));
			footprintBbox[0, 0] = centreX + minX;
			footprintBbox[0, 1] = centreY + minY;
			footprintBbox[1, 0] = centreX + maxX;
			footprintBbox[1, 1] = centreY + maxY;
		}

		private void readFromEngine(string path)
		{
			IntPtr packPtr;
			IntPtr countsPtr;
			IntPtr pointsPtr;
			int numContour;
			int numPts;
			int errCode;
			InsightInterop.getCmbInfo(path, out packPtr, comment, machineType, partMaterial, partTip, supportMaterial, supportTip, buildVersion, buildMode,
				out sliceHeight, out majorVersion, out minorVersion, out timeEstimate, out partVolume, out supportVolume, boundingBox,
				out numContour, out countsPtr, out numPts, out pointsPtr, out numLayers, out errCode);
			try
			{
				packString.Append(Marshal.PtrToStringBSTR(packPtr));
				int[] counts = new int[numContour];
				float[] points = new float[numPts * 2];
				if (numContour > 0)
				{
					Marshal.Copy(countsPtr, counts, 0, numContour);
					Marshal.Copy(pointsPtr, points, 0, numPts * 2);
				}
				int index = 0;
				foreach (int count in counts)
				{
					var contour = new PointF[count];
					for (int i = 0; i < count; i++, index += 2)
					{
						contour[i] = new PointF(points[index], points[index + 1]);
					}
					contourList.Add(contour);
				}
			}
			finally
			{
				Marshal.FreeBSTR(packPtr);
				Marshal.FreeCoTaskMem(countsPtr);
				Marshal.FreeCoTaskMem(pointsPtr);
			}
			if (errCode != 0) throw new IOException("The engine could not read " + path);
			if (contourList.Count == 0)
			{
				// Without an outline the footprint is the file's box.
				contourList.Add(new[]
				{
					new PointF((float)boundingBox[0, 0], (float)boundingBox[0, 1]), new PointF((float)boundingBox[1, 0], (float)boundingBox[0, 1]),
					new PointF((float)boundingBox[1, 0], (float)boundingBox[1, 1]), new PointF((float)boundingBox[0, 0], (float)boundingBox[1, 1])
				});
			}
		}
	}
}
