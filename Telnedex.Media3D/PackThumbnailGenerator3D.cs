using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telnedex.Media3D
{
	/// <summary>
	/// Images for packs (build jobs) on a printer.
	/// </summary>
	public static class PackThumbnailGenerator3D
	{
		/// <summary>
		/// The thumbnail a CMB file carries, as a printer's status hands it over: the bytes of a
		/// compressed image (PNG), which travel base64-encoded in the status XML and arrive
		/// decoded. The image is scaled to fit width x height, keeping its proportions.
		/// </summary>
		public static BitmapSource CMBThumbFromCompressedBase64(int width, int height, byte[] thumbnailData)
		{
			BitmapFrame frame = BitmapDecoder.Create(new MemoryStream(thumbnailData), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames[0];
			double scale = Math.Min(width / (double)frame.PixelWidth, height / (double)frame.PixelHeight);
			BitmapSource thumb = new TransformedBitmap(frame, new ScaleTransform(scale, scale));
			thumb.Freeze();
			return thumb;
		}
	}
}
