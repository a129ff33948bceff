using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Telnedex.Insight.Interop;

namespace ButtonPanel
{
    /// <summary>
    /// The program's command buttons: download and schedule the pack and cancel the running
    /// operation. The packing tab answers the panel's static events; the panel itself is the one
    /// instance _buttons.
    /// </summary>
    public class ButtonPanelControl : UserControl
    {
        #region events

        /// <summary>
        /// Download, schedule or clear the pack; false when the operation failed.
        /// </summary>
        public delegate bool PrinterPackingEventHandler(PackOperation operation);
        public static event PrinterPackingEventHandler PrinterPackingEvent;

        /// <summary>
        /// Adds copies of the CMB at cmbPath (made for part partID) to the pack.
        /// </summary>
        public delegate bool AddToPackEventHandler(string cmbPath, int copies, int partID);
        public static event AddToPackEventHandler AddToPackEvent;

        /// <summary>
        /// How many jobs the pack holds.
        /// </summary>
        public delegate int PartsInPackEventHandler();
        public static event PartsInPackEventHandler PartsInPackEvent;

        /// <summary>
        /// Whether the pack's jobs build at the printer's current settings.
        /// </summary>
        public delegate bool PackCompatibleEventHandler();
        public static event PackCompatibleEventHandler PackCompatibleEvent;

        /// <summary>
        /// Whether the CMB at cmbPath is in the pack.
        /// </summary>
        public delegate bool CmbInPackEventHandler(string cmbPath);
        public static event CmbInPackEventHandler CmbInPackEvent;

        #endregion

        #region declarations

        private static readonly SpdqInterop.SpdqInteropProgressHandler _spdqProgress = spdqProgress;

        /// <summary>
        /// The program's button panel: the one made last.
        /// </summary>
        public static ButtonPanelControl _buttons = new ButtonPanelControl();

        private Button bcDownload;
        private Button bcSchedule;
        private Button bcCancel;

        private CommandContext _context = CommandContext.PackingTab;
        private bool _printEnabled;
        private bool _cancelEnabled;
        private bool _blocked;
        private volatile bool _printCanceled;
        private readonly List<Control> _blockedControls = new List<Control>();

        #endregion

        public ButtonPanelControl()
        {
            InitializeComponent();
            _buttons = this;
            updateButtons();
        }

        private void InitializeComponent()
        {
            bcDownload = new Button();
            bcSchedule = new Button();
            bcCancel = new Button();
            SuspendLayout();
            Button[] buttons = { bcDownload, bcSchedule, bcCancel };
            string[] names = { "bcDownload", "bcSchedule", "bcCancel" };
            string[] texts = { "Download", "Schedule", "Cancel" };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Name = names[i];
                buttons[i].Text = texts[i];
                buttons[i].Location = new Point(4 + i * 92, 4);
                buttons[i].Size = new Size(88, 26);
                buttons[i].UseVisualStyleBackColor = true;
                Controls.Add(buttons[i]);
            }
            bcDownload.Click += new EventHandler(bcDownload_Click);
            bcSchedule.Click += new EventHandler(bcSchedule_Click);
            bcCancel.Click += new EventHandler(bcCancel_Click);
            Name = "ButtonPanelControl";
            Size = new Size(284, 34);
            ResumeLayout(false);
        }

        #region properties

        /// <summary>
        /// The tab the buttons act for.
        /// </summary>
        public CommandContext Context
        {
            get { return _context; }
            set { _context = value; }
        }

        #endregion

        #region state the packing tab sets and reads

        /// <summary>
        /// Blocks the program's input while an operation runs (true) or ends the block (false).
        /// False when a block was asked for while one stands.
        /// </summary>
        public bool BlockGui(bool block)
        {
            if (block)
            {
                if (_blocked)
                    return false;
                _blocked = true;
                blockOthers();
            }
            else if (_blocked)
            {
                _blocked = false;
                unblockOthers();
            }
            updateButtons();
            return true;
        }

        /// <summary>
        /// Whether the user cancelled; reading it clears it.
        /// </summary>
        public bool printCanceled()
        {
            bool canceled = _printCanceled;
            _printCanceled = false;
            return canceled;
        }

        /// <summary>
        /// Whether the user cancelled, left standing.
        /// </summary>
        public bool PeekPrintCanceled()
        {
            return _printCanceled;
        }

        /// <summary>
        /// Whether a job another tab offers can be added to the pack: this program has no tab
        /// that offers one.
        /// </summary>
        public bool isPackEnabled()
        {
            return false;
        }

        /// <summary>
        /// Enables download and schedule; they stay off while the pack does not build at the
        /// printer's settings.
        /// </summary>
        public void PrintEnable(bool enable)
        {
            _printEnabled = enable;
            updateButtons();
        }

        /// <summary>
        /// Enables Cancel for an operation that can be cancelled (true) or ends it (false). While
        /// Cancel is on, the engine's progress reports let the window answer, so that a click on
        /// Cancel reaches it; each operation starts and ends with no cancel standing.
        /// </summary>
        public void cancel_Enable(bool enable)
        {
            if (enable != _cancelEnabled)
            {
                _cancelEnabled = enable;
                if (enable)
                {
                    _printCanceled = false;
                    SpdqInterop.SetSpdqProgressCallback(_spdqProgress);
                }
                SpdqInterop.doSpdqCmd("resetInterrupt", null, 0);
            }
            updateButtons();
        }

        /// <summary>
        /// The Spdq engine reports progress on the thread that runs its command: while Cancel is
        /// on, the window answers its messages there.
        /// </summary>
        private static void spdqProgress(int percentage, string message)
        {
            ButtonPanelControl panel = _buttons;
            if (panel != null && panel._cancelEnabled && panel.IsHandleCreated && !panel.InvokeRequired)
                Application.DoEvents();
        }

        #endregion

        #region requests of the other tabs

        /// <summary>
        /// Adds copies of the CMB at cmbPath, made for part partID, to the pack.
        /// </summary>
        public bool AddToPack(string cmbPath, int copies, int partID)
        {
            AddToPackEventHandler handler = AddToPackEvent;
            bool added = handler != null && handler(cmbPath, copies, partID);
            updateButtons();
            return added;
        }

        #endregion

        #region buttons

        private void bcDownload_Click(object sender, EventArgs e)
        {
            packingOp(PackOperation.download);
        }

        private void bcSchedule_Click(object sender, EventArgs e)
        {
            packingOp(PackOperation.scheduleBuild);
        }

        /// <summary>
        /// Stops the running operation: the flag the packing tab reads, and the engine's command
        /// stops at its next progress report.
        /// </summary>
        private void bcCancel_Click(object sender, EventArgs e)
        {
            _printCanceled = true;
            SpdqInterop.doSpdqCmd("interruptSpdq", null, 0);
        }

        /// <summary>
        /// Runs a pack operation that Cancel can stop.
        /// </summary>
        private bool packingOp(PackOperation operation)
        {
            PrinterPackingEventHandler handler = PrinterPackingEvent;
            if (handler == null)
                return false;
            cancel_Enable(true);
            try
            {
                return handler(operation);
            }
            finally
            {
                cancel_Enable(false);
            }
        }

        private static int partsInPack()
        {
            PartsInPackEventHandler handler = PartsInPackEvent;
            return handler == null ? 0 : handler();
        }

        private static bool packCompatible()
        {
            PackCompatibleEventHandler handler = PackCompatibleEvent;
            return handler == null || handler();
        }

        /// <summary>
        /// Download and schedule: when the packing tab enabled them and the pack builds at the
        /// printer's settings. Nothing but Cancel while the program is blocked. Weighed again when
        /// the panel's state or the printer's settings change.
        /// </summary>
        public void updateButtons()
        {
            bcDownload.Enabled = !_blocked && _printEnabled && (partsInPack() == 0 || packCompatible());
            bcSchedule.Enabled = bcDownload.Enabled;
            bcCancel.Enabled = _cancelEnabled;
        }

        /// <summary>
        /// Disables everything in the window but the panel (and the containers it sits in), so
        /// that only Cancel answers while the program is blocked.
        /// </summary>
        private void blockOthers()
        {
            _blockedControls.Clear();
            Control inner = this;
            for (Control parent = Parent; parent != null; inner = parent, parent = parent.Parent)
            {
                foreach (Control sibling in parent.Controls)
                {
                    if (sibling != inner && sibling.Enabled)
                    {
                        sibling.Enabled = false;
                        _blockedControls.Add(sibling);
                    }
                }
            }
        }

        private void unblockOthers()
        {
            foreach (Control control in _blockedControls)
                control.Enabled = true;
            _blockedControls.Clear();
        }

        #endregion
    }
}
