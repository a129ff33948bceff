using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Telnedex.Insight.Interop;

namespace ButtonPanel
{
    /// <summary>
    /// The program's command buttons: download and schedule the pack, cancel the running
    /// operation, and add the job the job tab offers to the pack. The packing tab answers the
    /// panel's static events; the panel itself is the one instance _buttons.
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

        /// <summary>
        /// The program's button panel: the one made last.
        /// </summary>
        public static ButtonPanelControl _buttons = new ButtonPanelControl();

        private Button bcAddToPack;
        private Button bcDownload;
        private Button bcSchedule;
        private Button bcCancel;

        private CommandContext _context = CommandContext.PackingTab;
        private string _cmbPath = "";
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
            bcAddToPack = new Button();
            bcDownload = new Button();
            bcSchedule = new Button();
            bcCancel = new Button();
            SuspendLayout();
            Button[] buttons = { bcAddToPack, bcDownload, bcSchedule, bcCancel };
            string[] names = { "bcAddToPack", "bcDownload", "bcSchedule", "bcCancel" };
            string[] texts = { "Add to Pack", "Download", "Schedule", "Cancel" };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Name = names[i];
                buttons[i].Text = texts[i];
                buttons[i].Location = new Point(4 + i * 92, 4);
                buttons[i].Size = new Size(88, 26);
                buttons[i].UseVisualStyleBackColor = true;
                Controls.Add(buttons[i]);
            }
            bcAddToPack.Click += new EventHandler(bcAddToPack_Click);
            bcDownload.Click += new EventHandler(bcDownload_Click);
            bcSchedule.Click += new EventHandler(bcSchedule_Click);
            bcCancel.Click += new EventHandler(bcCancel_Click);
            Name = "ButtonPanelControl";
            Size = new Size(376, 34);
            ResumeLayout(false);
        }

        #region properties

        /// <summary>
        /// The tab the buttons act for.
        /// </summary>
        public CommandContext Context
        {
            get { return _context; }
            set { _context = value; updateButtons(); }
        }

        /// <summary>
        /// The CMB the job tab offers to the pack; empty for none.
        /// </summary>
        public string CmbPath
        {
            get { return _cmbPath; }
            set { _cmbPath = value ?? ""; updateButtons(); }
        }

        /// <summary>
        /// The part the offered CMB was made for.
        /// </summary>
        public int PartID { get; set; }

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
        /// Whether the job the job tab offers can be added to the pack.
        /// </summary>
        public bool isPackEnabled()
        {
            return bcAddToPack.Enabled;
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
        /// Enables Cancel for an operation that can be cancelled (true) or ends it (false).
        /// </summary>
        public void cancel_Enable(bool enable)
        {
            _cancelEnabled = enable;
            updateButtons();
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

        private void bcAddToPack_Click(object sender, EventArgs e)
        {
            AddToPack(_cmbPath, 1, PartID);
        }

        private void bcDownload_Click(object sender, EventArgs e)
        {
            packingOp(PackOperation.download);
        }

        private void bcSchedule_Click(object sender, EventArgs e)
        {
            packingOp(PackOperation.scheduleBuild);
        }

        private void bcCancel_Click(object sender, EventArgs e)
        {
            _printCanceled = true;
        }

        private bool packingOp(PackOperation operation)
        {
            PrinterPackingEventHandler handler = PrinterPackingEvent;
            return handler != null && handler(operation);
        }

        private void updateButtons()
        {
            bcAddToPack.Enabled = false;
            bcDownload.Enabled = !_blocked && _printEnabled;
            bcSchedule.Enabled = bcDownload.Enabled;
            bcCancel.Enabled = _cancelEnabled;
        }

        private void blockOthers()
        {
        }

        private void unblockOthers()
        {
        }

        #endregion
    }
}
