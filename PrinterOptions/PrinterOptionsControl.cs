using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using commonnet;

namespace PrinterOptions
{
    /// <summary>
    /// The printer's build options: the layer resolution jobs are built at. A change the pack's
    /// jobs do not build at clears the pack.
    /// </summary>
    public class PrinterOptionsControl : UserControl
    {
        #region events

        public delegate void ClearPackEventHandler();
        public static event ClearPackEventHandler ClearPackEvent;

        public delegate int PartsInPackEventHandler();
        public static event PartsInPackEventHandler PartsInPackEvent;

        public delegate bool PackCompatibleEventHandler();
        public static event PackCompatibleEventHandler PackCompatibleEvent;

        #endregion

        private Label lcLayerResolution;
        private ComboBox cbLayerResolution;

        private ModelerInfo _modelerInfo;
        private DisplayUnits _displayUnits;
        private LayerResolution _layerResolution;

        public PrinterOptionsControl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lcLayerResolution = new Label();
            cbLayerResolution = new ComboBox();
            SuspendLayout();
            lcLayerResolution.Name = "lcLayerResolution";
            lcLayerResolution.Text = "Layer resolution:";
            lcLayerResolution.Location = new Point(4, 7);
            lcLayerResolution.Size = new Size(100, 20);
            cbLayerResolution.Name = "cbLayerResolution";
            cbLayerResolution.DropDownStyle = ComboBoxStyle.DropDownList;
            cbLayerResolution.Location = new Point(108, 4);
            cbLayerResolution.Size = new Size(100, 21);
            Controls.Add(lcLayerResolution);
            Controls.Add(cbLayerResolution);
            Name = "PrinterOptionsControl";
            Size = new Size(216, 30);
            ResumeLayout(false);
        }

        public void ImportSubjects(ArrayList subjects)
        {
            foreach (object subject in subjects)
            {
                if (subject is ModelerInfo)
                    _modelerInfo = (ModelerInfo)subject;
                else if (subject is DisplayUnits)
                    _displayUnits = (DisplayUnits)subject;
                else if (subject is LayerResolution)
                    _layerResolution = (LayerResolution)subject;
            }
        }
    }
}
