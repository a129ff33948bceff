using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using commonnet;
using Telnedex.Insight.Interop;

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

        /// <summary>
        /// The user chose a layer resolution, after the pack it leaves incompatible was cleared.
        /// </summary>
        public event EventHandler LayerResolutionChosen;

        #endregion

        private Label lcLayerResolution;
        private ComboBox cbLayerResolution;

        private ModelerInfo _modelerInfo;
        private DisplayUnits _displayUnits;
        private LayerResolution _layerResolution;
        private readonly List<double> _heights = new List<double>();
        private bool _filling;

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
            cbLayerResolution.SelectedIndexChanged += new EventHandler(cbLayerResolution_SelectedIndexChanged);
            Controls.Add(lcLayerResolution);
            Controls.Add(cbLayerResolution);
            Name = "PrinterOptionsControl";
            Size = new Size(216, 30);
            ResumeLayout(false);
        }

        /// <summary>
        /// Takes the printer, the display units and the layer resolution the program shares, and
        /// offers the printer type's layer heights.
        /// </summary>
        public void ImportSubjects(ArrayList subjects)
        {
            foreach (object subject in subjects)
            {
                if (subject is ModelerInfo)
                {
                    _modelerInfo = (ModelerInfo)subject;
                    _modelerInfo.ModelerTypeChangeEvent += new ModelerInfo.ModelerTypeEventHandler(subjectChanged);
                }
                else if (subject is DisplayUnits)
                {
                    _displayUnits = (DisplayUnits)subject;
                    _displayUnits.UnitChangeEvent += new DisplayUnits.DisplayUnitEventHandler(subjectChanged);
                }
                else if (subject is LayerResolution)
                    _layerResolution = (LayerResolution)subject;
            }
            fillLayerResolutions();
        }

        private void subjectChanged(object subj, object owner)
        {
            if (InvokeRequired)
                Invoke(new ModelerInfo.ModelerTypeEventHandler(subjectChanged), subj, owner);
            else
                fillLayerResolutions();
        }

        /// <summary>
        /// The engine's layer heights for the current printer type (inches), shown in the display
        /// units, the engine's current one selected and shared as the layer resolution.
        /// </summary>
        private void fillLayerResolutions()
        {
            StringBuilder reply = new StringBuilder(256);
            InsightInterop.doInsightCmd("getPossibleValuesList sliceHeight length", reply, reply.Capacity);
            string[] values = reply.ToString().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            reply.Length = 0;
            InsightInterop.doInsightCmd("set sliceHeight", reply, reply.Capacity);
            double current;
            if (!double.TryParse(reply.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out current))
                current = 0;

            _filling = true;
            try
            {
                _heights.Clear();
                cbLayerResolution.Items.Clear();
                int selected = -1;
                foreach (string value in values)
                {
                    double height;
                    if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out height))
                        continue;
                    if (Math.Abs(height - current) < 1e-6)
                        selected = _heights.Count;
                    _heights.Add(height);
                    cbLayerResolution.Items.Add(displayText(height));
                }
                if (selected < 0 && _heights.Count > 0)
                    selected = 0;
                cbLayerResolution.SelectedIndex = selected;
                if (selected >= 0 && _layerResolution != null)
                    _layerResolution.layerResolution = displayText(_heights[selected]);
            }
            finally
            {
                _filling = false;
            }
        }

        /// <summary>
        /// A layer height in the display units, as the packing tab reads it back.
        /// </summary>
        private string displayText(double inches)
        {
            bool mm = _displayUnits != null && _displayUnits.Units.Equals("mm");
            return (mm ? inches * 25.4 : inches).ToString("0.000", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The user chose a layer height: the engine builds at it, and a pack whose jobs were made
        /// at another height is cleared.
        /// </summary>
        private void cbLayerResolution_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = cbLayerResolution.SelectedIndex;
            if (_filling || index < 0)
                return;
            double height = _heights[index];
            InsightInterop.doInsightCmd(string.Format("setVar sliceHeight {0}", height.ToString(CultureInfo.InvariantCulture)), null, 0);
            if (_layerResolution != null)
                _layerResolution.layerResolution = displayText(height);

            PartsInPackEventHandler parts = PartsInPackEvent;
            PackCompatibleEventHandler compatible = PackCompatibleEvent;
            if (parts != null && parts() > 0 && compatible != null && !compatible())
            {
                ClearPackEventHandler clear = ClearPackEvent;
                if (clear != null)
                    clear();
            }
            if (LayerResolutionChosen != null)
                LayerResolutionChosen(this, EventArgs.Empty);
        }
    }
}
