using System;
using System.Drawing;
using System.Windows.Forms;

namespace commonnet
{
    /// <summary>
    /// The program's status line: one message at a time, a status or an error (shown in red).
    /// The main window places a DuluthStatusBar; the tabs set and clear the message through the
    /// static members, from any thread, and the bar placed last shows it.
    /// </summary>
    public class DuluthStatusBar : StatusStrip
    {
        private static DuluthStatusBar _bar;
        private static string _text = "";
        private static StatusMsgType _type = StatusMsgType.status;

        private readonly ToolStripStatusLabel _label = new ToolStripStatusLabel();

        public DuluthStatusBar()
        {
            _label.Spring = true;
            _label.TextAlign = ContentAlignment.MiddleLeft;
            Items.Add(_label);
            // One line of text high, with or without a message.
            AutoSize = false;
            Height = Font.Height + 10;
            Renderer = new LineRenderer();
            _bar = this;
            Display();
        }

        /// <summary>
        /// The message shown now; empty when cleared.
        /// </summary>
        public static string StatusText
        {
            get { return _text; }
        }

        public static StatusMsgType MessageType
        {
            get { return _type; }
        }

        public static void SetStatusText(string text, StatusMsgType type)
        {
            _text = text ?? "";
            _type = type;
            DuluthStatusBar bar = _bar;
            if (bar != null)
                bar.Display();
        }

        public static void ClearAll()
        {
            SetStatusText("", StatusMsgType.status);
        }

        /// <summary>
        /// Draws the message in the label's whole height: Mono clips a text to the height it
        /// measures, which leaves out underscores.
        /// </summary>
        private class LineRenderer : ToolStripSystemRenderer
        {
            protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
            {
                e.TextRectangle = new Rectangle(e.TextRectangle.X, 0, e.TextRectangle.Width, e.Item.Height);
                base.OnRenderItemText(e);
            }
        }

        private void Display()
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(Display));
                return;
            }
            _label.Text = _text;
            _label.ForeColor = _type == StatusMsgType.error ? Color.Red : SystemColors.ControlText;
        }
    }
}
