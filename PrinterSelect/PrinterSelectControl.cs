/*
 * Lets the user pick a printer from the modelers listed in the shared modeler.setup file, then
 * passes the choice to the engine and to the shared ModelerInfo. ImportSubjects must run first,
 * because it finds the ModelerInfo and fills the list; until then, selection changes are ignored.
 * The control reaches the pack only through its static events, which ask how many parts the pack
 * holds, ask whether it still builds, and tell it to clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using commonnet;
using ModelServerTypes;
using Telnedex.Insight.Interop;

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

        /// <summary>
        /// Asked for the pack's part count. With no subscriber, the pack counts as empty and is
        /// never cleared; with several subscribers, only the last one's return value is used.
        /// </summary>
        public delegate int PartsInPackEventHandler();
        public static event PartsInPackEventHandler PartsInPackEvent;

        /// <summary>
        /// Asked after the engine has switched printers; false means the pack does not build on the
        /// new printer.
        /// </summary>
        public delegate bool PackCompatibleEventHandler();
        public static event PackCompatibleEventHandler PackCompatibleEvent;

        #endregion

        private Label lcPrinter;
        private ComboBox cbPrinter;

        private ModelerInfo _modelerInfo;
        /// <summary>
        /// Kept in the same order as the combo items, so a selected index maps straight to its
        /// modeler.
        /// </summary>
        private readonly List<Modeler> _modelers = new List<Modeler>();
        /// <summary>
        /// True while the list is refilled, so that setting SelectedIndex during the refill does
        /// not run the selection handler.
        /// </summary>
        private bool _filling;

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
            cbPrinter.SelectedIndexChanged += new EventHandler(cbPrinter_SelectedIndexChanged);
            Controls.Add(lcPrinter);
            Controls.Add(cbPrinter);
            Name = "PrinterSelectControl";
            Size = new Size(276, 30);
            ResumeLayout(false);
        }

        /// <summary>
        /// Takes the printer the program shares and offers the printers of the program's
        /// modeler.setup, the shared one selected.
        /// </summary>
        public void ImportSubjects(ArrayList subjects)
        {
            foreach (object subject in subjects)
            {
                if (subject is ModelerInfo)
                    _modelerInfo = (ModelerInfo)subject;
            }
            fillPrinters();
        }

        private void fillPrinters()
        {
            string setupFile = Path.Combine(Path.Combine(DuluthUtil.StrataDatadir, "modelers"), "modeler.setup");
            _filling = true;
            try
            {
                _modelers.Clear();
                cbPrinter.Items.Clear();
                int selected = -1;
                using (ModelerSetupCollection setup = new ModelerSetupCollection(setupFile))
                {
                    foreach (Modeler modeler in setup.ModelersIList)
                    {
                        // The index is taken before Add, so it is the position this modeler is
                        // about to get. If names repeat, the last match wins; with no match, -1
                        // leaves nothing selected.
                        if (_modelerInfo != null && modeler.Name == _modelerInfo.ModelerName)
                            selected = _modelers.Count;
                        _modelers.Add(modeler);
                        cbPrinter.Items.Add(string.Format("{0} ({1})", modeler.Name, Modeler.DisplayTypeFromInternalMType(modeler.InternalModel)));
                    }
                }
                cbPrinter.SelectedIndex = selected;
            }
            finally
            {
                _filling = false;
            }
        }

        /// <summary>
        /// The user chose a printer: a pack holding jobs made for another printer type, or ones
        /// that do not build at the printer's settings, is cleared; the engine and the program
        /// then work with the chosen printer.
        /// </summary>
        private void cbPrinter_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = cbPrinter.SelectedIndex;
            if (_filling || index < 0 || _modelerInfo == null)
                return;
            Modeler modeler = _modelers[index];
            PartsInPackEventHandler parts = PartsInPackEvent;
            bool packed = parts != null && parts() > 0;
            // Compared with the type held before the switch, so a filled pack of another type is
            // cleared before the engine changes.
            bool otherType = !string.Equals(modeler.InternalModel, _modelerInfo.ModelerType);
            if (packed && otherType)
                clearPack();

            InsightInterop.doInsightCmd(string.Format("setVar modelerType {{{0}}}", modeler.InternalModel), null, 0);
            InsightInterop.doInsightCmd("confirmModelerSetup dontCheck", null, 0);
            _modelerInfo.ModelerName = modeler.Name;
            _modelerInfo.ModelerIP = modeler.IPAddress;
            _modelerInfo.SetModelerType(this, modeler.InternalModel);

            PackCompatibleEventHandler compatible = PackCompatibleEvent;
            // Only same-type packs reach this check, and it runs after the switch, so
            // compatibility is judged against the new printer's settings.
            if (packed && !otherType && compatible != null && !compatible())
                clearPack();
        }

        private static void clearPack()
        {
            ClearPackEventHandler clear = ClearPackEvent;
            if (clear != null)
                clear();
        }
    }
}
