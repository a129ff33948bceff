using System;
using System.Drawing;
using System.Windows.Forms;

namespace commonnet
{
    /// <summary>
    /// Pictures of the program's windows, for printing the screen.
    /// </summary>
    public static class ScreenImage
    {
        /// <summary>
        /// What the screen shows of the window with that handle: captureSize from capturePoint
        /// of its client area. The window must be in front, as the caller makes sure.
        /// </summary>
        public static Image GetScreenshot(IntPtr handle, Point capturePoint, Size captureSize)
        {
            Control window = Control.FromHandle(handle);
            if (window == null)
                throw new ArgumentException("No window of this program has that handle.", "handle");
            Bitmap image = new Bitmap(captureSize.Width, captureSize.Height);
            using (Graphics g = Graphics.FromImage(image))
                g.CopyFromScreen(window.PointToScreen(capturePoint), Point.Empty, captureSize);
            return image;
        }
    }
}
