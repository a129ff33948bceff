using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace commonnet
{
    /// <summary>
    /// A panel drawn as a group: a thin border whose corners can each be cut off at 45 degrees,
    /// in the highlight colour or plain, with the panel's Text as a bold title at the top left.
    /// </summary>
    public class ClippedPanel : Panel
    {
        /// <summary>
        /// How far a cut corner reaches along each edge, in pixels.
        /// </summary>
        private const int Cut = 8;

        private bool _clipTopLeft = true;
        private bool _clipTopRight = true;
        private bool _clipBottomLeft = true;
        private bool _clipBottomRight = true;
        private bool _coloredBorder = true;

        public ClippedPanel()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        [DefaultValue(true)]
        public bool ClipTopLeft
        {
            get { return _clipTopLeft; }
            set { _clipTopLeft = value; Invalidate(); }
        }

        [DefaultValue(true)]
        public bool ClipTopRight
        {
            get { return _clipTopRight; }
            set { _clipTopRight = value; Invalidate(); }
        }

        [DefaultValue(true)]
        public bool ClipBottomLeft
        {
            get { return _clipBottomLeft; }
            set { _clipBottomLeft = value; Invalidate(); }
        }

        [DefaultValue(true)]
        public bool ClipBottomRight
        {
            get { return _clipBottomRight; }
            set { _clipBottomRight = value; Invalidate(); }
        }

        /// <summary>
        /// The border in the highlight colour rather than the plain dark one.
        /// </summary>
        [DefaultValue(true)]
        public bool ColoredBorder
        {
            get { return _coloredBorder; }
            set { _coloredBorder = value; Invalidate(); }
        }

        /// <summary>
        /// The group's title.
        /// </summary>
        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int right = Width - 1, bottom = Height - 1;
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddLine(_clipTopLeft ? Cut : 0, 0, _clipTopRight ? right - Cut : right, 0);
                path.AddLine(right, _clipTopRight ? Cut : 0, right, _clipBottomRight ? bottom - Cut : bottom);
                path.AddLine(_clipBottomRight ? right - Cut : right, bottom, _clipBottomLeft ? Cut : 0, bottom);
                path.AddLine(0, _clipBottomLeft ? bottom - Cut : bottom, 0, _clipTopLeft ? Cut : 0);
                path.CloseFigure();
                using (Pen pen = new Pen(_coloredBorder ? SystemColors.Highlight : SystemColors.ControlDark))
                    e.Graphics.DrawPath(pen, path);
            }
            if (!string.IsNullOrEmpty(Text))
            {
                using (Font title = new Font(Font, FontStyle.Bold))
                    TextRenderer.DrawText(e.Graphics, Text, title, new Point(Cut, 6), ForeColor);
            }
        }
    }
}
