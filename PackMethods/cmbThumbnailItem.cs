namespace PackMethods
{
	/// <summary>
	/// A CMB thumbnail as raw pixels: rows of width pixels, top row first, bytesPerPixel bytes
	/// each (4: blue, green, red, alpha).
	/// </summary>
	public class cmbThumbnailItem
	{
		public byte[] bytes;

		public int bytesPerPixel;

		public int width;

		public int height;
	}
}
