using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using commonnet;

namespace PrinterSelect
{
    /// <summary>
    /// The printer the program works with, chosen from the printers the program knows. Choosing a
    /// printer the pack's jobs do not build on clears the pack.
    /// </summary>
    public class PrinterSelectControl : UserControl
    {
        #region events

        public delegate void ClearPackEventHandler();
        public static event ClearPackEventHandler ClearPackEvent;

        public delegate int PartsInPackEventHandler();
        public static event PartsInPackEventHandler PartsInPackEvent;

        public delegate bool PackCompatibleEventHandler();
        public static event PackCompatibleEventHandler PackCompatibleEvent;

        #endregion

        private Label lcPrinter;
        private ComboBox cbPrinter;

        private ModelerInfo _modelerInfo;

        public PrinterSelectControl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lcPrinter = new Label();
            cbPrinter = new ComboBox();
            SuspendLayout();
            lcPrinter.Name = "lcPrinter";
            lcPrinter.Text = "Printer:";
            lcPrinter.Location = new Point(4, 7);
            lcPrinter.Size = new Size(60, 20);
            cbPrinter.Name = "cbPrinter";
            cbPrinter.DropDownStyle = ComboBoxStyle.DropDownList;
            cbPrinter.Location = new Point(68, 4);
            cbPrinter.Size = new Size(200, 21);
            Controls.Add(lcPrinter);
            Controls.Add(cbPrinter);
            Name = "PrinterSelectControl";
            Size = new Size(276, 30);
            ResumeLayout(false);
        }

        public void ImportSubjects(ArrayList subjects)
        {
            foreach (object subject in subjects)
            {
                if (subject is ModelerInfo)
                    _modelerInfo = (ModelerInfo)subject;
            }
        }
    }
}
