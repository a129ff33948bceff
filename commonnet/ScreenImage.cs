using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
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
        /// of its client area. The window must be in front, as the caller makes sure; the
        /// program's own modeless windows over it (a printing progress window) are hidden
        /// while the picture is taken.
        /// </summary>
        public static Image GetScreenshot(IntPtr handle, Point capturePoint, Size captureSize)
        {
            Control window = Control.FromHandle(handle);
            if (window == null)
                throw new ArgumentException("No window of this program has that handle.", "handle");
            Rectangle area = new Rectangle(window.PointToScreen(capturePoint), captureSize);
            Form own = window.FindForm();
            List<Form> inFront = new List<Form>();
            foreach (Form form in Application.OpenForms)
            {
                if (form != own && form.Visible && !form.Modal && form.Bounds.IntersectsWith(area))
                    inFront.Add(form);
            }
            Bitmap image = new Bitmap(captureSize.Width, captureSize.Height);
            try
            {
                foreach (Form form in inFront)
                    form.Visible = false;
                // The window repaints what they covered.
                for (int i = 0; i < 3 && inFront.Count > 0; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
                using (Graphics g = Graphics.FromImage(image))
                    g.CopyFromScreen(area.Location, Point.Empty, captureSize);
            }
            finally
            {
                foreach (Form form in inFront)
                    form.Visible = true;
            }
            return image;
        }
    }
}
