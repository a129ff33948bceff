using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Telnedex.IO.CMB;

namespace PackMethods
{
	/// <summary>
	/// The thumbnails of a CMB file as raw pixels. A CMB holds at most one, a PNG image after
	/// its layer table, which Telnedex.IO's header reader hands out.
	/// </summary>
	public class cmbThumbnailList
	{
		private readonly List<cmbThumbnailItem> _items = new List<cmbThumbnailItem>();

		public cmbThumbnailList(string cmbPath)
		{
			byte[] png = new CmbHeaderInfo(cmbPath).Thumbnail;
			if (png == null || png.Length == 0)
			{
				return;
			}
			try
			{
				using (var image = new Bitmap(new MemoryStream(png)))
				using (var pixels = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb))
				{
					using (Graphics g = Graphics.FromImage(pixels))
					{
						g.DrawImage(image, 0, 0, image.Width, image.Height);
					}
					BitmapData data = pixels.LockBits(new Rectangle(0, 0, pixels.Width, pixels.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
					var item = new cmbThumbnailItem { bytesPerPixel = 4, width = pixels.Width, height = pixels.Height, bytes = new byte[pixels.Width * 4 * pixels.Height] };
					for (int row = 0; row < pixels.Height; row++)
					{
						Marshal.Copy(data.Scan0 + row * data.Stride, item.bytes, row * pixels.Width * 4, pixels.Width * 4);
					}
					pixels.UnlockBits(data);
					_items.Add(item);
				}
			}
			catch (ArgumentException ex)
			{
				// A thumbnail that is no image is left out.
				System.Diagnostics.Debug.WriteLine(string.Format("CATEX: ** Excep in cmbThumbnailList, [{0}]", ex.Message));
			}
		}

		/// <summary>
		/// The thumbnail at index, or null when there is none.
		/// </summary>
		public cmbThumbnailItem getThumbnailByIndex(int index)
		{
			return index >= 0 && index < _items.Count ? _items[index] : null;
		}
	}
}
