/*
 * Builds a print "pack" of toolpath files (.cmb or .cmb.gz) for a printer inside a WinForms user
 * control. Each added job gets a row in lvPackList and an outline on packingGridControl1, while
 * placement, overlap tests, estimates, saving and sending are delegated to the
 * PackMethods.PackMethod held in _pm. The ListView rows and _pm._cmbList are kept in the same
 * order, and many methods index one by the other, so adds, removals and drag reorders change both
 * together. After most edits the code runs the same tail: an overlap check, redrawPack,
 * selectGridNode and often _pm.resetListPck. Static events from the button panel, option,
 * printer-select and grid controls are wired in the constructor, and ImportSubjects supplies
 * modeler, unit and option objects that later methods read. When _useSacPart is on, a sacrifice
 * tower job is torn down and rebuilt at index 0 around adds, copies and removals.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.Serialization.Formatters.Binary;
using StatusMsgType = commonnet.StatusMsgType;
using PackErrorCode = PackMethods.PackErrorCode;
using PackCompatInfo = PackMethods.PackCompatInfo;
using CmbInfo = PackMethods.CmbInfo;
using CmbFileNameValid = commonnet.CmbFileNameValid;
using commonnet;
using ModelServerTypes;
using System.Threading;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Microsoft.Win32;


namespace PrinterPacking
{

  public partial class PrinterPackingControl : UserControl
  {
    #region Declarations
    /// <summary>
    /// rp and rstr are the two resource managers from DuluthUtil; every user-visible string below
    /// is looked up by key in one of them, so a key's strings live in whichever manager the call
    /// names.
    /// </summary>
    private System.Resources.ResourceManager rp;
    private System.Resources.ResourceManager rstr;
    /// <summary>
    /// Filled by ImportSubjects. Several methods read ModelerType from it without a null check, so
    /// they depend on ImportSubjects having run first.
    /// </summary>
    private ModelerInfo _modelerInfo = null;
    private DisplayUnits _displayUnits = null;
    private LayerResolution _layerResolution = null;
    private ModelerStatusData _modelerStatusData = null;
    private RandDOptions _rndOptions = null;
    /// <summary>
    /// The packing engine: it holds the job list, bounding boxes, cumulative estimates and the
    /// Shift and UnrestrictedPack flags that steer placement.
    /// </summary>
    private PackMethods.PackMethod _pm;

    /// <summary>
    /// These delegates let the handlers re-enter themselves through Control.Invoke when they are
    /// called off the UI thread.
    /// </summary>
    delegate void ModelerTypeChangeHandlerDelegate(object subj, object owner);
    delegate void UpdateEnvelopeSizeDelegate();
    delegate void resetPackWindowDelegate(bool initial);
    /// <summary>
    /// Gutters between packed jobs. The 0.25 defaults are replaced from printer values on a modeler
    /// type change, and the pack options dialog sets X and Y to one shared value.
    /// </summary>
    private double _gutterX = 0.25;
    private double _gutterY = 0.25;
    /// <summary>
    /// The envelope width and height drive the grid scale in rescalePackWindow;
    /// ModelerTypeChangeHandler overwrites them from the printer's build limit.
    /// </summary>
    private double _envelopeHeight = 10.3;    // default values
    private double _envelopeWidth = 10.3;     
    /// <summary>
    /// Pixel width of the drawn envelope, set by rescalePackWindow. Multiplied by _hw it gives the
    /// pixel height that is used to flip Y between grid and job coordinates.
    /// </summary>
    private double _envelopePixel = 300;      // sizing factor, used only for ui
    /// <summary>
    /// Envelope height divided by width; for example a 10 wide by 8 high envelope gives 0.8.
    /// </summary>
    private double _hw = 1.0;
    /// <summary>
    /// Pixels per envelope unit. It converts job coordinates to grid pixels and back by multiplying
    /// or dividing.
    /// </summary>
    private float _sizingFactor;
    private bool _updatePackedList = true;
    /// <summary>
    /// A one-shot flag: gbcPackPreview_Paint rescales the grid on the first paint only, once real
    /// control sizes exist.
    /// </summary>
    private bool _firstPaint = true;
    private bool _packNameFromProgram = false;  // To track whether Pack Name is changed by user or somewhere else by code
    private bool _manualPackName = false;       // To track whether Pack Name is manually entered by user

    /// <summary>
    /// Suppresses the prior-version dialog in ExcludePriorVersionCmb. It is persisted, but
    /// RestoreSettings clears it when the build number changes.
    /// </summary>
    private bool _dontShowPriorVersionDlg = false;

    /// <summary>
    /// When true, PackingOp prints a screenshot after a download or schedule that was not
    /// cancelled.
    /// </summary>
    private bool _autoPrint = false;
    private bool _autoPackCenter = true;
    /// <summary>
    /// Sacrifice tower settings. _sacPartHeight is computed in doAddSacrificeCMB and handed to the
    /// engine through the SacPartParams callback.
    /// </summary>
    private bool _useSacPart = false;
    private bool _fullHeightSacPart = false;
    private double _sacPartHeight = 0.0;
    /// <summary>
    /// Picks .cmb.gz over .cmb as the default save extension and in GetZipCMBExtension.
    /// </summary>
    private bool _zipCMB = true;
    private bool _CMBmergeOrdersByMode = false;
    /// <summary>
    /// The program-written part of the job comment. buildCmbComment writes it before the "!!!!!"
    /// sentinel and the user's text after it.
    /// </summary>
    private string _prgCmbComment = "";
    private string _initialUserComment = "";  // To track whether user modifies Printer Packing comment in UI
    /// <summary>
    /// Stays false until ImportSubjects runs. resetPackWindow and rescalePackWindow skip their
    /// modeler-dependent setup while it is false.
    /// </summary>
    private bool _runtime = false;

    /// <summary>
    /// Paths of renamed copies that AddModel makes in the temp directory. bcClearPack_Click and
    /// Dispose delete them.
    /// </summary>
    private ArrayList _tmpCmbList = new ArrayList();
    /// <summary>
    /// Tip wipe dates are only carried through SaveSettings and RestoreSettings here.
    /// </summary>
    private ArrayList _tipWipeDates = null;

    /// <summary>
    /// Row index currently highlighted as the drop target during a drag, or -1 when there is none.
    /// </summary>
    private int _insertIndex = -1;

    /// <summary>
    /// Static, so it counts across every instance. Each file picked through the open dialog gets
    /// the part ID -_numInserted: the first is -1, the next -2, and so on.
    /// </summary>
    private static int _numInserted = 0;

    //
    //  utility for checking the packed list view selections after grid validation
    //
    private int _selectionSource;
    #endregion

    #region controls
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// The grid draws job outlines in pixels with Y growing downward, which is the reverse of job
    /// coordinates; see drawModel and updateCmbBBoxes for the conversion.
    /// </summary>
    private PackingGrid.PackingGridControl packingGridControl1;
    private commonnet.ClippedPanel gbcEnvSize;
    private System.Windows.Forms.Label lblEnvSize;
    private System.Windows.Forms.Label yEnvSize;
    private System.Windows.Forms.Label xEnvSize;
    private System.Windows.Forms.Label yEnvLabel;
    private System.Windows.Forms.Label xEnvLabel;
    private System.Windows.Forms.Label lcCmbComment;
    private System.Windows.Forms.TextBox cmbComment;
    private System.Windows.Forms.Button bcShowCmbComment;
    private System.Windows.Forms.Button bcRepack;
    private System.Windows.Forms.Button bcCenterPack;
    private System.Windows.Forms.NumericUpDown ncRotateDegrees;
    private System.Windows.Forms.Button bcRotateModelCW;
    private System.Windows.Forms.Button bcRotateModelCCW;
    private System.Windows.Forms.Button bcRotateModel;
    private System.Windows.Forms.SaveFileDialog saveFileDialog1;
    private commonnet.ClippedPanel clippedPanel4;
    private System.Windows.Forms.Panel packPanel;
    private System.Windows.Forms.Button bcClearPack;
    private System.Windows.Forms.Button bcCmbInfo;
    private System.Windows.Forms.Button bcPackOptions;
    private System.Windows.Forms.Label lbPartMatl;
    private System.Windows.Forms.Label lbSupportMatl;
    private System.Windows.Forms.Label lbPartVolume;
    private System.Windows.Forms.Label lbSupportVolume;
    /// <summary>
    /// Column 0 holds the engine's model number as text and is parsed back with int.Parse. Column 1
    /// holds the display name. Row order matches _pm._cmbList.
    /// </summary>
    private System.Windows.Forms.ListView lvPackList;
    private System.Windows.Forms.ColumnHeader colNumber;
    private System.Windows.Forms.ColumnHeader colName;
    private System.Windows.Forms.Label lcTimeLabel;
    private System.Windows.Forms.ToolTip toolTip1;
    private commonnet.ClippedPanel gbcPackPreview;
    private System.Windows.Forms.Button bcSavePack;
    private System.Windows.Forms.Button bcRemoveModel;
    private System.Windows.Forms.Button bcCopyModel;
    private System.Windows.Forms.Button bcAddModel;
    private System.Windows.Forms.TextBox tbPackName;
    private System.Windows.Forms.Label lcTimeEstimate;
    private System.Windows.Forms.Label lcPackNameLabel;
    private System.Windows.Forms.OpenFileDialog openFileDialog1;
    private System.Windows.Forms.PrintDialog printDialog1;
    private System.Windows.Forms.Button bcEstimateOnly;
    #endregion


    //////////////////////////////////////////////////////////////////////
    //    Custom Events
    //////////////////////////////////////////////////////////////////////
    #region custom events
    //    PrintScreenEvent
    public delegate void PrintScreenEventHandler();
    public event PrintScreenEventHandler PrintScreenEvent;
    protected void raise_PrintScreenEvent()
    {
      // Copying the delegate to a local before the null test means an unsubscribe between the test
      // and the call cannot leave a null to invoke.
      PrintScreenEventHandler handler = PrintScreenEvent;
      if (handler != null)
        handler();
    }

    //    AddToScheduleEvent
    public delegate void AddToScheduleHandler(string s);
    /// <summary>
    /// Raised by PackingOp for scheduleBuild, carrying the saved job name.
    /// </summary>
    public event AddToScheduleHandler AddToScheduleEvent;
    protected void raise_AddToScheduleEvent(string jobName)
    {
      AddToScheduleHandler handler = AddToScheduleEvent;
      if (handler != null)
        handler(jobName);
    }
    #endregion

    ///////////////////////////////////////////////////////////////////
    //    Constructor
    ///////////////////////////////////////////////////////////////////
    #region constructor

    public PrinterPackingControl()
    {

      // InitializeComponent has to run first, because every line after it touches designer-created
      // controls.
      InitializeComponent();

     // Load resource strings
      rp = DuluthUtil.GetApplicationResources();
      rstr = DuluthUtil.GetStringResources();
      gbcPackPreview.Text = rp.GetString("PrinterPacking.gbcPackPreview.Text");
      // Unless either application check is true, the extra buttons are shown and ten controls
      // shift up to close the gap. Otherwise the estimate button and the envelope size panel are
      // hidden.
      if (!DuluthUtil.IsCatalystEX() && !DuluthUtil.IsDesignjet3D()) {
        bcCmbInfo.Visible = true;
        bcPackOptions.Visible = true;
        bcCenterPack.Visible = true;
        bcEstimateOnly.Visible = true;
        // Move buttons up to avoid spaces
        Control[] moveCtrl = new Control[] { bcAddModel, bcCopyModel, bcRemoveModel, bcRepack,
                                             ncRotateDegrees, bcRotateModelCW, 
                                             bcRotateModelCCW, bcRotateModel, bcCenterPack, bcCmbInfo};
        // Each listed control moves 24 px up; for example a button at Y 120 ends at Y 96.
        for (int i = 0; i < moveCtrl.Length; i++) {
          Control ctrl = moveCtrl[i];
          Point loc = ctrl.Location; loc.Y -= 24; ctrl.Location = loc;
        }
        // bcClearPack takes bcPackOptions' position moved down 30 px, keeping the same X.
        Point move = bcPackOptions.Location; move.Y += 30; bcClearPack.Location = move;  
      }
      else {
        bcEstimateOnly.Visible = false;
        gbcEnvSize.Visible = false;
      }
      bcRepack.Visible = true;

      // These assignments repeat the field initializers, so resetPackWindow(true) below sees the
      // 10.3 by 10.3 envelope and 300 px defaults.
      _modelerInfo = null;
      _displayUnits = null;
      _rndOptions = null;
      _pm = new PackMethods.PackMethod();
      _gutterX = 0.25;
      _gutterY = 0.25;
      _autoPrint = false;
      _autoPackCenter = true;
      _useSacPart = false;
      _fullHeightSacPart = false;
      _sacPartHeight = 0;
      _zipCMB = true;
      _CMBmergeOrdersByMode = false;
      _envelopeHeight = 10.3;
      _envelopeWidth = 10.3;
      _envelopePixel = 300.0;
      _hw = 1.0;
      _updatePackedList = true;
      _firstPaint = true;
      _selectionSource = 0;
      _packNameFromProgram = false;
      _manualPackName = false;
      _dontShowPriorVersionDlg = false;
      _prgCmbComment = "";
      _initialUserComment = "";
      _tmpCmbList = new ArrayList();
      _insertIndex = -1;

      // Initialize packing window
      resetPackWindow(true);

      // for packing methods
      ButtonPanel.ButtonPanelControl.PrinterPackingEvent += new ButtonPanel.ButtonPanelControl.PrinterPackingEventHandler(PackingOp);
      // The events are static, so every constructed control adds its own handlers and each raise
      // reaches all of them. The button panel drives packing, adding, counts and compatibility
      // through these handlers.
      ButtonPanel.ButtonPanelControl.AddToPackEvent += new ButtonPanel.ButtonPanelControl.AddToPackEventHandler(AddToPack);
      ButtonPanel.ButtonPanelControl.PartsInPackEvent += new ButtonPanel.ButtonPanelControl.PartsInPackEventHandler(getPackCount);
      ButtonPanel.ButtonPanelControl.PackCompatibleEvent += new ButtonPanel.ButtonPanelControl.PackCompatibleEventHandler(isPackCompatible);
      ButtonPanel.ButtonPanelControl.CmbInPackEvent += new ButtonPanel.ButtonPanelControl.CmbInPackEventHandler(isPartPacked);
      PrinterOptions.PrinterOptionsControl.ClearPackEvent += new PrinterOptions.PrinterOptionsControl.ClearPackEventHandler(ClearPack);
      PrinterOptions.PrinterOptionsControl.PartsInPackEvent += new PrinterOptions.PrinterOptionsControl.PartsInPackEventHandler(getPackCount);
      PrinterOptions.PrinterOptionsControl.PackCompatibleEvent += new PrinterOptions.PrinterOptionsControl.PackCompatibleEventHandler(isPackCompatible);

      PrinterSelect.PrinterSelectControl.ClearPackEvent += new PrinterSelect.PrinterSelectControl.ClearPackEventHandler(ClearPack);
      PrinterSelect.PrinterSelectControl.PartsInPackEvent += new PrinterSelect.PrinterSelectControl.PartsInPackEventHandler(getPackCount);
      PrinterSelect.PrinterSelectControl.PackCompatibleEvent += new PrinterSelect.PrinterSelectControl.PackCompatibleEventHandler(isPackCompatible);

      // for grid methods
      PackingGrid.PackingGridControl.GridSelectionChangedEvent += new PackingGrid.PackingGridControl.GridSelectionChangedEventHandler(selectedPartsChanged);
      // Selection and drag moves made on the grid come back through selectedPartsChanged and
      // selectedPartsMoved, which update the list and the engine.
      PackingGrid.PackingGridControl.SelectedPartsMovedEvent += new PackingGrid.PackingGridControl.SelectedPartsMovedEventHandler(selectedPartsMoved);

      // for ExcludePriorVersion
      _pm.DisallowCmbPriorVersionEvent += new PackMethods.PackMethod.DisallowCmbPriorVersionHandler(ExcludePriorVersionCmb);

      // Sac Part Delegate
      _pm.SetSacPartParamsCB(new PackMethods.SacPartParamDelegate(SacPartParams));

    }
    #endregion

    ///////////////////////////////////////////////////////////////
    //  Packing window initialization
    ///////////////////////////////////////////////////////////////
    #region init pack window

    //////////////////////////////////////////////////////////////////
    // Update the sacrifice tower
    //     //  Step 1 : Clear Sacrifice Tower
    //     //  STep 2 : recalculate the layerLimit and AddModel
    //////////////////////////////////////////////////////////////////
    public void ClearSacrifice()
    {
      // Removes the sacrifice tower job. It first finds the tower's file path; if several entries
      // are flagged, the last one's path wins.
      int numModels = _pm.PartCount(), removeIndex;
      CmbInfo removeCmb;
      bool OKtoDeleteSacCMB = true;
      string actualCMBSacFilename = string.Empty;
      // The scan runs over engine entries, not list rows, because only CmbInfo carries the
      // sacrificePart flag.
      for (removeIndex = 0; removeIndex < numModels; removeIndex++) {
        removeCmb = _pm._cmbList[removeIndex];
        if (removeCmb.sacrificePart) {
          actualCMBSacFilename = removeCmb.originalPath;
        }
      }
      // An empty path means no tower is in the pack, and the method does nothing.
      if (actualCMBSacFilename.Length != 0) {
        // Check to make sure the sac CMB name is not the same as a CMB added to the pack ...
        for (removeIndex = 0; removeIndex < numModels; removeIndex++) {
          // If an ordinary job was loaded from the same file as the tower, the file must stay on
          // disk, so deletion is switched off.
          removeCmb = _pm._cmbList[removeIndex];
          if (!removeCmb.sacrificePart)
            if (removeCmb.originalPath == actualCMBSacFilename)
              OKtoDeleteSacCMB = false;
        }

        // Rows are collected first and removed afterwards, because removing from lvPackList.Items
        // inside this foreach would break the enumeration.
        List<ListViewItem> removeList = new List<ListViewItem>();
        foreach (ListViewItem item in lvPackList.Items) {
          // Identify items to remove
          numModels = _pm.PartCount();
          // Column 0 is parsed as an integer model number and matched against the engine's
          // modelNumber to find tower rows.
          int itemNumber = int.Parse(item.SubItems[0].Text);
          for (removeIndex = 0; removeIndex < numModels; removeIndex++) {
            removeCmb = _pm._cmbList[removeIndex];
            if (removeCmb.modelNumber == itemNumber && removeCmb.sacrificePart) {
              removeList.Add(item);
              // The tower file is deleted only when it exists and no regular job shares its path.
              if (System.IO.File.Exists(removeCmb.originalPath) && OKtoDeleteSacCMB)
                System.IO.File.Delete(removeCmb.originalPath);
            }
          }
        }
        // sacOnly true stops removeModels from calling doAddSacrificeCommon. That call would
        // otherwise rebuild the tower that is being removed.
        removeModels(removeList, true);
      }
    }

    /// <summary>
    /// Rebuilds the tower. Any old one is cleared, FindMaxChangeLevel gives a layer count, and with
    /// a non-zero count and at least one job a tower file is made from the first job's slice
    /// settings.
    /// </summary>
    public PackErrorCode doAddSacrificeCMB(bool recalcHeight) {
      StringBuilder outLine = new StringBuilder(200);
      CmbInfo pcmb;
      int useLayers;

      ClearSacrifice();       // First Clear any old sac CMBs ...
      useLayers = FindMaxChangeLevel(recalcHeight);
      // A layer count of zero means no tower is built and the result is none.
      if (useLayers != 0) {
        if (_pm.PartCount() == 0)
          return PackErrorCode.none;

        // After ClearSacrifice, entry 0 is an ordinary job, so the tower copies its slice height,
        // layer heights, shrink and bead area.
        pcmb = _pm._cmbList[0];
        Module1.makeSacrificeCMB(pcmb.fullPath, useLayers, 0, pcmb.sliceHeight, pcmb.zFirstLayer, pcmb.zSecondLayer, pcmb.zShrink, pcmb.firstLayerBeadArea, outLine);
        // Tower height is sliceHeight*(useLayers-2)+zSecondLayer. For example, slice 0.01, 102
        // layers and second layer 0.013 give 1.0+0.013 = 1.013.
        _sacPartHeight = (pcmb.sliceHeight * (useLayers - 2)) + pcmb.zSecondLayer;
        // makeSacrificeCMB writes the output path into outLine, and that path is added like any
        // job file with part ID 0.
        PackErrorCode error = AddModel(outLine.ToString(), 0);  // Add the Sac Model as the last CMB (To turn off autorotation) ...
        int index = (getPackCount() - 1);
        // The new tower row is moved from the end to index 0. Drag-and-drop and CopyPackModel both
        // rely on the tower sitting in front.
        MoveSelectedItemTo(index, 0);                    // Move the sac to the front of the list ...
        return error;
      }
      return PackErrorCode.none;
    }

    /// <summary>
    /// Wraps the rebuild with a recomputed height and redraws the grid; removeModels, AddToPack and
    /// the copy path call it.
    /// </summary>
    public PackErrorCode doAddSacrificeCommon() {
      PackErrorCode error = doAddSacrificeCMB(true);
      redrawPack();
      return error;
    }
    #endregion

    //////////////////////////////////////////////////////////////////////
    //    Subscriber functions
    //////////////////////////////////////////////////////////////////////

    #region Subscriber functions

    ////////////////////////////////////////////////////////////////////
    //    
    //     Empty, as there should be no unique Pack settings per job ...
    ////////////////////////////////////////////////////////////////////
    public void ExportSubjects(ArrayList subjects)
    {
    }

    /// <summary>
    /// Recognises each subject by its runtime type name, keeps a reference, and subscribes to
    /// change events for modeler type and display units.
    /// </summary>
    public void ImportSubjects(ArrayList subjects)
    {
      if (subjects.Count != 0) {
        foreach (var subject in subjects) {
          // GetType returns the runtime type, so an object of a derived class with another name
          // matches none of these branches.
          string typeName = subject.GetType().ToString();
          if (typeName.Equals("commonnet.ModelerInfo")) {
            _modelerInfo = (ModelerInfo)subject;
            // Calling ImportSubjects twice with the same object attaches the handler twice, and
            // the handler then runs twice per change.
            _modelerInfo.ModelerTypeChangeEvent += new ModelerInfo.ModelerTypeEventHandler(ModelerTypeChangeHandler);
          }
          else if (typeName.Equals("commonnet.DisplayUnits")) {
            _displayUnits = (DisplayUnits)subject;
            _displayUnits.UnitChangeEvent += new DisplayUnits.DisplayUnitEventHandler(DisplayUnitChangeHandler);
          }
          else if (typeName.Equals("commonnet.LayerResolution")) {
            _layerResolution = (LayerResolution)subject;
          }
          else if (typeName.Equals("commonnet.RandDOptions")) {
            _rndOptions = (RandDOptions)subject;
            // The same options object is also given to the engine, so the overlap-download
            // permission read here and inside _pm is one value.
            _pm.RndOptions = (RandDOptions)subject;
          }
          else if (typeName.Equals("commonnet.ModelerStatusData")) {
            // Use this subscriber to read the locked state of the printer + running state of the controller
            _modelerStatusData = (ModelerStatusData)subject;
          }
        }
      }
      // The engine receives the whole list, including an empty one. _runtime is set after that,
      // which turns on the modeler-dependent grid setup.
      _pm.ImportSubjects(subjects);
      _runtime = true;  // used for when trapping resize routines for splitters for NET3.5
    }

    ////////////////////////////////////////////////////////////////////
    //    
    //    packing options serialization
    ////////////////////////////////////////////////////////////////////
    public void SaveSettings(BinaryFormatter bf, FileStream fs)
    {
      // Writes one settings object with BinaryFormatter. RestoreSettings reads exactly one object
      // back, so the two must stay paired on the same stream position.
      PrinterPackingSettings settings = new PrinterPackingSettings();
      // The stored build is the Revision part of the entry assembly's version.
      settings.LastBuild = getBuildNumber();
      settings.DontShow = _dontShowPriorVersionDlg;
      settings.PrintOnDownload = _autoPrint;
      settings.UseSacPart = _useSacPart;
      settings.FullHeightSacPart = _fullHeightSacPart;
      settings.TipWipeDates = _tipWipeDates;

      bf.Serialize(fs, settings);
    }

    public void RestoreSettings(BinaryFormatter bf, FileStream fs)
    {
      PrinterPackingSettings settings;
      // The "as" cast gives null when the stream holds another type, and the next line would then
      // throw NullReferenceException.
      settings = bf.Deserialize(fs) as PrinterPackingSettings;
      int lastBuild = settings.LastBuild;
      _autoPrint = settings.PrintOnDownload;
      _useSacPart = settings.UseSacPart;
      _fullHeightSacPart = settings.FullHeightSacPart;
      // A changed build brings the prior-version dialog back. For example, a saved revision 120
      // loaded under revision 121 clears DontShow.
      if (lastBuild != getBuildNumber())
        _dontShowPriorVersionDlg = false;
      else
        _dontShowPriorVersionDlg = settings.DontShow;
      _tipWipeDates = settings.TipWipeDates;
      // The gutter is formatted with the invariant culture, so the interpreter always gets a '.'
      // decimal point, for example "SetGutter 0.25".
      Module1.doSpdqCmd(String.Format("SetGutter {0}",  _gutterX.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                         null, 0);
     }

    //////////////////////////////////////////////////////////////////////
    //    modeler type changed: read envelope and gutter, reset the pack
    //////////////////////////////////////////////////////////////////////
    private void ModelerTypeChangeHandler(object subj, object owner)
    {
      // Modeler type events may arrive off the UI thread. Invoke re-runs this method on the UI
      // thread and blocks until it finishes.
      if (this.InvokeRequired) {
        this.Invoke(new ModelerTypeChangeHandlerDelegate(ModelerTypeChangeHandler), new object[] { subj, owner });
      } else {
        // The pack is emptied first, so jobs placed for the old envelope are dropped before the
        // sizes change.
        ClearPack();
        StringBuilder printerResponse = new StringBuilder(100);
        char[] cmdseparator = new Char[] { ' ' };

        Module1.doInsightCmd("set $::modelerType:buildLimit", printerResponse, printerResponse.Capacity);
        // The reply is split on spaces; tokens 1 and 2 are width and height and token 0 is
        // skipped. A reply with tokens A, 10 and 8 gives width 10 and height 8.
        string[] cmdparms = printerResponse.ToString().Split(cmdseparator);
        _envelopeWidth = double.Parse(cmdparms[1], CultureInfo.InvariantCulture);
        _envelopeHeight = double.Parse(cmdparms[2], CultureInfo.InvariantCulture);
        UpdateEnvelopeSize();

        // The shared builder is emptied before it is reused, so each parse sees only what the next
        // command put in it.
        printerResponse.Remove(0, printerResponse.Length);
        Module1.doInsightCmd("set $::modelerType:packGutterX", printerResponse, printerResponse.Capacity);
        _gutterX = double.Parse(printerResponse.ToString(), CultureInfo.InvariantCulture);
        printerResponse.Remove(0, printerResponse.Length);
        Module1.doInsightCmd("set $::modelerType:packGutterY", printerResponse, printerResponse.Capacity);
        _gutterY = double.Parse(printerResponse.ToString(), CultureInfo.InvariantCulture);

        // The gutter and envelope go to the interpreter first, then to the engine and the grid.
        // resetPackWindow(false) then rescales using the new sizes.
        Module1.doSpdqCmd(String.Format("SetGutter {0}", _gutterX.ToString(CultureInfo.InvariantCulture)), null, 0);
        Module1.doSpdqCmd(String.Format("SetEnvelopeSize {0} {1}",
                                        _envelopeWidth.ToString(CultureInfo.InvariantCulture),
                                        _envelopeHeight.ToString(CultureInfo.InvariantCulture)), null, 0);
        // The engine takes height before width, so the argument order here matters.
        _pm.printerDimensions(_envelopeHeight, _envelopeWidth, _gutterX, _gutterY);
        packingGridControl1.printerDimensions(_envelopeHeight, _envelopeWidth);
        resetPackWindow(false);
        Debug.WriteLine("Printer Packing - modeler type change");
      }
    }

    /// <summary>
    /// Unit changes only relabel things: volumes in the estimate and envelope dimensions are
    /// reformatted in the new units.
    /// </summary>
    private void DisplayUnitChangeHandler(object subj, object owner)
    {
      updateTimeEstimate();
      UpdateEnvelopeSize();
    }

    #endregion

    #region Windows Form Designer generated code
    /// <summary>
    /// Designer code. Sizes, positions and texts come from the resource file through
    /// ApplyResources, and the click, drag and validation handlers are attached here.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterPackingControl));
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.bcSavePack = new System.Windows.Forms.Button();
      this.bcRemoveModel = new System.Windows.Forms.Button();
      this.bcCopyModel = new System.Windows.Forms.Button();
      this.bcAddModel = new System.Windows.Forms.Button();
      this.tbPackName = new System.Windows.Forms.TextBox();
      this.lcTimeEstimate = new System.Windows.Forms.Label();
      this.lcPackNameLabel = new System.Windows.Forms.Label();
      this.bcClearPack = new System.Windows.Forms.Button();
      this.bcPackOptions = new System.Windows.Forms.Button();
      this.bcCmbInfo = new System.Windows.Forms.Button();
      this.bcEstimateOnly = new System.Windows.Forms.Button();
      this.lbSupportVolume = new System.Windows.Forms.Label();
      this.lbPartVolume = new System.Windows.Forms.Label();
      this.lbSupportMatl = new System.Windows.Forms.Label();
      this.lbPartMatl = new System.Windows.Forms.Label();
      this.lcTimeLabel = new System.Windows.Forms.Label();
      this.bcShowCmbComment = new System.Windows.Forms.Button();
      this.cmbComment = new System.Windows.Forms.TextBox();
      this.lcCmbComment = new System.Windows.Forms.Label();
      this.bcRepack = new System.Windows.Forms.Button();
      this.bcCenterPack = new System.Windows.Forms.Button();
      this.bcRotateModel = new System.Windows.Forms.Button();
      this.bcRotateModelCCW = new System.Windows.Forms.Button();
      this.bcRotateModelCW = new System.Windows.Forms.Button();
      this.ncRotateDegrees = new System.Windows.Forms.NumericUpDown();
      this.lvPackList = new System.Windows.Forms.ListView();
      this.colNumber = new System.Windows.Forms.ColumnHeader();
      this.colName = new System.Windows.Forms.ColumnHeader();
      this.gbcPackPreview = new commonnet.ClippedPanel();
      this.gbcEnvSize = new commonnet.ClippedPanel();
      this.lblEnvSize = new System.Windows.Forms.Label();
      this.yEnvSize = new System.Windows.Forms.Label();
      this.xEnvSize = new System.Windows.Forms.Label();
      this.yEnvLabel = new System.Windows.Forms.Label();
      this.xEnvLabel = new System.Windows.Forms.Label();
      this.packPanel = new System.Windows.Forms.Panel();
      this.packingGridControl1 = new PackingGrid.PackingGridControl();
      this.clippedPanel4 = new commonnet.ClippedPanel();
      this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
      this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
      this.printDialog1 = new System.Windows.Forms.PrintDialog();
      ((System.ComponentModel.ISupportInitialize)(this.ncRotateDegrees)).BeginInit();
      this.gbcPackPreview.SuspendLayout();
      this.gbcEnvSize.SuspendLayout();
      this.packPanel.SuspendLayout();
      this.clippedPanel4.SuspendLayout();
      this.SuspendLayout();
      // 
      // bcSavePack
      // 
      resources.ApplyResources(this.bcSavePack, "bcSavePack");
      this.bcSavePack.BackColor = System.Drawing.SystemColors.Control;
      this.bcSavePack.Name = "bcSavePack";
      this.toolTip1.SetToolTip(this.bcSavePack, resources.GetString("bcSavePack.ToolTip"));
      this.bcSavePack.UseVisualStyleBackColor = false;
      this.bcSavePack.Click += new System.EventHandler(this.bcSavePack_Click);
      // 
      // bcRemoveModel
      // 
      resources.ApplyResources(this.bcRemoveModel, "bcRemoveModel");
      this.bcRemoveModel.BackColor = System.Drawing.SystemColors.Control;
      this.bcRemoveModel.Name = "bcRemoveModel";
      this.toolTip1.SetToolTip(this.bcRemoveModel, resources.GetString("bcRemoveModel.ToolTip"));
      this.bcRemoveModel.UseVisualStyleBackColor = false;
      this.bcRemoveModel.Click += new System.EventHandler(this.bcRemoveModel_Click);
      // 
      // bcCopyModel
      // 
      resources.ApplyResources(this.bcCopyModel, "bcCopyModel");
      this.bcCopyModel.BackColor = System.Drawing.SystemColors.Control;
      this.bcCopyModel.Name = "bcCopyModel";
      this.toolTip1.SetToolTip(this.bcCopyModel, resources.GetString("bcCopyModel.ToolTip"));
      this.bcCopyModel.UseVisualStyleBackColor = false;
      this.bcCopyModel.Click += new System.EventHandler(this.bcCopyModel_Click);
      // 
      // bcAddModel
      // 
      resources.ApplyResources(this.bcAddModel, "bcAddModel");
      this.bcAddModel.BackColor = System.Drawing.SystemColors.Control;
      this.bcAddModel.Name = "bcAddModel";
      this.toolTip1.SetToolTip(this.bcAddModel, resources.GetString("bcAddModel.ToolTip"));
      this.bcAddModel.UseVisualStyleBackColor = false;
      this.bcAddModel.Click += new System.EventHandler(this.bcAddModel_Click);
      // 
      // tbPackName
      // 
      resources.ApplyResources(this.tbPackName, "tbPackName");
      this.tbPackName.Name = "tbPackName";
      this.toolTip1.SetToolTip(this.tbPackName, resources.GetString("tbPackName.ToolTip"));
      this.tbPackName.TextChanged += new System.EventHandler(this.tbPackName_TextChanged);
      this.tbPackName.Validating += new System.ComponentModel.CancelEventHandler(this.tbPackName_Validating);
      // 
      // lcTimeEstimate
      // 
      this.lcTimeEstimate.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this.lcTimeEstimate, "lcTimeEstimate");
      this.lcTimeEstimate.Name = "lcTimeEstimate";
      this.toolTip1.SetToolTip(this.lcTimeEstimate, resources.GetString("lcTimeEstimate.ToolTip"));
      // 
      // lcPackNameLabel
      // 
      this.lcPackNameLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this.lcPackNameLabel, "lcPackNameLabel");
      this.lcPackNameLabel.Name = "lcPackNameLabel";
      this.toolTip1.SetToolTip(this.lcPackNameLabel, resources.GetString("lcPackNameLabel.ToolTip"));
      // 
      // bcClearPack
      // 
      resources.ApplyResources(this.bcClearPack, "bcClearPack");
      this.bcClearPack.BackColor = System.Drawing.SystemColors.Control;
      this.bcClearPack.Name = "bcClearPack";
      this.toolTip1.SetToolTip(this.bcClearPack, resources.GetString("bcClearPack.ToolTip"));
      this.bcClearPack.UseVisualStyleBackColor = false;
      this.bcClearPack.Click += new System.EventHandler(this.bcClearPack_Click);
      // 
      // bcPackOptions
      // 
      resources.ApplyResources(this.bcPackOptions, "bcPackOptions");
      this.bcPackOptions.BackColor = System.Drawing.SystemColors.Control;
      this.bcPackOptions.Name = "bcPackOptions";
      this.toolTip1.SetToolTip(this.bcPackOptions, resources.GetString("bcPackOptions.ToolTip"));
      this.bcPackOptions.UseVisualStyleBackColor = false;
      this.bcPackOptions.Click += new System.EventHandler(this.bcPackOptions_Click);
      // 
      // bcCmbInfo
      // 
      resources.ApplyResources(this.bcCmbInfo, "bcCmbInfo");
      this.bcCmbInfo.BackColor = System.Drawing.SystemColors.Control;
      this.bcCmbInfo.Name = "bcCmbInfo";
      this.toolTip1.SetToolTip(this.bcCmbInfo, resources.GetString("bcCmbInfo.ToolTip"));
      this.bcCmbInfo.UseVisualStyleBackColor = false;
      this.bcCmbInfo.Click += new System.EventHandler(this.bcCmbInfo_Click);
      // 
      // lbSupportVolume
      // 
      resources.ApplyResources(this.lbSupportVolume, "lbSupportVolume");
      this.lbSupportVolume.Name = "lbSupportVolume";
      this.toolTip1.SetToolTip(this.lbSupportVolume, resources.GetString("lbSupportVolume.ToolTip"));
      // 
      // lbPartVolume
      // 
      resources.ApplyResources(this.lbPartVolume, "lbPartVolume");
      this.lbPartVolume.Name = "lbPartVolume";
      this.toolTip1.SetToolTip(this.lbPartVolume, resources.GetString("lbPartVolume.ToolTip"));
      // 
      // lbSupportMatl
      // 
      resources.ApplyResources(this.lbSupportMatl, "lbSupportMatl");
      this.lbSupportMatl.Name = "lbSupportMatl";
      this.toolTip1.SetToolTip(this.lbSupportMatl, resources.GetString("lbSupportMatl.ToolTip"));
      // 
      // lbPartMatl
      // 
      resources.ApplyResources(this.lbPartMatl, "lbPartMatl");
      this.lbPartMatl.Name = "lbPartMatl";
      this.toolTip1.SetToolTip(this.lbPartMatl, resources.GetString("lbPartMatl.ToolTip"));
      // 
      // lcTimeLabel
      // 
      resources.ApplyResources(this.lcTimeLabel, "lcTimeLabel");
      this.lcTimeLabel.Name = "lcTimeLabel";
      this.toolTip1.SetToolTip(this.lcTimeLabel, resources.GetString("lcTimeLabel.ToolTip"));
      // 
      // bcShowCmbComment
      // 
      this.bcShowCmbComment.BackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources(this.bcShowCmbComment, "bcShowCmbComment");
      this.bcShowCmbComment.Name = "bcShowCmbComment";
      this.toolTip1.SetToolTip(this.bcShowCmbComment, resources.GetString("bcShowCmbComment.ToolTip"));
      this.bcShowCmbComment.UseVisualStyleBackColor = false;
      this.bcShowCmbComment.Click += new System.EventHandler(this.bcShowCmbComment_Click);
      // 
      // cmbComment
      // 
      resources.ApplyResources(this.cmbComment, "cmbComment");
      this.cmbComment.Name = "cmbComment";
      this.toolTip1.SetToolTip(this.cmbComment, resources.GetString("cmbComment.ToolTip"));
      // 
      // lcCmbComment
      // 
      resources.ApplyResources(this.lcCmbComment, "lcCmbComment");
      this.lcCmbComment.Name = "lcCmbComment";
      this.toolTip1.SetToolTip(this.lcCmbComment, resources.GetString("lcCmbComment.ToolTip"));
      // 
      // bcRepack
      // 
      resources.ApplyResources(this.bcRepack, "bcRepack");
      this.bcRepack.BackColor = System.Drawing.SystemColors.Control;
      this.bcRepack.Name = "bcRepack";
      this.toolTip1.SetToolTip(this.bcRepack, resources.GetString("bcRepack.ToolTip"));
      this.bcRepack.UseVisualStyleBackColor = false;
      this.bcRepack.Click += new System.EventHandler(this.bcRepack_Click);
      // 
      // bcCenterPack
      // 
      resources.ApplyResources(this.bcCenterPack, "bcCenterPack");
      this.bcCenterPack.BackColor = System.Drawing.SystemColors.Control;
      this.bcCenterPack.Name = "bcCenterPack";
      this.toolTip1.SetToolTip(this.bcCenterPack, resources.GetString("bcCenterPack.ToolTip"));
      this.bcCenterPack.UseVisualStyleBackColor = false;
      this.bcCenterPack.Visible = false;
      this.bcCenterPack.Click += new System.EventHandler(this.bcCenterPack_Click);
      // 
      // bcRotateModel
      // 
      resources.ApplyResources(this.bcRotateModel, "bcRotateModel");
      this.bcRotateModel.BackColor = System.Drawing.SystemColors.Control;
      this.bcRotateModel.Name = "bcRotateModel";
      this.toolTip1.SetToolTip(this.bcRotateModel, resources.GetString("bcRotateModel.ToolTip"));
      this.bcRotateModel.UseVisualStyleBackColor = false;
      this.bcRotateModel.Click += new System.EventHandler(this.bcRotateModel_Click);
      // 
      // bcRotateModelCCW
      // 
      resources.ApplyResources(this.bcRotateModelCCW, "bcRotateModelCCW");
      this.bcRotateModelCCW.BackColor = System.Drawing.SystemColors.Control;
      this.bcRotateModelCCW.Name = "bcRotateModelCCW";
      this.toolTip1.SetToolTip(this.bcRotateModelCCW, resources.GetString("bcRotateModelCCW.ToolTip"));
      this.bcRotateModelCCW.UseVisualStyleBackColor = false;
      this.bcRotateModelCCW.Click += new System.EventHandler(this.bcRotateModel_Click);
      // 
      // bcRotateModelCW
      // 
      resources.ApplyResources(this.bcRotateModelCW, "bcRotateModelCW");
      this.bcRotateModelCW.BackColor = System.Drawing.SystemColors.Control;
      this.bcRotateModelCW.Name = "bcRotateModelCW";
      this.toolTip1.SetToolTip(this.bcRotateModelCW, resources.GetString("bcRotateModelCW.ToolTip"));
      this.bcRotateModelCW.UseVisualStyleBackColor = false;
      this.bcRotateModelCW.Click += new System.EventHandler(this.bcRotateModelCW_Click);
      // 
      // ncRotateDegrees
      // 
      resources.ApplyResources(this.ncRotateDegrees, "ncRotateDegrees");
      this.ncRotateDegrees.Maximum = new decimal(new int[] { 360, 0, 0, 0 });
      this.ncRotateDegrees.Name = "ncRotateDegrees";
      this.toolTip1.SetToolTip(this.ncRotateDegrees, resources.GetString("ncRotateDegrees.ToolTip"));
      this.ncRotateDegrees.Value = new decimal(new int[] { 90, 0, 0, 0 });
      // 
      // lvPackList
      // 
      this.lvPackList.AllowDrop = true;
      resources.ApplyResources(this.lvPackList, "lvPackList");
      this.lvPackList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colNumber,
            this.colName});
      this.lvPackList.FullRowSelect = true;
      this.lvPackList.HideSelection = false;
      this.lvPackList.Name = "lvPackList";
      this.lvPackList.ShowItemToolTips = true;
      this.toolTip1.SetToolTip(this.lvPackList, resources.GetString("lvPackList.ToolTip"));
      this.lvPackList.UseCompatibleStateImageBehavior = false;
      this.lvPackList.View = System.Windows.Forms.View.Details;
      this.lvPackList.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lvPackList_ItemDrag);
      this.lvPackList.SelectedIndexChanged += new System.EventHandler(this.lvPackList_SelectedIndexChanged);
      this.lvPackList.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvPackList_DragDrop);
      this.lvPackList.DragEnter += new System.Windows.Forms.DragEventHandler(this.lvPackList_DragEnter);
      this.lvPackList.DragOver += new System.Windows.Forms.DragEventHandler(this.lvPackList_DragOver);
      this.lvPackList.DragLeave += new System.EventHandler(this.lvPackList_DragLeave);
      // 
      // colNumber
      // 
      resources.ApplyResources(this.colNumber, "colNumber");
      // 
      // colName
      // 
      resources.ApplyResources(this.colName, "colName");
      // 
      // gbcPackPreview
      // 
      resources.ApplyResources(this.gbcPackPreview, "gbcPackPreview");
      this.gbcPackPreview.BackColor = System.Drawing.SystemColors.ControlLightLight;
      this.gbcPackPreview.ClipBottomLeft = false;
      this.gbcPackPreview.ClipBottomRight = false;
      this.gbcPackPreview.ClipTopLeft = false;
      this.gbcPackPreview.ClipTopRight = false;
      this.gbcPackPreview.ColoredBorder = false;
      this.gbcPackPreview.Controls.Add(this.bcEstimateOnly);
      this.gbcPackPreview.Controls.Add(this.bcRepack);
      this.gbcPackPreview.Controls.Add(this.bcCenterPack);
      this.gbcPackPreview.Controls.Add(this.ncRotateDegrees);
      this.gbcPackPreview.Controls.Add(this.bcRotateModelCW);
      this.gbcPackPreview.Controls.Add(this.bcRotateModelCCW);
      this.gbcPackPreview.Controls.Add(this.bcClearPack);
      this.gbcPackPreview.Controls.Add(this.bcPackOptions);
      this.gbcPackPreview.Controls.Add(this.bcCmbInfo);
      this.gbcPackPreview.Controls.Add(this.packPanel);
      this.gbcPackPreview.Controls.Add(this.bcRotateModel);
      this.gbcPackPreview.Controls.Add(this.bcSavePack);
      this.gbcPackPreview.Controls.Add(this.bcRemoveModel);
      this.gbcPackPreview.Controls.Add(this.bcCopyModel);
      this.gbcPackPreview.Controls.Add(this.bcAddModel);
      this.gbcPackPreview.Controls.Add(this.gbcEnvSize);
      this.gbcPackPreview.Name = "gbcPackPreview";
      this.gbcPackPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.gbcPackPreview_Paint);
      this.gbcPackPreview.Resize += new System.EventHandler(this.packPanel_Resize);
      // 
      // gbcEnvSize
      // 
      this.gbcEnvSize.BackColor = System.Drawing.SystemColors.ControlLightLight;
      this.gbcEnvSize.ClipBottomLeft = false;
      this.gbcEnvSize.ClipBottomRight = false;
      this.gbcEnvSize.ClipTopLeft = false;
      this.gbcEnvSize.ClipTopRight = false;
      this.gbcEnvSize.ColoredBorder = false;
      this.gbcEnvSize.Controls.Add(this.lblEnvSize);
      this.gbcEnvSize.Controls.Add(this.yEnvSize);
      this.gbcEnvSize.Controls.Add(this.xEnvSize);
      this.gbcEnvSize.Controls.Add(this.yEnvLabel);
      this.gbcEnvSize.Controls.Add(this.xEnvLabel);
      resources.ApplyResources(this.gbcEnvSize, "gbcEnvSize");
      this.gbcEnvSize.Name = "gbcEnvSize";
      // 
      // lblEnvSize
      // 
      resources.ApplyResources(this.lblEnvSize, "lblEnvSize");
      this.lblEnvSize.Name = "lblEnvSize";
      // 
      // yEnvSize
      // 
      resources.ApplyResources(this.yEnvSize, "yEnvSize");
      this.yEnvSize.Name = "yEnvSize";
      // 
      // xEnvSize
      // 
      resources.ApplyResources(this.xEnvSize, "xEnvSize");
      this.xEnvSize.Name = "xEnvSize";
      // 
      // yEnvLabel
      // 
      resources.ApplyResources(this.yEnvLabel, "yEnvLabel");
      this.yEnvLabel.Name = "yEnvLabel";
      // 
      // xEnvLabel
      // 
      resources.ApplyResources(this.xEnvLabel, "xEnvLabel");
      this.xEnvLabel.Name = "xEnvLabel";
      // 
      // packPanel
      // 
      resources.ApplyResources(this.packPanel, "packPanel");
      this.packPanel.BackColor = System.Drawing.SystemColors.ControlLightLight;
      this.packPanel.Controls.Add(this.packingGridControl1);
      this.packPanel.Name = "packPanel";
      // 
      // packingGridControl1
      // 
      resources.ApplyResources(this.packingGridControl1, "packingGridControl1");
      this.packingGridControl1.Name = "packingGridControl1";
      this.packingGridControl1.SizingFactor = 0F;
      // 
      // clippedPanel4
      // 
      resources.ApplyResources(this.clippedPanel4, "clippedPanel4");
      this.clippedPanel4.BackColor = System.Drawing.SystemColors.ControlLightLight;
      this.clippedPanel4.ClipBottomLeft = false;
      this.clippedPanel4.ClipBottomRight = false;
      this.clippedPanel4.ClipTopLeft = false;
      this.clippedPanel4.ClipTopRight = false;
      this.clippedPanel4.ColoredBorder = false;
      this.clippedPanel4.Controls.Add(this.bcShowCmbComment);
      this.clippedPanel4.Controls.Add(this.cmbComment);
      this.clippedPanel4.Controls.Add(this.lcCmbComment);
      this.clippedPanel4.Controls.Add(this.lvPackList);
      this.clippedPanel4.Controls.Add(this.lcTimeLabel);
      this.clippedPanel4.Controls.Add(this.lcTimeEstimate);
      this.clippedPanel4.Controls.Add(this.tbPackName);
      this.clippedPanel4.Controls.Add(this.lbSupportMatl);
      this.clippedPanel4.Controls.Add(this.lcPackNameLabel);
      this.clippedPanel4.Controls.Add(this.lbPartMatl);
      this.clippedPanel4.Controls.Add(this.lbSupportVolume);
      this.clippedPanel4.Controls.Add(this.lbPartVolume);
      this.clippedPanel4.Name = "clippedPanel4";
      // 
      // printDialog1
      // 
      this.printDialog1.UseEXDialog = true;
      // 
      // bcEstimateOnly
      // 
      resources.ApplyResources(this.bcEstimateOnly, "bcEstimateOnly");
      this.bcEstimateOnly.BackColor = System.Drawing.SystemColors.Control;
      this.bcEstimateOnly.Name = "bcEstimateOnly";
      this.toolTip1.SetToolTip(this.bcEstimateOnly, resources.GetString("bcEstimateOnly.ToolTip"));
      this.bcEstimateOnly.UseVisualStyleBackColor = false;
      this.bcEstimateOnly.Click += new System.EventHandler(this.bcEstimateOnly_Click);
      // 
      // PrinterPackingControl
      // 
      this.BackColor = System.Drawing.SystemColors.Control;
      this.Controls.Add(this.clippedPanel4);
      this.Controls.Add(this.gbcPackPreview);
      resources.ApplyResources(this, "$this");
      this.Name = "PrinterPackingControl";
      this.Load += new System.EventHandler(this.PrinterPackingControl_Load);
      ((System.ComponentModel.ISupportInitialize)(this.ncRotateDegrees)).EndInit();
      this.gbcPackPreview.ResumeLayout(false);
      this.gbcPackPreview.PerformLayout();
      this.gbcEnvSize.ResumeLayout(false);
      this.gbcEnvSize.PerformLayout();
      this.packPanel.ResumeLayout(false);
      this.clippedPanel4.ResumeLayout(false);
      this.clippedPanel4.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion

    #region public properties
    public bool DontShowPriorVersion { set { _dontShowPriorVersionDlg = value; } }
    /// <summary>
    /// The setter pushes the factor to the grid as well. rescalePackWindow later overwrites both
    /// from the panel size.
    /// </summary>
    public float SizingFactor
    {
      set { _sizingFactor=value;
            packingGridControl1.SizingFactor = value;}
      get { return _sizingFactor;}
    }
    public Boolean AutoPrint { 
      get { return _autoPrint; }
      set { _autoPrint = value; } }
    public Boolean ZipCMB
    {
      get { return _zipCMB; }
      set { _zipCMB = value; }
    }
    public Boolean CMBmergeOrdersByMode
    {
      get { return _CMBmergeOrdersByMode; }
      set { _CMBmergeOrdersByMode = value; }
    }
    #endregion
    /// <summary>
    /// Forwards drag permission to the grid; the list's own AllowDrop is set in the designer.
    /// </summary>
    public void set_allowDrop(bool allowDrop)
    {
      packingGridControl1.allowDrop = allowDrop;
    }

    //////////////////////////////////////////////////////////////////
    //    release components and temporary cmb copies
    //////////////////////////////////////////////////////////////////
    private void delTmpCmbFiles()
    {
      // Disposes the designer container, which releases the tooltip, and then deletes the
      // temporary renamed job copies.
      if (components != null) {
        components.Dispose();
      }
      // The loop walks from the last index down to 0, so three entries delete indices 2, 1 and 0.
      // The imax >= 0 test skips an empty list.
      int imax = _tmpCmbList.Count - 1;
      if (imax >= 0) {
        do {
          // "as string" gives null for a non-string entry, and File.Exists(null) returns false, so
          // such entries are skipped.
          string item = _tmpCmbList[imax] as string;
          if (File.Exists(item)) {
            File.Delete(item);
          }
        } while (--imax >= 0);
      }
    }

    protected override void Dispose(bool disposing)

  {
    // Cleanup runs in try and base.Dispose in finally, so control handles are still released if a
    // delete throws. The finalizer path does no file work.
    if (disposing)
    {
      try
      {
        delTmpCmbFiles();
      }
      finally
      {
        base.Dispose(true);
      }
    }
    else
    {
      base.Dispose(false);
    }
  }
    //////////////////////////////////////////////////////////////////
    //    reset temporary pack variables before packing receipt
    //////////////////////////////////////////////////////////////////
    private void resetPackVariables()
    {
      // Puts the pack back to its empty state after the last job is removed: save name, pack name,
      // comments, estimates and buttons.
      saveFileDialog1.FileName = "";
      _manualPackName = false;
      // The flags are set before Text is cleared, so TextChanged treats the change as the
      // program's and _manualPackName stays false.
      _packNameFromProgram = true;
      tbPackName.Text = "";
      // ValidateChildren raises tbPackName_Validating, which does nothing for empty text, so
      // _pm.PackName is not changed here.
      ValidateChildren();
      cmbComment.Enabled = false;
      _prgCmbComment = "";
      _initialUserComment = "";
      cmbComment.Text = "";
     // Cumulative estimates are cleared before updateTimeEstimate, so the labels show 0:00 plus
     // the rounding in that method.
     _pm.ClearCumulativeEstimates();
      updateTimeEstimate();
      ghostPackButtons(true);
    }

    //////////////////////////////////////////////////////////////////
    //    remove all part from packing window. clears pack list
    //////////////////////////////////////////////////////////////////
    public void ClearPack()
    {
      // Every row goes into the removal list, and removeModels runs with sacOnly false. With an
      // empty pack, doAddSacrificeCMB returns before building any tower.
      List<ListViewItem> removeList = new List<ListViewItem>();
      foreach (ListViewItem item in lvPackList.Items) {
        removeList.Add(item);
      }
      removeModels(removeList, false);
      // Clearing also turns automatic centering back on and withdraws any earlier permission to
      // download overlapping jobs.
      _pm.Shift = true;    // enable automatic centering for packing methods
      if (_rndOptions != null) {
        _rndOptions.SetAllowOverlapDownload(this, false);    // by default, not allowed to download overlapping models
      }

      // Horizontal-class modelers have Add disabled while a job is loaded (see bcAddModel_Click),
      // so an empty pack turns it back on.
      if(Module1.isModelerHorizontalClassChar(_modelerInfo.ModelerType)){
        bcAddModel.Enabled=true;
      }
    }

    //////////////////////////////////////////////////////////////////////
    //    quote characters that have a meaning inside a command word
    //////////////////////////////////////////////////////////////////////
    private static string EscapeCmdWord(string value)
    {
      // Puts a backslash before each of [ ] $ { } " and ; so a file name inside the interpreter
      // command stays literal. For example, a[1] becomes a\[1\].
      return Regex.Replace(value, @"([\[\]\$\{\}"";])", @"\$1");
    }

    //////////////////////////////////////////////////////////////////////
    //    Add model to packed parts.  If packing is out of bounds, try
    //    to automatically place it.
    //    Model is defined by cmb archived file. Function will unzip
    //    it before adding to packing area.
    //////////////////////////////////////////////////////////////////////

        private PackErrorCode AddModel(string cmbFile, int partID)
    {
      // Adds one job file. With no path, the user picks one; a file whose validated name differs
      // from its base name is copied to the temp directory under the valid name; the engine then
      // checks compatibility, and success appends a list row.
      string validName;
      string baseName;
      string cmbExt;
      string originalPath; 
      int lpartID=partID;
      PackCompatInfo packInfo;

      // clear the status bar of any prior status
      commonnet.DuluthStatusBar.ClearAll();

      // An empty path opens the dialog. Cancelling returns cancelled without changing the pack.
      if (String.Compare(cmbFile, "") == 0) {
        /* GetOpen means no input space given in UI so prompt for one */
        openFileDialog1.Title = rstr.GetString("PrinterPacking.AddModelTitle");
        // Both .cmb.gz and .cmb files are offered, and .cmb.gz is the default extension.
        openFileDialog1.Filter = String.Format("{0} (*.{1}; *.{2})|*.{1};*.{2}",
                                 rstr.GetString("ToolpathFiles"),
                                 "cmb.gz", "cmb");
        openFileDialog1.DefaultExt = "cmb.gz";
        openFileDialog1.RestoreDirectory = true;
        openFileDialog1.CheckFileExists = true;
        openFileDialog1.CheckPathExists = true;
        if (openFileDialog1.ShowDialog() == DialogResult.OK) {
          cmbFile = openFileDialog1.FileName;
          // Files picked here get the next negative part ID, replacing the partID argument.
          _numInserted = (_numInserted + 1);
          lpartID = -_numInserted;
        } else {
          return PackErrorCode.cancelled;
        }
      }

      validName = ValidateCmbName(cmbFile);
      // originalPath keeps the file the user chose. It is what the status bar reports and what the
      // engine stores, even when a temp copy is packed.
      originalPath = cmbFile;
      // When opening a file, applying the following naming pattern sometimes returns 
      // undesired naming results.
      // For example, the file "300072365.cmb.gz" will return a model name of "300072365.cmb"
      // Testing for .cmb.gz here will prevent such things.
      if( cmbFile.EndsWith(".gz", true, CultureInfo.InvariantCulture))
        baseName = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(cmbFile));
      else
        baseName = Path.GetFileNameWithoutExtension(cmbFile);
      // A ".gz" extension is widened to ".cmb.gz", so "Part.CMB.GZ" gives ".cmb.gz" and "Part.cmb"
      // gives ".cmb".
      cmbExt = Path.GetExtension(cmbFile).ToLower();
      if (cmbExt.Equals(".gz")) {
        cmbExt = ".cmb.gz";
      }

      baseName = baseName.Trim();

      if (!validName.Equals(baseName)) {
        // Copy file to a valid name and use that instead ...

        StringBuilder outLine = new StringBuilder(200);
        // The interpreter builds a temp path from its temp directory, the escaped valid name and
        // the extension. File.Copy then writes there, and it throws if that file already exists.
        Module1.doSpdqCmd(String.Format(
           "tempFilename [file join [set ::tempFileDir] {0}{1}]", EscapeCmdWord(validName), cmbExt), 
            outLine, outLine.Capacity);
        System.IO.File.Copy(cmbFile, outLine.ToString());
        cmbFile = outLine.ToString();
        // The copy is recorded so that clear pack and Dispose can delete it.
        _tmpCmbList.Add(cmbFile);
      }

      // add part and check pack compatibility
      packInfo = _pm.AddModelToPack(cmbFile, originalPath, lpartID);

      // add CMB to GUI if possible
      if (packInfo.PackStatus == PackErrorCode.none) {
        // A new job is the engine's last entry, so its index is count minus one. The row label
        // uses the base name from the chosen file, not from the temp copy.
        int partIndex = getPackCount() - 1;
        addModelToGui(partIndex, baseName, false);
        
        // update status bar
        StringBuilder statusBarText = new StringBuilder();
        // A prior-version job still gets a row, but the status bar shows a warning in error style
        // instead of the "added" message.
        if(packInfo.PriorVersionCMB) {
          statusBarText.Append(rstr.GetString("PrinterPacking.PriorVersionWarning"));
          commonnet.DuluthStatusBar.SetStatusText(statusBarText.ToString(), 
                                                  StatusMsgType.error);
        } else {
          statusBarText.AppendFormat(rstr.GetString("PrinterPacking.AddedCMB"), originalPath);
          commonnet.DuluthStatusBar.SetStatusText(statusBarText.ToString(),
                                                   StatusMsgType.status);
        }
      }

      // check overlap condition and allow user to not add it
      if (packInfo.PackStatus == PackErrorCode.excessOverlap) {

        // Answering yes lifts placement limits and turns off centering, then adds the same file
        // again. The path is now set, so no dialog opens on the retry.
        if(OverlapPackQuery(OverlapAction.AddCmb, 0, 1, false)) {
          _pm.UnrestrictedPack = true;
          _pm.Shift = false;
          AddModel(cmbFile, partID);
        } else {

          // display error
          reportPackErrors(packInfo);
          return PackErrorCode.excessOverlap;
        }
      }
      // or if some other error occurred...
      else if (packInfo.PackStatus != PackErrorCode.none) {

        // display error
        reportPackErrors(packInfo);
        // Any other failure shows reportPackErrors' dialog and passes the engine's code back to
        // the caller.
        return packInfo.PackStatus;
      }

      return PackErrorCode.none;
    }

    //////////////////////////////////////////////////////////////////////
    //    Update packing user interface with a successfully packed part.
    //    Pack name and model id is updated here. Various bool params control
    //    update mode.
    //////////////////////////////////////////////////////////////////////
    private bool addModelToGui(int partIndex, string originalCmbName, bool copy)
    {
      // Strips a .gz and then a .cmb suffix, ignoring case, so "Bracket.cmb.gz" and "Bracket.CMB"
      // both show as "Bracket".
      string baseName = Path.GetFileName(originalCmbName);
      if (baseName.EndsWith(".gz", true, CultureInfo.InvariantCulture))
        baseName = Path.GetFileNameWithoutExtension(baseName);
      if (baseName.EndsWith(".cmb", true, CultureInfo.InvariantCulture))
        baseName = Path.GetFileNameWithoutExtension(baseName);

      baseName = baseName.Trim();

      // add to window
      int modelNumber = _pm.ModelNumberAt(partIndex);
      // The row text is the engine's model number, not the row position. Removal, rotation and
      // grid lookups all key on that number.
      var lvitem = new ListViewItem(modelNumber.ToString());
      lvitem.SubItems.Add(baseName);
      lvPackList.Items.Add(lvitem);

      // if this is the first cmb then update the comment and packname
      if (getPackCount() <= 1) {

        // update comments from cmbinfo
        string cmbComment = _pm.CmbComment;
        // default name to first job name
        setPackNameText(_pm.FullPathAt(partIndex), false);

        // For the first job, the file comment is split at the sentinel: parseCmbComment stores
        // both halves, and the box shows the text after it. For example, "prog!!!!!note" shows
        // "note".
        const string sentinelStr = "!!!!!";
        parseCmbComment(cmbComment);
        string completeCmbComment = commonnet.cmbUtil.CmbCheckCommentSize(cmbComment);
        if (completeCmbComment.IndexOf(sentinelStr) >= 0) 
          cmbComment = completeCmbComment.Substring(completeCmbComment.IndexOf(sentinelStr) + sentinelStr.Length);
         else
          cmbComment = completeCmbComment;

        this.cmbComment.Text = cmbComment;
      }
      else {
        // set packname to pack name textbox
        setPackNameText(tbPackName.Text, true);

        // From the second job on, the pack name gains the "Pack_" prefix and the program comment
        // is reset to this application's own line, or to empty for one application ID.
        if (DuluthUtil.GetApplicationID() == ApplicationID.Designjet)
          _prgCmbComment = rp.GetString("PrinterPacking.FileWrittenByDesignjet");
        else if (DuluthUtil.GetApplicationID() != ApplicationID.CatalystEx)
          _prgCmbComment = rp.GetString("PrinterPacking.FileWrittenBy");
        else
          _prgCmbComment = "";
      }

      // in copy mode no gui updates are required for the rest of the buttons
      if (!copy) {
        // Copy mode leaves the estimate, buttons and selection to the caller, which refreshes them
        // once after all copies.
        updateTimeEstimate();
        ghostPackButtons(false);

        // select this item
        lvPackList.SelectedItems.Clear();
        // Focus moves to the list only when the packing tab is the active context, so adds started
        // elsewhere do not take focus.
        if(ButtonPanel.ButtonPanelControl._buttons.Context == ButtonPanel.CommandContext.PackingTab)
          lvPackList.Focus();
        // Selecting the row raises SelectedIndexChanged, which mirrors the selection onto the grid
        // through selectGridNode.
        lvitem.Selected = true;

        // This is called here and after other list changes because resetting from
        // selectGridNode does not take effect.
        _pm.resetListPck();    // doesn't work from selectGridNode ...
      }
      // The method has no failing path and returns true on every call.
      return true;
    }

    //////////////////////////////////////////////////////////////////////
    //    All
    //    AddModel + AddModelToGui from button panel
    //////////////////////////////////////////////////////////////////////
    public bool AddToPack(string cmbPath, int copies, int partID)
    {
      // Entry point for the button panel: one add, optional extra copies, then tower rebuild and
      // redraw. It returns false when the add failed and no tower step succeeded.
      PackErrorCode addStatus;
      PackErrorCode mergeError;
      PackCompatInfo packInfo = new PackCompatInfo();

      // The first try is placed within limits; only a user's yes to the overlap question lifts
      // them.
      _pm.UnrestrictedPack = false;
      // The old tower goes before the add because a new job can change the slice height the tower
      // is built from.
      if (_useSacPart && _pm.PartCount() > 0)
        ClearSacrifice();      // possible new CMB (i.e. add or copy) requires a change in sliceHeight, so ...
      // A partID of 0 here, like the button's call, keeps the dialog path and its negative IDs
      // only for empty paths.
      addStatus = AddModel(cmbPath, partID);
      mergeError = PackErrorCode.none;

      // see what the error is 
      if (addStatus != PackErrorCode.cmbPathNotSet && addStatus == PackErrorCode.excessOverlap) {

        // cmb does not fit
        if (OverlapPackQuery(OverlapAction.AddCmb, 0, copies, true)) {
          _pm.UnrestrictedPack = true;
          _pm.Shift = false;
          addStatus = AddModel(cmbPath, partID);
        }
      }

      // and copy job right after add if copies > 1
      int createdCopies = 1;
      // Extra copies are made from the last engine entry, the job just added. createdCopies counts
      // the original: asking for 4 when CreateCopies manages 2 gives 3, and the report says not
      // all were added.
      if (copies > 1) {
        int totalParts = getPackCount();
        CmbInfo cmbinfo = _pm._cmbList[totalParts - 1];
        createdCopies += CreateCopies(cmbinfo, copies - 1, true, ref packInfo);

        // report how many copies were successfully created
        if (createdCopies > 1) {
          // The copy report appears only when at least one extra copy was placed.
          reportCopyNumber(createdCopies, copies, packInfo);
        }
      }

      // Overlap flags are recomputed before drawing, because drawModel reads each job's overlap
      // state.
      OverlapAllWithWaitCursor();
      redrawPack();
      selectGridNode();           // blank on new packs 

      // The tower is rebuilt after the jobs settle, so its height reflects the final job list.
      if (_useSacPart)
        mergeError = doAddSacrificeCommon();

      // final error reporting ... (with no tower, a failed add alone is the failure)
      if (addStatus != PackErrorCode.none && (!_useSacPart || mergeError != PackErrorCode.none))
        return (false);

      // A second refresh covers the tower that was just added at index 0.
      OverlapAllWithWaitCursor();
      redrawPack();
      selectGridNode();           // blank on new packs 

      return true;

    }

    //////////////////////////////////////////////////////////////////////
    //    The various pack operations (download, etc) called from button panel
    //////////////////////////////////////////////////////////////////////
    private bool PackingOp(ButtonPanel.PackOperation operation)
    {
      // Download and schedule share one path; clear empties the pack; any other operation is
      // ignored. All paths report true except the blocking failures below.
      switch (operation) {
        case ButtonPanel.PackOperation.download:
        case ButtonPanel.PackOperation.scheduleBuild:
          PointF cmbLocation = new PointF();
          PackCompatInfo packInfo;
          PointF gridLocation;

          // one model locator to see if packing is open or not since locator
          // will return -1 if 1st part is not on the grid ...
          int model1Number = _pm.ModelNumberAt(0);
          // The first model's grid position in pixels is read here and later turned into job
          // coordinates for the merge test.
          gridLocation = packingGridControl1.findCurrentLocation(model1Number);

          // Guards run in order: no jobs, bootloader upgrade, disconnected printer, configuration
          // error. Each sets the status bar and ends the operation.
          if (_pm.PartCount() < 1) {
            // no models on pack window
            commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.NoModels"), StatusMsgType.error);
            return true;
          }
          if (_modelerInfo.ModelerState == ModelerState.UpgradingBL) {
            commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.CannotDownloadWhileUpgrading"), 
	                                           StatusMsgType.error);
            return true;
          }

          if (_modelerInfo.ModelerState == ModelerState.Disconnected) {
            // no contact with the printer
            commonnet.DuluthStatusBar.SetStatusText(rp.GetString("PrinterDisconnected"), StatusMsgType.error);
            return true;
          }
          if (_modelerInfo.ModelerState == ModelerState.ConfigurationError) {
            // no model material was read
            commonnet.DuluthStatusBar.SetStatusText(rp.GetString("InvalidConfiguration"), StatusMsgType.error);
            return true;
          }

          // A pack with overlap is refused only when an options object is present and does not
          // allow overlapping downloads.
          if (OverlapAllWithWaitCursor() >= 0) {		// overlap exists, run the overlap check
            if (_rndOptions != null && !_rndOptions.AllowOverlapDownload) {
              redrawPack();
              commonnet.DuluthStatusBar.SetStatusText(rp.GetString("PrinterPacking.OverlappingCMBsStatus"), StatusMsgType.error);
              // display message box
              MessageBox.Show(rp.GetString("PrinterPacking.OverlappingCMBsText"),
                                rp.GetString("PrinterPacking.OverlappingCMBsTitle"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
              return false;
            }
          }

          // compare printer material to files - in form listed in Modeler.cfg
          packInfo = _pm.isPackMaterialOK();
          // A material mismatch shows the printer's and the job's materials in a dialog and
          // returns false.
          if (packInfo.PackStatus != PackErrorCode.none) {
            commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.ModelMatlNotAvailable"),
                                                    StatusMsgType.error);
            StringWriter err = new StringWriter();
            string title = rp.GetString("PrinterPacking.CannotDownload");
            err.WriteLine(rstr.GetString("PrinterPacking.ModelMatlNotAvailable"));
            err.WriteLine();
            err.WriteLine(rstr.GetString("PrinterPacking.ModelMatlSystem"), packInfo.ModelerPrereq);
            err.WriteLine(rstr.GetString("PrinterPacking.ModelMatlCMB"), packInfo.CMBActual);
            MessageBox.Show(err.ToString(), title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
          }

          // Pixels become job units by dividing by the sizing factor, and Y is flipped against the
          // envelope height. With factor 30, grid (150, 90) and height 10, the result is (5, 7).
          cmbLocation.X = gridLocation.X / _sizingFactor;         // pixel to CMB
          cmbLocation.Y = gridLocation.Y / _sizingFactor;
          cmbLocation.Y = (float)_envelopeHeight - cmbLocation.Y;  // building environment has swapped y and x

          // A merged file is needed when the engine says so or when the user edited the comment.
          // userCommentChanged also rewrites _prgCmbComment, so it must run before
          // buildCmbComment.
          bool merge = _pm.isMergeNeeded(cmbLocation);
          if (userCommentChanged()) {
            merge = true;
          }

          // When the button panel refuses to block the GUI, nothing is sent and the operation ends
          // quietly.
          if(!ButtonPanel.ButtonPanelControl._buttons.BlockGui(true))
            return true;

          // The finally block releases the GUI block on every exit, including the early returns
          // inside.
          try
          {

          // findJobName receives the merge flag and the full comment. An empty or null name stops
          // the operation without a message.
          string packJobName = _pm.findJobName(merge, buildCmbComment());
          PackErrorCode error = PackErrorCode.none;
          if (merge) {
            if (packJobName != null && !String.Equals(packJobName, "")) {
              // The interpreter's modeler type is set before saving so the merged file matches the
              // connected printer.
              Module1.doSpdqCmd(String.Format("set modelerType {0}", _modelerInfo.ModelerType), null, 0);
              error = SaveAndUpdatePack(packJobName, buildCmbComment(), false, false);
              // After a failed or cancelled merge, the engine's packed-list state is reset so the
              // next attempt starts clean.
              if (error != PackErrorCode.none || ButtonPanel.ButtonPanelControl._buttons.PeekPrintCanceled())
                _pm.resetListPck();

              if (ButtonPanel.ButtonPanelControl._buttons.printCanceled()) {
                commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.MergedCanceledShort"), StatusMsgType.status);
                return true;
              } else if (error == PackErrorCode.fileModifiedTime) {
                packInfo = new PackCompatInfo();
                packInfo.PackStatus = PackErrorCode.fileModifiedTime;
                reportPackErrors(packInfo);
                commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.MergedFailed"), StatusMsgType.error);
                return true;
              } else if (error != PackErrorCode.none) {
                commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.MergedFailed"), StatusMsgType.error);
                return true;
              }
            } else
              return true;
          }
          // Repainting now keeps the window current before the send, which may take a while.
          this.Update();
          if (!ButtonPanel.ButtonPanelControl._buttons.printCanceled())
          {
            // Scheduling checks the saved file against the envelope and hands its name to
            // AddToScheduleEvent. Downloading sends the file to the printer's IP address instead.
            if (operation == ButtonPanel.PackOperation.scheduleBuild) {
              CmbInfo cmbSchedule = new PackMethods.CmbInfo(packJobName, false, -1);
              packInfo = _pm.envelopeCheck(cmbSchedule);
              if (packInfo.PackStatus != PackErrorCode.none) {
                commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.CMBNotFitTitle"),
                                                        StatusMsgType.error);
                return false;
              }
              raise_AddToScheduleEvent(packJobName);

            } else {
              // send packing file to modeler
              packInfo = _pm.sendToModeler(true, packJobName, _modelerInfo.ModelerIP);
              if (packInfo.PackStatus == PackErrorCode.none) {
                commonnet.DuluthStatusBar.SetStatusText(String.Format(rp.GetString("PrinterPacking.DownloadCMBName"), tbPackName.Text), 
                                                       StatusMsgType.status);
              }
            }

            // auto print out screen
            if (_autoPrint) {
              // Auto print runs after the send whatever its result. The PM checks that follow run
              // only on success.
              PrintScreen();
            }

            // Check the PM conditions here, after a good, non-canceled print ...
            if (packInfo.PackStatus == PackErrorCode.none)
              CheckPMConditions(packJobName);
          }
          else
          {
            // A cancelled job leaves only a status message, and the engine's list state is reset.
            StringBuilder msg = new StringBuilder();
            msg.Append(rstr.GetString("DownloadCanceled"));
            commonnet.DuluthStatusBar.SetStatusText(msg.ToString(), StatusMsgType.status);

            _pm.resetListPck();
          }

          ButtonPanel.ButtonPanelControl._buttons.BlockGui(false);

          // Errors from the send or schedule step get the usual detailed dialog.
          if (packInfo.PackStatus != PackErrorCode.none) {

            // display error
            reportPackErrors(packInfo);
          }

          }
          finally
          {
            ButtonPanel.ButtonPanelControl._buttons.BlockGui(false);
          }

          break;

        // A clear request empties the pack as the Clear button does, but without deleting temp
        // copies or removing tower files.
        case ButtonPanel.PackOperation.clear:
          ClearPack();
          break;

        default:
          break;
      }
      return true;
    }

    private void bcAddModel_Click(object sender, EventArgs e)
    {
      // Button variant of AddToPack: it always opens the file dialog and does not make copies.
      PackErrorCode mergeError = PackErrorCode.none;
      _pm.UnrestrictedPack = false;
      if (_useSacPart && _pm.PartCount() > 0)
        ClearSacrifice();      // possible new CMB (i.e. add or copy) requires a change in sliceHeight, so ...
      // The job is added without the tower first; the tower is rebuilt afterwards from the new job
      // list.
      PackErrorCode addStatus = AddModel("", 0);         // Check for the job w/out TOW sac tower first

      if (_useSacPart)
        mergeError = doAddSacrificeCommon();

      // The follow-up runs when either the add or the tower step succeeded. With no tower, a
      // cancelled or failed add ends here.
      if (addStatus == PackErrorCode.none || (_useSacPart && mergeError == PackErrorCode.none)) {
        // On horizontal-class modelers Add is disabled after a successful add; removing or
        // clearing turns it back on.
        if(Module1.isModelerHorizontalClassChar(_modelerInfo.ModelerType)){
          bcAddModel.Enabled=false;
        }
        OverlapAllWithWaitCursor();
        redrawPack();
        selectGridNode();           // blank on new packs
        // A single job whose engine asks for a merge after adding is repacked at once.
        // bcRepack_Click then keeps the "added" status visible.
        if (_pm.PartCount() == 1 && _pm.PostAddMergeNeeded) {
            bcRepack_Click(sender, e);
        }
      }
      // Placement limits are left lifted afterwards, the same end state CreateCopies leaves.
      _pm.UnrestrictedPack = true;
    }

    private void PrintScreen()
    {
      // Restores and raises the main window so the screen capture sees its pixels, then prints in
      // landscape after the user confirms the print dialog. Any exception shows an error box and
      // is logged.
      try {

      IntPtr activeHandle;
      Form parent = FindForm();

      // A minimized window has nothing on screen to capture, so it is restored first.
      if (parent.WindowState == FormWindowState.Minimized) {
        parent.WindowState = FormWindowState.Normal;
      }
      activeHandle = Module1.GetForegroundWindow();
      if (activeHandle != parent.Handle) {
        Module1.SetActiveWindow(parent.Handle);
        Module1.SwitchToThisWindow(parent.Handle, true);
      }

      string title;
      if (DuluthUtil.IsDesignjet3D()) {
        title = rp.GetString("ProductNameDesignjet");
      } else {
        title = rp.GetString("ProductName");
      }

      PrintDocument screenShot = new PrintDocument();
      screenShot.DefaultPageSettings = new System.Drawing.Printing.PageSettings();
      screenShot.DefaultPageSettings.Landscape = true;
      screenShot.DocumentName = title;
      screenShot.PrintPage += new PrintPageEventHandler(PrintPageEventHandler);
      screenShot.EndPrint += new PrintEventHandler(PrintEndPageEventHandler);
      // StandardPrintController prints without the default progress window, which would otherwise
      // cover the captured area.
      screenShot.PrintController = new StandardPrintController();
      printDialog1.Document = screenShot;

      if (printDialog1.ShowDialog() == DialogResult.OK)
        screenShot.Print();
      } catch (Exception e) {
        MessageBox.Show(rstr.GetString("PrintScreen.ErrorText"), 
                        rstr.GetString("PrintScreen.ErrorCaption"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
        Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterPackingControl.PrintScreen(), [{0}]", e.ToString()));
      }

    }

    /// <summary>
    /// Invalidating and pumping messages lets the parent repaint before its pixels are grabbed at
    /// the client origin with the parent's size.
    /// </summary>
    private Image CaptureScreen()
    {
      //
      //	From the perspective of the called routine
      //  GetScreenShot, activeForm might not yet be at the top as the 
      //  focus might be in the print manager
      //
      Parent.Invalidate();
      Application.DoEvents();

      Size captureSize = Parent.Size;
      Rectangle cr = Parent.ClientRectangle;
      Point capturePoint = new Point(cr.X, cr.Y);

      return (commonnet.ScreenImage.GetScreenshot(Parent.Handle, capturePoint, captureSize));
    }

    private void PrintPageEventHandler(Object sender, PrintPageEventArgs e)
    {
      try {
      Image printImage = CaptureScreen();
      Font font = new Font("Tahoma", 12);

      Size captureSize = printImage.Size;
      Rectangle captureRect = new Rectangle();
      // The page margin is the largest of 50, HardMarginX*1.666 and HardMarginY*1.333, in
      // hundredths of an inch. For example, HardMarginX 25 and HardMarginY 50 give max(50, 41, 66)
      // = 66.
      int marginLeft = Math.Max(50, (int)(e.PageSettings.HardMarginX * 1.666));
      marginLeft = Math.Max(marginLeft, (int)(e.PageSettings.HardMarginY * 1.333)); //aspect ratio
      int totalMargin = marginLeft + marginLeft;
      int printWidth = e.PageSettings.Bounds.Width - totalMargin;
      int printHeight = e.PageSettings.Bounds.Height - totalMargin;

      // The smaller ratio fits the whole capture on the page. For example, 968/1200 = 0.807 and
      // 718/800 = 0.898, so 0.807 is used.
      float widthScale = (float)printWidth / (float)captureSize.Width;
      float heightScale = (float)printHeight / (float)captureSize.Height;
      float scalingFactor = Math.Min(widthScale, heightScale);

      /*
       *  Create a small margin around the actual printed image
       *  The top margin is a function of the CMB file comment so
       *  that it doesn't run over the image of the Packing window
       */
      int marginDefaultTopText = marginLeft;

      // The image starts 0.75 margins from the left, and the comment may use 0.60 margins at the
      // top before it crowds the image.
      int marginTopImage = (int)(marginDefaultTopText * 0.75);
      int marginTopText = (int)(marginDefaultTopText * 0.60f);
      // sz stays zero for an empty comment, so the image keeps its scale and position.
      SizeF sz = new SizeF(0, 0);      // So, nothing printed still fits ...

      // Do some calculation here to determine if the CMB file comment can overprint the saved screen image ...
      {
        // First, see how long the comment string is, given a fixed width ...")
        string s = cmbComment.Text;
        StringFormat sf = new StringFormat();
        System.Drawing.RectangleF cmblayoutRect = new RectangleF(0, 0, printWidth, printHeight);
        const int cranges = 1;
        CharacterRange[] characterRanges = new CharacterRange[cranges];
        CharacterRange characterRange;
        characterRange = new CharacterRange(0, s.Length);
        characterRanges[0] = characterRange;
        Region[] regions = new Region[cranges];
        sf.Trimming = StringTrimming.Word;
        sf.SetMeasurableCharacterRanges(characterRanges);
        // The whole comment is measured as one character range, word-wrapped inside the printable
        // width and height.
        regions = e.Graphics.MeasureCharacterRanges(s, font, cmblayoutRect, sf);

        if ((s.Length > 0) && (regions.Length > 0)) {
          // Only the first region's bounds set the comment's size.
          cmblayoutRect = regions[0].GetBounds(e.Graphics);   // Just the first such chunk of chars ...
          sz = new SizeF(cmblayoutRect.Width, cmblayoutRect.Height);
        }
        // Region objects hold GDI+ resources, so each is disposed after measuring.
        foreach (Region region in regions)
          region.Dispose();
        sf.Dispose();

        // ... and then make sure it doesn't impinge on the packing image ... 
        float max_for_str = marginTopText;
        // A comment taller than the text margin shrinks the image by the excess and pushes it
        // below the text. For example, 800 px at 0.807 is 645.6; an 80-high comment over a 39
        // margin leaves 604.6, so the scale becomes 0.756 and the image starts at 80.
        if (sz.Height > max_for_str) {
          double ht_remain = (double)captureSize.Height * scalingFactor;
          double ht_chars = sz.Height - max_for_str;
          double desiredHeight = ht_remain - ht_chars;
          scalingFactor = (float)(desiredHeight / captureSize.Height);

          marginTopText = (int)sz.Height;
        }
      }

      captureRect = new Rectangle(marginTopImage, marginTopText,
                                System.Convert.ToInt32(captureSize.Width * scalingFactor),
                                System.Convert.ToInt32(captureSize.Height * scalingFactor));

      e.Graphics.DrawImage(printImage, captureRect);

      // Attempt to print the comment
      if (cmbComment.Text.Length > 0) {
        // The comment is drawn from the top of the page, aligned with the image's left edge and as
        // tall as it measured.
        RectangleF rectF = new RectangleF(captureRect.Left, 0, printWidth, sz.Height);
        e.Graphics.DrawString(cmbComment.Text, font, System.Drawing.Brushes.Black, rectF);
      }

      // Everything fits one page, so printing stops after this page.
      e.HasMorePages = false;
      font.Dispose();
      printImage.Dispose();
      } catch (Exception ex) {
        MessageBox.Show(rstr.GetString("PrintScreen.ErrorText"), 
                        rstr.GetString("PrintScreen.ErrorCaption"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
        Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterPackingControl.PrintPageEventHandler(), [{0}]", ex.ToString()));
      }
    }

    private void PrintEndPageEventHandler(Object sender, PrintEventArgs e)
    {
      // Waits half a second on the UI thread and then pumps messages after printing ends.
      Thread.Sleep(500);
      Application.DoEvents();
    }

    //////////////////////////////////////////////////////////////////////
    //    draw sensor location on packing area based on printer type parameter 
    //////////////////////////////////////////////////////////////////////
    private void drawSensorLocation(string printerType)
    {
      // Touch-point positions in envelope units are chosen by modeler type string and drawn on the
      // grid. Types that match no branch have their touch points cleared instead.
      var loc0 = new PointF(0.25f, 7.00f);
      var loc1 = new PointF(2.30f, 4.85f);
      var loc2 = new PointF(0.25f, 1.85f);
      var loc3 = new PointF(8.00f, 1.85f);
      var loc4 = new PointF(5.90f, 4.85f);
      var loc5 = new PointF(8.00f, 7.00f);
      var hana1 = new PointF(0.25f, 6);
      var hana2 = new PointF(0.25f, 1.850f);
      var hana3 = new PointF(8, 1.850f);
      var hana4 = new PointF(8, 6);
      var hana5 = new PointF(1.75f, 4);
      var hana6 = new PointF(6.75f, 4);

      PointF[] sensorLocation;

      // The first three names use the hana1..hana6 set. The next three use loc0..loc5. kapaa and
      // the three dorado types share one six-point set, and the H and P-not-H classes have four
      // points each.
      if (!printerType.Equals("hana") && !printerType.Equals("lahaina") && !printerType.Equals("kaila")) {
        if (!printerType.Equals("kapalua") && !printerType.Equals("paia") && !printerType.Equals("molokai")) {
          if (printerType.Equals("kapaa")) {
            PointF sensor = new PointF(5.2f, 8.7f);
            PointF sensor2 = new PointF(1, 7.35f);
            PointF sensor3 = new PointF(1, 3.1f);
            PointF sensor4 = new PointF(9.4f, 3.1f);
            PointF sensor5 = new PointF(9.4f, 7.35f);
            PointF sensor6 = new PointF(5.2f, 5.25f);
            sensorLocation = new PointF[] { sensor, sensor2, sensor3, sensor4, sensor5, sensor6 };
          } else if (printerType.Equals("dorado1")) {
            PointF sensor = new PointF(5.2f, 8.7f);
            PointF sensor2 = new PointF(1, 7.35f);
            PointF sensor3 = new PointF(1, 3.1f);
            PointF sensor4 = new PointF(9.4f, 3.1f);
            PointF sensor5 = new PointF(9.4f, 7.35f);
            PointF sensor6 = new PointF(5.2f, 5.25f);
            sensorLocation = new PointF[] { sensor, sensor2, sensor3, sensor4, sensor5, sensor6 };
          } else if (printerType.Equals("dorado2")) {
            PointF sensor = new PointF(5.2f, 8.7f);
            PointF sensor2 = new PointF(1, 7.35f);
            PointF sensor3 = new PointF(1, 3.1f);
            PointF sensor4 = new PointF(9.4f, 3.1f);
            PointF sensor5 = new PointF(9.4f, 7.35f);
            PointF sensor6 = new PointF(5.2f, 5.25f);
            sensorLocation = new PointF[] { sensor, sensor2, sensor3, sensor4, sensor5, sensor6 };
          } else if (printerType.Equals("dorado3")) {
            PointF sensor = new PointF(5.2f, 8.7f);
            PointF sensor2 = new PointF(1, 7.35f);
            PointF sensor3 = new PointF(1, 3.1f);
            PointF sensor4 = new PointF(9.4f, 3.1f);
            PointF sensor5 = new PointF(9.4f, 7.35f);
            PointF sensor6 = new PointF(5.2f, 5.25f);
            sensorLocation = new PointF[] { sensor, sensor2, sensor3, sensor4, sensor5, sensor6 };
          } else if (Module1.isModelerHClassChar(printerType)) {
            var h1 = new PointF(2.4f, 8.05f);
            var h2 = new PointF(8.1f, 8.05f);

            var hInactive1 = new PointF(1.0f, 2.85f);
            var hInactive2 = new PointF(10.0f, 2.85f);

            sensorLocation = new PointF[] { h1, h2, hInactive1, hInactive2 };
          } else if (Module1.isModelerPNotHClassChar(printerType)) {
            var p1 = new PointF(1.8445f, 7.1695f);
            var p2 = new PointF(7.8445f, 7.1695f);
            var p3 = new PointF(1.8445f, 4.6695f);
            var p4 = new PointF(7.8445f, 4.6695f);

            sensorLocation = new PointF[] { p1, p2, p3, p4 };
          } else {
            // no sensor location
            packingGridControl1.clearTouchPoints();
            return;
          }
        } else {
          sensorLocation = new PointF[] { loc0, loc1, loc2, loc3, loc4, loc5 };
        }
      } else {
        // The locals are reassigned so this group builds its array from the same variables as the
        // other six-point group.
        loc0 = hana1;
        loc1 = hana2;
        loc2 = hana3;
        loc3 = hana4;
        loc4 = hana5;
        loc5 = hana6;
    
        sensorLocation = new PointF[] { loc0, loc1, loc2, loc3, loc4, loc5 };
      }
      // The grid converts these envelope positions to pixels with its own sizing factor.
      packingGridControl1.drawSensorLocation(sensorLocation);
    }

    //////////////////////////////////////////////////////////////////////
    //    draw small sheet boundaries
    //////////////////////////////////////////////////////////////////////
    private void drawSmallSheetLimit(string printerType)
    {
      // Only the "lffs" type has a small-sheet limit. Token 1 is the width and token 2 the height,
      // a reply with fewer than three tokens draws nothing, and parse errors are caught and
      // logged.
      if (printerType.Equals("lffs")) {
        // get resolution of live printer and get build params
        StringBuilder getLimit = new StringBuilder(100);
        const string ctlcmd = "set $::modelerType:buildLimitSmall";
        char[] cmdseparator = new Char[] { ' ' };
        SizeF smallSheetSize = new SizeF();

        try {
          Module1.doInsightCmd(ctlcmd, getLimit, getLimit.Capacity);
          string[] cmdparms = getLimit.ToString().Split(cmdseparator);

          if (cmdparms.Length >= 3) {
            smallSheetSize.Width = float.Parse(cmdparms[1], CultureInfo.InvariantCulture);
            smallSheetSize.Height = float.Parse(cmdparms[2], CultureInfo.InvariantCulture);
            packingGridControl1.drawSmallSheet(smallSheetSize);
          }
        } catch (Exception e) {
          Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterPackingControl.drawSmallSheetLimit(), [{0}]", e.ToString()));
        }
      }
    }

    //////////////////////////////////////////////////////////////////////
    //    ghost rotate model button. ghosting occurs for moving machines where
    //    models may not be rotated.
    //////////////////////////////////////////////////////////////////////
    private void ghostRotateModel(string printerType)
    {
      // P-not-H and horizontal classes hide every rotate control. Other types show clockwise,
      // counter-clockwise and the degree box, but bcRotateModel stays hidden in both branches.
      if (Module1.isModelerPNotHClassChar(printerType) || Module1.isModelerHorizontalClassChar(printerType)) {
        bcRotateModel.Visible = false;
        bcRotateModelCCW.Visible = false;
        bcRotateModelCW.Visible = false;
        ncRotateDegrees.Visible = false;
      } else {
        bcRotateModel.Visible = false;
        bcRotateModelCCW.Visible = true;
        bcRotateModelCW.Visible = true;
        ncRotateDegrees.Visible = true;
      }
    }

    //////////////////////////////////////////////////////////////////////
    //    ghost pack buttons. occurs when no parts are in the packing window
    //////////////////////////////////////////////////////////////////////
    private void ghostPackButtons(bool doGhost)
    {
      // true greys out everything that needs a job and turns printing off unless the button panel
      // reports packing enabled. false enables the controls again.
      if (doGhost == true) {
        bcCopyModel.Enabled = false;
        bcRemoveModel.Enabled = false;
        bcRepack.Enabled = false;
        bcCenterPack.Enabled = false;
        bcRotateModel.Enabled = false;
        bcRotateModelCCW.Enabled = false;
        bcRotateModelCW.Enabled = false;
        ncRotateDegrees.Enabled = false;
        bcSavePack.Enabled = false;
        cmbComment.Enabled = false;
        bcShowCmbComment.Enabled = false;
        bcCmbInfo.Enabled = false;
        bcEstimateOnly.Enabled = false;
        if (!ButtonPanel.ButtonPanelControl._buttons.isPackEnabled())
          ButtonPanel.ButtonPanelControl._buttons.PrintEnable(false);
      } else {
        // On horizontal-class modelers copy, rotate, repack, save and estimate keep their state
        // instead of being enabled. The comment box stays disabled in both branches, so comments
        // are edited through bcShowCmbComment.
        if(!Module1.isModelerHorizontalClassChar(_modelerInfo.ModelerType)){
          bcCopyModel.Enabled = true;
          bcRotateModel.Enabled = true;
          bcRotateModelCCW.Enabled = true;
          bcRotateModelCW.Enabled = true;
          ncRotateDegrees.Enabled = true;
          bcRepack.Enabled = true;
          bcSavePack.Enabled = true;
          bcEstimateOnly.Enabled = true;
        }
        bcCenterPack.Enabled = true;
        bcRemoveModel.Enabled = true;
        cmbComment.Enabled = false;
        bcShowCmbComment.Enabled = true;
        bcCmbInfo.Enabled = true;
        ButtonPanel.ButtonPanelControl._buttons.PrintEnable(true);
      }
    }

    //////////////////////////////////////////////////////////////////////
    //    Reset the packing window: the grid is rescaled, the pack comment
    //    is cleared and the pack buttons are ghosted.
    //////////////////////////////////////////////////////////////////////
    public void resetPackWindow(bool initial)
    {
      // "kona" is the type used for the first call, before any ModelerInfo is available.
      string modelerType = "kona";

      if (this.InvokeRequired) {
        this.Invoke(new resetPackWindowDelegate(resetPackWindow), new object[] { initial });
      } else {
        // The first call also initialises the grid; later calls read the current modeler type.
        if (initial==true) {
          packingGridControl1.initializePackWindow();
        } else {
          modelerType = _modelerInfo.ModelerType;
        }
        rescalePackWindow(initial);
        cmbComment.Text = "";

        // Rotate controls and auto-rotate depend on modeler data, so they are set only after
        // ImportSubjects.
        if (_runtime) {   // water down previous behavior for non-bootup flow or pack list
          ghostRotateModel(modelerType);
        }
        ghostPackButtons(true);

        if (_runtime) {
          // Auto-rotate is allowed only for T, QM and S class modelers.
          if (!Module1.isModelerTClassChar(modelerType) && !Module1.isModelerQMClassChar(modelerType) && !Module1.isModelerSClassChar(modelerType)) {
            _pm.AllowAutoRotate = false;
          } else {
            _pm.AllowAutoRotate = true;
          }
        }
      }
    }

    //////////////////////////////////////////////////////////////////////
    //    resize and init packing window
    //////////////////////////////////////////////////////////////////////
    public void rescalePackWindow(bool initial) {
      // Fits the envelope into packPanel, keeping 5 px of slack, and pushes the scale, grid size,
      // cell size, touch points and small sheet to the grid. Panels of 10 px or less in either
      // dimension are skipped.
      string modelerType = "kona";

      // no need to handle packing operations when widget size is 0
      if (packPanel.Width == 0 || packPanel.Width <= 10 || packPanel.Height <= 10)
        return;

      if (!initial) {
        if (_modelerInfo != null) {
          modelerType = _modelerInfo.ModelerType;
        }
      }

      // calculate scaling factor
      double widthRatio = (packPanel.Width - 5.0) / _envelopeWidth;
      double heightRatio = (packPanel.Height - 5.0) / _envelopeHeight;
      float sizingFactor = (float)Math.Min(widthRatio, heightRatio);
      _sizingFactor = sizingFactor;

      // compute new surface size and tap value depending on sizing factor
      float surfaceWidth = (float)(_envelopeWidth * sizingFactor);
      float surfaceHeight = (float)(_envelopeHeight * sizingFactor);
      // The pixel width stored here times _hw gives the pixel height (500 times 0.8 = 400 above),
      // which drawModel and updateCmbBBoxes use to flip Y.
      double newEnvelopePixel = surfaceWidth;
      _envelopePixel = newEnvelopePixel;
      packingGridControl1.setEnvelopePixel(newEnvelopePixel);
      _hw = _envelopeHeight / _envelopeWidth;

      // resize packing grid widget
      packingGridControl1.SizingFactor = sizingFactor;
      // The grid gets the surface plus 5 px each way, height first.
      packingGridControl1.setGridSize(surfaceHeight + 5.0f, surfaceWidth + 5.0f);

      // init the grid pack window parameters
      if (_runtime) {  // water down previous behavior for non-bootup flow or pack list
        // The grid cell size is 2.1 for the H class, 2.075 for P-not-H and 1.0 otherwise, passed
        // with the surface pixel height.
        float cell;
        if (Module1.isModelerHClassChar(modelerType))
          cell = 2.1f;
        else if (Module1.isModelerPNotHClassChar(modelerType))
          cell = 2.075f;
        else
          cell = 1.00f;
        packingGridControl1.setCell(cell, (float)(_hw * _envelopePixel));
        drawSensorLocation(modelerType);
        if (modelerType.Equals("lffs")) {
          drawSmallSheetLimit(modelerType);
        }
        // Existing jobs are redrawn at the new scale; an empty pack needs no redraw.
        if (getPackCount() > 0) {
          redrawPack();
        }
      }

    }

    //////////////////////////////////////////////////////////////////////
    //    widget resize
    //////////////////////////////////////////////////////////////////////
    private void packPanel_Resize(object sender, EventArgs e)
    {
      // Attached to the preview panel's Resize event, so any layout change rescales the grid.
      rescalePackWindow(false);
    }

    //////////////////////////////////////////////////////////////////////
    //    remove selected models from packed parts
    //////////////////////////////////////////////////////////////////////
    private void removeSelectedModels()
    {
      // The selection is copied first, because removing rows changes SelectedItems during
      // enumeration.
      List<ListViewItem> removeList = new List<ListViewItem>();
      foreach (ListViewItem item in lvPackList.SelectedItems) {
        removeList.Add(item);
      }
      removeModels(removeList, false);
      if(Module1.isModelerHorizontalClassChar(_modelerInfo.ModelerType)){
          bcAddModel.Enabled = true;
      }
    }

    //////////////////////////////////////////////////////////////////////
    //    remove multiple models specified by user
    //////////////////////////////////////////////////////////////////////
    private void removeModels(List<ListViewItem> removeList, bool sacOnly)
    {
      // For each row, removes the outline from the grid, the row from the list and the engine
      // entry keyed by model number text. Then the tower, estimate, buttons and grid are refreshed
      // once.
      ListViewItem lvitem;
      bool anyDeleted = false;
      int modelNumber;

      commonnet.DuluthStatusBar.ClearAll();
      IEnumerator<ListViewItem> etor = removeList.GetEnumerator();
      // A non-empty list sets anyDeleted, which gates the tower rebuild below.
      if (etor.MoveNext()) {
        anyDeleted = true;
        do {
          lvitem = etor.Current;

          // remove from grid
          modelNumber = int.Parse(lvitem.SubItems[0].Text);
          packingGridControl1.removeModelFromGrid(modelNumber);

          // remove from view
          lvPackList.Items.Remove(lvitem);

          // The engine removes by model number rather than position, so rows already removed do
          // not shift the remaining keys.
          _pm.RemovePart(lvitem.SubItems[0].Text);
        } while (etor.MoveNext());
      }
      // A tower rebuild follows real job removals only; ClearSacrifice passes sacOnly true to
      // avoid re-creating what it removes.
      if (_useSacPart && anyDeleted && sacOnly == false)
        doAddSacrificeCommon();
      updateTimeEstimate();

      // update buttons if there are no models left
      if (getPackCount() <= 0) {
        // An empty pack resets names, comments and buttons; otherwise only the engine's list state
        // is reset.
        resetPackVariables();
      } else {
        _pm.resetListPck();
      }
      OverlapAllWithWaitCursor();
      redrawPack();
      selectGridNode();           // blank on new packs
    }

    #region draw parts in grid from pack operations

    //////////////////////////////////////////////////////////////////////
    //    draw a model in grid that matches that of the pack window
    //////////////////////////////////////////////////////////////////////
    private void drawModel( int partIndex)
    {
      // bbox row 0 is the minimum corner and row 1 the maximum, with columns x, y and z. The
      // outline is drawn at the box centre in pixels with Y flipped.
      double[,] mBBox;
      double juWidth, juHeight;
      PointF cmbLocation = new PointF();
      PointF gridLocation = new PointF();
      List<PointF[]> prc;
      Boolean overlapped = false;
      int partID;

      partID = _pm.ModelNumberAt(partIndex);       // get this model's ID 
      mBBox = _pm.BBoxAt(partIndex);
      overlapped = _pm.overlapAt(partIndex);			//check if parts are overlapped or not   

      // For a box from x 1 to 3 and y 2 to 6, the width is 2 and the height 4.
      juWidth = mBBox[1, 0] - mBBox[0, 0];
      juHeight = mBBox[1, 1] - mBBox[0, 1];

      // find middle of mBBox
      cmbLocation.X = (float)(mBBox[0, 0] + juWidth * .5);
      cmbLocation.Y = (float)(mBBox[0, 1] + juHeight * .5);
       
      // convert to pixel and update grid
      gridLocation.X = (float)((cmbLocation.X * _sizingFactor)) ;
      gridLocation.Y = (float)((cmbLocation.Y * _sizingFactor)) ;
      double y1 = (float)(_envelopePixel * _hw);
      gridLocation.Y = (float)(y1 - gridLocation.Y);

      // reassign bounding boxed information
      _pm.updateNodeLocationAt(partIndex, cmbLocation);

      // now draw outline
      prc = _pm.rotatedContourListAt(partIndex);
      // The grid draws the rotated contours with the overlap flag. juHeight is passed in job
      // units, not pixels.
      packingGridControl1.drawPackModel(partID, gridLocation, juHeight, prc, overlapped);

    }

    /// <summary>
    /// The row position is used as the engine index, which holds only while the list and _cmbList
    /// share one order.
    /// </summary>
    private void redrawPack()
    {
      int model;
      int index = 0;
      foreach (ListViewItem item in lvPackList.Items) {

        // get current model location and remove it from grid
        model = int.Parse(item.SubItems[0].Text);
        packingGridControl1.removeModelFromGrid(model);

        // redraw on grid
        drawModel(index);
        index++;
      }
    }

    #endregion

    #region remove, copy, rotate models

    private void bcRemoveModel_Click(object sender, EventArgs e)
    {
      removeSelectedModels();
    }

    private void bcCopyModel_Click(object sender, EventArgs e)
    {
      // Copies the first selected job after asking how many. The tower row cannot be copied.
      commonnet.DuluthStatusBar.ClearAll();

      if (lvPackList.SelectedIndices.Count > 0) {
        if (_pm._cmbList[lvPackList.SelectedIndices[0]].sacrificePart == true) {
          commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.SelectOneModelToCopy"), 
                                                 StatusMsgType.error);
        } else {
          CopyDialog copyDialog = new CopyDialog();
          if (copyDialog.ShowDialog() == DialogResult.OK) {
            int copies = copyDialog.Copies;
            // Pumping messages lets the closed dialog repaint before the busy work starts.
            Application.DoEvents();
            Cursor = Cursors.WaitCursor;
            CopyPackModel(copies);
            OverlapAllWithWaitCursor();
            redrawPack();
            selectGridNode();
            Cursor = Cursors.Arrow;
          }
        }
      } else {
        commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.SelectOneModelToCopy"), 
                                               StatusMsgType.error);
      }
    }

    private void CopyPackModel(int copies)
    {
      // With a tower, it is removed before copying. Because it sits at index 0, every job moves up
      // one: a job selected at row 2 is at index 1 after the clear.
      if (lvPackList.SelectedIndices.Count > 0) {
        int selectedIndex = lvPackList.SelectedIndices[0];
        PackCompatInfo packCompat;

        if (_useSacPart) {
          int modelCount = _pm.PartCount();
          ClearSacrifice();
          if (_pm.PartCount() != modelCount) {
              selectedIndex -= 1;       // so copy CMB index is not messed up by sac tower removal ...
          }
        }

        // copy the cmb information and add to new pack
        CmbInfo cmbinfo = _pm._cmbList[selectedIndex];
        packCompat = new PackCompatInfo();
        // countOriginal is false because the copy dialog's count includes only new copies.
        int createdCopies = CreateCopies(cmbinfo, copies, false, ref packCompat);

        // report how many copies were successfully created
        reportCopyNumber(createdCopies, copies, packCompat);

        // The tower is rebuilt at index 0, so the copied job's row index goes back up by one.
        if (_useSacPart) {
          doAddSacrificeCommon();   // No 'sac CMB' is being added, just get a new one and resort the list
          // The tower is back in front of the jobs, so the copied job is one row further down.
          if (_pm._cmbList[0].sacrificePart)
            selectedIndex += 1;
        }

        // After a successful copy the original job stays selected, not the new copies.
        if (createdCopies > 0) {
          updateTimeEstimate();
          redrawPack();
          lvPackList.SelectedItems.Clear();
          if(ButtonPanel.ButtonPanelControl._buttons.Context == ButtonPanel.CommandContext.PackingTab)
            lvPackList.Focus();
          lvPackList.Items[selectedIndex].Selected = true;

          _pm.resetListPck();    // doesn't work from selectGridNode ...
        }

      } else {
        commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.SelectOneModelToCopy"), 
                                               StatusMsgType.error);
      }
    }

    /// <summary>
    /// Adds up to copies duplicates of one job and returns how many were placed. Rows are labelled
    /// from the current count upward, and UnrestrictedPack is left true on exit.
    /// </summary>
    private int CreateCopies(CmbInfo cmbinfo, int copies, bool countOriginal, ref PackCompatInfo packCompat)
    {
      int i;
      CmbInfo copyCmb;
      int index = _pm.PartCount();

      _pm.UnrestrictedPack = false;
      for (i = 0; i < copies; i++) {
        // Each copy is a deep copy, so later changes to one entry do not reach the others. The
        // tower flag is cleared so a copy is never taken for the tower.
        copyCmb = _pm.DeepCopyCmb(cmbinfo);        // CMB of interest does not change
        copyCmb.sacrificePart = false;

        // add the job to the list and re-attempt addition if it fails
        packCompat = _pm.addModelToGrid(copyCmb, true);
        // Reaching the engine's job limit stops the loop without asking.
        if (packCompat.PackStatus == PackErrorCode.maxCount) {
          break;
        }
        else if (packCompat.PackStatus != PackErrorCode.none) {
          // Any other failure asks the user. Yes lifts limits and steps i back so the same copy is
          // tried again; No stops. For 3 copies with the second refused, 1 is returned.
          if(OverlapPackQuery(OverlapAction.CopyCmb, i, copies - i, countOriginal)) {
            _pm.UnrestrictedPack = true;
            i -= 1;
          } else
            break;
        }
        else
        {
          // Two extensions are stripped from the original path, so "Gear.cmb.gz" and "Gear.cmb"
          // both label as "Gear".
          string label = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(copyCmb.originalPath));
          addModelToGui(index++, label, true);
        }
      }
      _pm.UnrestrictedPack = true;
      return i;
    }

    private enum OverlapAction {AddCmb, CopyCmb};
    private bool OverlapPackQuery(OverlapAction action, int cmbsFit, Int32 additional,
                                 bool countOriginal)
    { 
      // When the pack already overlaps, the answer is yes without asking. Otherwise the user is
      // asked whether to place the job anyway, and true means anything but No.
      if (OverlapAllWithWaitCursor() > -1) {
        return true;
      }

      // Adjust numbers to more accurately reflect user's intent
      const bool COUNT_ORIGINAL = true;
      if (countOriginal == COUNT_ORIGINAL) {
        // With countOriginal, the already-added original counts as fitting. For example, copy 2
        // failing with the original counted reports 3 as fitting.
        cmbsFit += 1;
      }

      string packNameFit, packNameTitle, packTitle, packMessage;

      // A single pending job uses the one-job text; more use the count text, for example "3".
      switch (additional) {
      case 1:
        packNameFit = rstr.GetString("PrinterPacking.CMBAddOneOverlap");
        break;
      default:
        packNameFit = String.Format(rstr.GetString("PrinterPacking.CMBAddManyOverlap"), additional.ToString());
        break;
      }
      switch (cmbsFit) {

      case 0:
        packNameTitle = rstr.GetString("PrinterPacking.CMBNotFit");
        break;
      case 1:
        packNameTitle = rstr.GetString("PrinterPacking.CMBOnlyOneFit");
        break;
      default:
        packNameTitle = String.Format(rstr.GetString("PrinterPacking.CMBOnlySome"), cmbsFit.ToString());
        break;
      }

      // Choose message to user per result of Pack operation
      if (action == OverlapAction.CopyCmb) {
        packTitle = rstr.GetString("PrinterPacking.CouldNotAddAllCMBsTitle");
        packMessage = String.Format("{0}\n{1}", packNameTitle, packNameFit);
      } else {
        packTitle = rstr.GetString("PrinterPacking.CouldNotAddCMBTitle");
        packMessage = rstr.GetString("PrinterPacking.CouldNotAddCMBText");
      }

      return (MessageBox.Show(packMessage, packTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.No);
    }

    #endregion

    //////////////////////////////////////////////////////////////////////
    //    check for overlap
    //////////////////////////////////////////////////////////////////////
    private int OverlapAllWithWaitCursor()
    {
      // Shows a wait cursor for the engine's overlap test, then restores the old cursor. Callers
      // treat a result of 0 or more as overlap and -1 as none.
      Cursor origCursor = Cursor;
      Int32 rv;

      Cursor = Cursors.WaitCursor;
      rv = _pm.partsOverlap();
      Cursor = origCursor;
 
      return rv;
    }

    //////////////////////////////////////////////////////////////////////
    //    show save window and prompt to save file
    //////////////////////////////////////////////////////////////////////
    private bool PromptForCmbFileName(string dlgTitle, ref string cmbPath)
    {
      // Opens the save dialog starting from the file name part of cmbPath and returns the chosen
      // full path through cmbPath. Cancel gives false and leaves cmbPath unchanged.
      saveFileDialog1.Title = dlgTitle;
      // The filter label shows only *.cmb, but the pattern accepts both .cmb and .cmb.gz.
      saveFileDialog1.Filter = string.Format("{0} (*.{1})|*.{2};*.{3}",
                               rstr.GetString("ToolpathFiles"),
                               "cmb", "cmb", "cmb.gz");

      string defaultExt;
      if (_zipCMB)
        defaultExt = "cmb.gz";
      else
        defaultExt = "cmb";
      saveFileDialog1.DefaultExt = defaultExt;
      saveFileDialog1.AddExtension = true;
      saveFileDialog1.OverwritePrompt = true;
      saveFileDialog1.ValidateNames = true;
      saveFileDialog1.CheckPathExists = true;
      FileInfo fi = new FileInfo(cmbPath);
      saveFileDialog1.FileName = fi.Name;
      if (saveFileDialog1.ShowDialog() == DialogResult.OK) {
        cmbPath = saveFileDialog1.FileName;
        return true;
      }
      return false;
    }

    //////////////////////////////////////////////////////////////////////
    //    save packed cmb parts file
    //////////////////////////////////////////////////////////////////////
    private void bcSavePack_Click(object sender, EventArgs e)
    {
      string cmbPath;
      bool choice, excludeSacTower = false;
      int index;
      bool sacTowerCMBLoaded = false;
      PackErrorCode error;
      StringBuilder msg;
      PackCompatInfo packInfo;

      // Saves the pack to a user-chosen file. An overlapping pack is refused unless overlap is
      // allowed, input files cannot be overwritten, the tower may be left out, and a saved file
      // that fails the envelope check is deleted.
      int overlapIndex = OverlapAllWithWaitCursor();
      commonnet.DuluthStatusBar.ClearAll();
      if(overlapIndex >= 0){		// overlap exists, run the overlap check
        if(_rndOptions != null && !_rndOptions.AllowOverlapDownload){
          redrawPack();
          selectGridNode();
          commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.OverlapCMBStatus"), StatusMsgType.error);
          // display message box
          MessageBox.Show(rstr.GetString("PrinterPacking.OverlapCMBMessage"),
                            rstr.GetString("PrinterPacking.OverlapCMBTitle"),
                             MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }
      }

      // The pack name, with invalid characters handled, becomes the suggested file name.
      cmbPath = ValidateCmbName(tbPackName.Text);

      choice = PromptForCmbFileName(rstr.GetString("PrinterPacking.SavePackToFile"), ref cmbPath);

      if (choice && cmbPath.Length >= 1) {

        // Check for overwriting an active packed CMB file ...
        if (_pm.isPartPacked(cmbPath) == true) {
          // The loop repeats until the path is not one of the packed input files, or the user
          // cancels either dialog.
          do {
            msg = new StringBuilder();
            msg.AppendFormat(rstr.GetString("PrinterPacking.CannotOverwritePackedFile"), saveFileDialog1.FileName);
            if (MessageBox.Show(this, msg.ToString(), rstr.GetString("PrinterPacking.RenameCMB"),
                                MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Question) == DialogResult.Cancel) {
              return;
            }
            choice = PromptForCmbFileName(rstr.GetString("SelectDifferentName"), ref cmbPath);
            if (choice == false)
              return;
          } while (_pm.isPartPacked(cmbPath) == true);
        }

        if (_useSacPart == true) {
          sacTowerCMBLoaded = false;
          // All entries are scanned and their tower flags ORed, so one tower anywhere in the list
          // triggers the question.
          for (index = _pm.PartCount() - 1; index >= 0; index--) {
            sacTowerCMBLoaded |= _pm._cmbList[index].sacrificePart;
          }

          if (sacTowerCMBLoaded) {
            if (MessageBox.Show(this, rstr.GetString("PrinterPacking.ExcludeSacTowerText"),
                                      rstr.GetString("PrinterPacking.ExcludeSacTowerTitle"),
                                       MessageBoxButtons.YesNo,
                                       MessageBoxIcon.Question,
                                       MessageBoxDefaultButton.Button1) == DialogResult.Yes)
              excludeSacTower = true;
          }
        }

        // The manual name flag is cleared so the pack name follows the saved file.
        _manualPackName = false;
        _packNameFromProgram = true;
        setPackNameText(cmbPath, false);

        commonnet.DuluthStatusBar.ClearAll();
        Application.DoEvents();
        // If the GUI cannot be blocked, nothing is saved and no status is shown.
        if(ButtonPanel.ButtonPanelControl._buttons.BlockGui(true)){
        try
        {
        ButtonPanel.ButtonPanelControl._buttons.cancel_Enable(true);

        Module1.doSpdqCmd(String.Format("set modelerType {0}", _modelerInfo.ModelerType), null, 0);
        // The extension is forced to the zip setting; for example "job.cmb" with zip on becomes
        // "job.cmb.gz".
        cmbPath = GetZipCMBExtension(_zipCMB, cmbPath);
        error = SaveAndUpdatePack(cmbPath, buildCmbComment(), false, excludeSacTower);

        if (ButtonPanel.ButtonPanelControl._buttons.printCanceled()) {
          commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.MergedCanceled"), StatusMsgType.status);
        } else if (error == PackErrorCode.none) {
          commonnet.DuluthStatusBar.SetStatusText(String.Format(rstr.GetString("PrinterPacking.MergedPackedCMBs"), cmbPath), StatusMsgType.status);

          // Call envelopeCheck to force job to fit, early on, if the .cmb is copied manually
		  CmbInfo cmbSchedule = new PackMethods.CmbInfo(cmbPath, false, -1);
          // The saved file is checked against the envelope straight away, and a file that does not
          // fit is deleted.
          packInfo = _pm.envelopeCheck(cmbSchedule);
          if (packInfo.PackStatus != PackErrorCode.none) {
            reportPackErrors(packInfo);
            File.Delete(cmbPath);		// Cleanup ...
          }
        } else if (error == PackErrorCode.fileModifiedTime) {
            packInfo = new PackCompatInfo(); 
            packInfo.PackStatus = PackErrorCode.fileModifiedTime;
            reportPackErrors(packInfo);
        } else {
          commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.MergedFailed"), StatusMsgType.error);
        }
        // change displayed file
        if (saveFileDialog1.FileName.Length > 1)
          setPackNameText(saveFileDialog1.FileName, false);

        }finally{
          ButtonPanel.ButtonPanelControl._buttons.cancel_Enable(false);
          ButtonPanel.ButtonPanelControl._buttons.BlockGui(false);
          }
       }
      }
    }

    /// <summary>
    /// Fetches the current build-time factor from the printer side and passes the raw reply to the
    /// interpreter, then saves. The estimate is refreshed only after a save that succeeded and was
    /// not cancelled.
    /// </summary>
    private PackErrorCode SaveAndUpdatePack(string sPackFile, string sCmbComment, bool estimateOnly, bool excludeSacTower)
    {
      PackErrorCode error;
      //  Now get the up-to-date buildTimeEstFactor settings ...
      StringBuilder buildTimeEstFactor = new StringBuilder(32);
      Module1.doInsightCmd("set $modelerType:timeEstFactor", buildTimeEstFactor, buildTimeEstFactor.Capacity);

      Module1.doSpdqCmd(String.Format("set buildTimeEstFactor {0}", buildTimeEstFactor.ToString()), null, 0);

      error = _pm.savePackFile(sPackFile, sCmbComment, estimateOnly, excludeSacTower, CMBmergeOrdersByMode);
      if (error == PackErrorCode.none && !(ButtonPanel.ButtonPanelControl._buttons.PeekPrintCanceled()))
        updateTimeEstimate();      // So, the Download time estimate is the same as the Save Time estimate
      return (error);
    }
    //////////////////////////////////////////////////////////////////////
    //    rotate specified models
    //////////////////////////////////////////////////////////////////////
    private void bcRotateModel_Click(object sender, EventArgs e)
    {
      // Attached to both bcRotateModel and bcRotateModelCCW; it rotates counter-clockwise with
      // limits lifted.
      _pm.UnrestrictedPack = true;
      RotateModel(true);
    }

    //////////////////////////////////////////////////////////////////////
    //    rotate model with bounding box checks
    //////////////////////////////////////////////////////////////////////
    private void RotateModel(bool ccw)
    {
      // The degree box allows 0 to 360. Clockwise negates it, so 90 becomes -90.
      double rotateDegree = (double)ncRotateDegrees.Value;
      if (!ccw)
        rotateDegree = -rotateDegree;

      commonnet.DuluthStatusBar.ClearAll();
      if(ButtonPanel.ButtonPanelControl._buttons.Context == ButtonPanel.CommandContext.PackingTab)
        lvPackList.Focus();
      int selectedParts = lvPackList.SelectedIndices.Count;

      // if more than 1 part is selected, message error to highlight one part only
      if (selectedParts != 1) {

        // Zero or several selected rows get the same message, because rotation works on exactly
        // one job.
        if (selectedParts < 1) { // no part selected default to nothing ....
          commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.SelectOneToRotate"), StatusMsgType.error);
        } else {
          commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.SelectOneToRotate"), StatusMsgType.error);
        }
      } else {

        // get model ID, which is different from the ui numbering system
        ListViewItem lvitem = lvPackList.SelectedItems[0];

        // The engine rotates by model number text, not by row position.
        string modelId = lvitem.SubItems[0].Text;

        // rotate model through packmethods
        if (!_pm.doRotateModel(modelId, rotateDegree)) {
          commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.CouldNotFitRotate"), StatusMsgType.error);
        } else {

          // refresh pattern as it was rotated
          int modelNumber = int.Parse(modelId);
          // The old outline is removed before the redraw so the rotated contours replace it.
          packingGridControl1.removeModelFromGrid(modelNumber);

          OverlapAllWithWaitCursor();
          redrawPack();
          selectGridNode();           // blank on new packs
          _pm.resetListPck();

          selectGridNode();
        }
      }
    }

    //////////////////////////////////////////////////////////////////////
    //    update time estimate text display
    //////////////////////////////////////////////////////////////////////
    private void updateTimeEstimate()
    {
      string units;
      double partVol;
      double supportVol;
      string sep;
      // Seconds are truncated to an int, and 30 s is added so the shown minutes round to nearest.
      // 3729 s (1:02:09) shows "1:02", while 3750 s (1:02:30) shows "1:03".
      TimeSpan ts = new TimeSpan(0, 0, (int)_pm.CumulativeBuildTime);

      ts = ts.Add(new TimeSpan(0, 0, 30));       // add 30 s

      // Hours come from TotalSeconds, so a build longer than a day shows, for example, "26"
      // instead of wrapping.
      int hours = (int)(ts.TotalSeconds / 3600);

      // The separator comes from the current culture, for example ":" or ".".
      sep = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
      lcTimeEstimate.Text = String.Format("{0:D1}{1}{2:D2}", hours, sep, ts.Minutes);

      // Volumes are converted to display units and shown with two decimals plus the unit's label.
      partVol = _displayUnits.VolumeToDisplayUnits(_pm.CumulativePartVolume);
      supportVol = _displayUnits.VolumeToDisplayUnits(_pm.CumulativeSupportVolume);
      units = _displayUnits.CubicVolumeUnits;
      lbPartVolume.Text = String.Format("{0} {1}", partVol.ToString("N2"), units);
      lbSupportVolume.Text = String.Format("{0} {1}", supportVol.ToString("N2"), units);
    }

    //////////////////////////////////////////////////////////////////////
    //    set packname textbox
    //////////////////////////////////////////////////////////////////////
    private void setPackNameText(string fullPath, bool addPackPrefix)
    {
      // Sets the pack name from a path unless the user typed one. Both extensions are stripped,
      // and "Pack_" is added when requested and the name does not already start with it.
      const bool PACK_PREFIX = true;
      const string PACK_PREFIX_TRAIL = "Pack_";
      StringBuilder sb = new StringBuilder(200);
      string name;
      int prefixCompare;

      // leave a manually entered pack name alone
      if (_manualPackName != true) {

        // indicate this.tbPackName change is from program
        _packNameFromProgram = true;

        // set text
        name = Path.GetFileName(fullPath);
        if (name.EndsWith(".gz", true, CultureInfo.InvariantCulture))
          name = Path.GetFileNameWithoutExtension(name);
        if (name.EndsWith(".cmb", true, CultureInfo.InvariantCulture))
          name = Path.GetFileNameWithoutExtension(name);
        // The comparison is case-sensitive, so "Bracket" becomes "Pack_Bracket" while
        // "Pack_Bracket" stays as it is and "pack_x" gains a prefix.
        prefixCompare = String.Compare(PACK_PREFIX_TRAIL, 0, name, 0, PACK_PREFIX_TRAIL.Length);
        if (addPackPrefix == PACK_PREFIX && prefixCompare != 0)
          sb.Append(PACK_PREFIX_TRAIL);
        sb.Append(name);

        // The program flag set above makes TextChanged ignore this change. ValidateChildren then
        // runs tbPackName_Validating, which stores the name in _pm.PackName.
        tbPackName.Text = sb.ToString();
        ValidateChildren();
      }
    }

    //////////////////////////////////////////////////////////////////////
    //    pack list select event handling for the list of CMBs in the 
    //    order they each connect to the touch point. also causes later
    //    operations to be selected based on pack window selections
    //////////////////////////////////////////////////////////////////////
    private void lvPackList_SelectedIndexChanged(object sender, EventArgs e)
    {
      // _selectionSource 0 means idle, 1 means the grid is pushing a selection into the list, and
      // 2 means the list is pushing to the grid. Only idle or list-driven changes go on to the
      // grid.
      if (_selectionSource == 0) {  // selection comes from the ui
        _selectionSource = 2;
      }
      if (_selectionSource == 2) {
        selectGridNode();
      }

    }

    public int getPackCount()
    {
      return _pm.PartCount();
    }

    public string getPackName()
    {
      return _pm.PackName;
    }

    /// <summary>
    /// These accessors index _cmbList directly; an index outside the list throws.
    /// </summary>
    public double getCumulativeBuildTime(int index)
    {
      return _pm._cmbList[index].timeEstimate;
    }

    public string getCmbFile(int index)
    {
      return _pm._cmbList[index].fullPath;
    }

    private void autoPackCenter()
    {
      // Centred packing is used only when the interpreter replies exactly "true" and the pack
      // options also ask for it.
      const bool AUTOCENTER_ON = true;
      StringBuilder sb = new StringBuilder(24);

      Module1.doInsightCmd("set ::autoCenterToolpath", sb, sb.Capacity);

      if (String.Equals(sb.ToString(), "true") && _autoPackCenter == AUTOCENTER_ON) {
        _pm.packAtCenter(true);
      } else {
        _pm.packAtCenter(false);
      }
    }

    private bool isPackCompatible()
    {
      bool ret = true;
      // Printer resolution is converted by 25.4 when display units are mm and compared with the
      // pack slice height within 0.0001. For example, 0.254 gives 0.01, which matches a 0.01
      // slice.
      double printerResolution = double.Parse(_layerResolution.layerResolution);

      // Resolution are always reported in mm in the CMB files, so, make sure they are the same here ...
      if (_displayUnits.Units.Equals("mm")) {
        printerResolution = printerResolution / 25.4;
      }
      if (Math.Abs(_pm.PackSliceHeight - printerResolution) > 0.0001) {
        ret = false;
      }

      return ret;
    }

    //////////////////////////////////////////////////////////////////////
    //    update current bounding box information stored in CmbInfo 
    //////////////////////////////////////////////////////////////////////
    private void updateCmbBBoxes()
    {
      // Rebuilds each engine bounding box from where the grid currently shows the job. It is used
      // after a failed repack, so the engine matches the screen.
      double[,] orBBox;
      double[,] newBBox;

      int markCounter = -1;

      foreach (ListViewItem item in lvPackList.Items) {
        markCounter++;
        orBBox = _pm.BBoxAt(markCounter);

        newBBox = new double[2, 3];
        double jWidth;
        double jHeight;

        int modelNumber = int.Parse(item.SubItems[0].Text);
        PointF gridLocation = packingGridControl1.findCurrentLocation(modelNumber);
        jWidth = orBBox[1, 0] - orBBox[0, 0];
        jHeight = orBBox[1, 1] - orBBox[0, 1];

        // upper left corner in CMB coordinates
        newBBox[0, 0] = (gridLocation.X / _sizingFactor) - jWidth * .5;

        // upper left corner in CMB coordinates
        float y1 = (float)(_envelopePixel * _hw);
        gridLocation.Y = (float)(y1 - gridLocation.Y);
        newBBox[0, 1] = (gridLocation.Y / _sizingFactor) - jHeight * .5;
        newBBox[1, 0] = newBBox[0, 0] + jWidth;
        newBBox[1, 1] = newBBox[0, 1] + jHeight;
        newBBox[0, 2] = orBBox[0, 2];
        newBBox[1, 2] = orBBox[1, 2];
        _pm.SetBBoxAt(markCounter, newBBox);
      }	

    }

    ///////////////////////////////////////////////////////////
    //    Find List View Item - by Text, first occurrence ...
    ///////////////////////////////////////////////////////////
    public ListViewItem FindInListView(ListView lv, string sText)
    {
      // Returns the first row whose column 0 equals the text exactly, or null when none does.
      ListViewItem ret = null;    // So, if the name isn't found, return that ...

      foreach (ListViewItem item in lv.Items) {
        if (String.Equals(item.SubItems[0].Text, sText)) {
          ret = item;
          break;
        }
      }
      return (ret);
    }

    //////////////////////////////////////////////////////////////////////
    //    to grid selects
    //////////////////////////////////////////////////////////////////////
    private void selectGridNode()
    {
      // Pushes each row's selected state to the grid by model number. _selectionSource is 2 while
      // this runs, then drops back to 0.
      _updatePackedList = false;      // to block double sorting after model selected
      _selectionSource = 2;           // notify that selection comes from this callback

      foreach (ListViewItem item in lvPackList.Items) {
        string id = item.SubItems[0].Text;
        packingGridControl1.selectGridNode(id, item.Selected);
      }
      if (_selectionSource == 2)      // another selection can occur
        _selectionSource = 0;
    }

    //////////////////////////////////////////////////////////////////////
    //    clear pack button was clicked
    //////////////////////////////////////////////////////////////////////
    private void bcClearPack_Click(object sender, EventArgs e)
    {
      // ClearSacrifice runs before ClearPack so tower files are deleted while the tower entries
      // can still be found. Temp copies are then deleted and forgotten.
      commonnet.DuluthStatusBar.ClearAll();
      ClearSacrifice();
      ClearPack();
      int imax = _tmpCmbList.Count - 1;
      if (imax >= 0) {
        do {
          string item = _tmpCmbList[imax] as string;
          if (File.Exists(item)) {
            File.Delete(item);
          }
        } while (--imax >= 0);
      }
      if (_tmpCmbList.Count > 0) {
        _tmpCmbList.Clear();
      }
    }

    //////////////////////////////////////////////////////////////////////
    //    Pack Options button was pushed, show modal dialog box
    //////////////////////////////////////////////////////////////////////
    private void bcPackOptions_Click(object sender, EventArgs e)
    {
      // Opens pack options filled from current state. On OK, applies the gutter, print, centring
      // and tower settings and stores the overlap-download permission.
      double Gx, Gy;

      PackOptions dlg = new PackOptions(_displayUnits);
      dlg.XYGutter = _gutterX;
      dlg.AutoPrint = _autoPrint;
      dlg.AutoCenter = _autoPackCenter;
      dlg.IncludeSacPart = _useSacPart;
      dlg.FullHeightSacPart = _fullHeightSacPart;

      if (_rndOptions != null) {
        dlg.AllowOverlapDownload = _rndOptions.AllowOverlapDownload;
      } else {
        dlg.AllowOverlapDownload = false;
      }

      if (dlg.ShowDialog() == DialogResult.Cancel) {
        commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.PackOptionsChangeCancel"), StatusMsgType.status);
      } else {

        // A changed gutter goes to the interpreter and the pack is rechecked and redrawn.
        if (dlg.XYGutter != _gutterX) {
          double gutter = dlg.XYGutter;
          Module1.doSpdqCmd(String.Format("SetGutter {0}",  gutter.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                         null, 0);
          OverlapAllWithWaitCursor();
          redrawPack();
          selectGridNode();
 
        }
        // The dialog has one XY gutter value, so X and Y are both set to it before the engine gets
        // the new dimensions.
        Gx = dlg.XYGutter;
        _gutterX = Gx;
        Gy = dlg.XYGutter;
        _gutterY = Gy;
        _pm.printerDimensions(_envelopeHeight, _envelopeWidth, Gx, Gy);

        // Auto Print on Download ...
        _autoPrint = dlg.AutoPrint;
        _autoPackCenter = dlg.AutoCenter;
        // Turning the tower on or changing its height mode rebuilds it; turning it off removes it.
        if (dlg.IncludeSacPart != _useSacPart || dlg.FullHeightSacPart != _fullHeightSacPart) {
          _useSacPart = dlg.IncludeSacPart;
          _fullHeightSacPart = dlg.FullHeightSacPart;
          if (dlg.IncludeSacPart) {
            doAddSacrificeCMB(true);
            OverlapAllWithWaitCursor();
            redrawPack();
            selectGridNode();
            _pm.resetListPck();
            Cursor = Cursors.Arrow;
          } else
            ClearSacrifice();
        }
        // this is for apply/accept in the overlap dialog

        if (_rndOptions != null) {
          _rndOptions.SetAllowOverlapDownload(this, dlg.AllowOverlapDownload);
        }
      }
    }

    //////////////////////////////////////////////////////////////////////
    //    cmb info button
    //////////////////////////////////////////////////////////////////////
    private void bcCmbInfo_Click(object sender, EventArgs e)
    {
      // Shows details of the first selected job, with build modes translated for display; nothing
      // happens without a selection.
      if (lvPackList.SelectedIndices.Count > 0) {
        var cmbInfoDlg = new CmbInfoDlg(_pm._cmbList[lvPackList.SelectedIndices[0]],
                                        _displayUnits, new BuildModeStringHandler(mapBuildModeToDisplayString));
        cmbInfoDlg.ShowDialog();
      }
    }

    //////////////////////////////////////////////////////////////////////
    //    Estimate Only - save packed cmb parts file
    //////////////////////////////////////////////////////////////////////
    private void bcEstimateOnly_Click(object sender, EventArgs e)
    {
      StringBuilder tmpCmbName;
      commonnet.DuluthStatusBar.ClearAll();

      // Writes the pack to an interpreter-chosen temp file in estimate-only mode, so the estimates
      // refresh without saving a user file. The same overlap gate as saving applies.
      if (OverlapAllWithWaitCursor() >= 0) {    // overlap exists, run the overlap check
        if (_rndOptions != null && !_rndOptions.AllowOverlapDownload) {
          redrawPack();
          selectGridNode();
          commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.OverlapCMBStatus"), 
                                                  StatusMsgType.error);
          // display message box
         MessageBox.Show(rstr.GetString("PrinterPacking.OverlapCMBMessage"),
                          rstr.GetString("PrinterPacking.OverlapCMBTitle"),
                          MessageBoxButtons.OK, MessageBoxIcon.Error);
         return;
           }
        }

        // hard-coded filename
        if(ButtonPanel.ButtonPanelControl._buttons.BlockGui(true))
        {
        try
        {
        ButtonPanel.ButtonPanelControl._buttons.cancel_Enable(true);
        Module1.doSpdqCmd(String.Format("set modelerType {0}", _modelerInfo.ModelerType), null, 0);
        const int outLineSz = 512;
        tmpCmbName = new StringBuilder(outLineSz);
        Module1.doSpdqCmd("tempFilename [file join [set ::tempFileDir] tempjob.cmb]",
                            tmpCmbName, tmpCmbName.Capacity);

        PackErrorCode error = SaveAndUpdatePack(tmpCmbName.ToString(), "estimateOnly", true, false);

        if (ButtonPanel.ButtonPanelControl._buttons.printCanceled()) {
          commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.EstimateCanceled"), StatusMsgType.status);
        } else if (error == PackErrorCode.none) {
          commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.EstimateComplete"), StatusMsgType.status);
        } else {
          commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.EstimateFailed"), StatusMsgType.error);
        }
        }finally{
        ButtonPanel.ButtonPanelControl._buttons.cancel_Enable(false);
        ButtonPanel.ButtonPanelControl._buttons.BlockGui(false);
          }
      }
    }

    //////////////////////////////////////////////////////////////////////
    //    check if CMB is already packed
    //////////////////////////////////////////////////////////////////////
    private bool isPartPacked(string cmbPath)
    {
      return _pm.isPartPacked(cmbPath);
    }

    //////////////////////////////////////////////////////////////////////
    //    add or strip the compressed cmb extension
    //////////////////////////////////////////////////////////////////////
    private string GetZipCMBExtension(bool zipflag, string filename)
    {
      // Makes the extension match the zip flag, checking case-insensitively while keeping the
      // caller's case. With zip on, "a" becomes "a.cmb.gz" and "A.CMB" becomes "A.CMB.gz"; with
      // zip off, "a.cmb.gz" loses ".gz" and "a" gains ".cmb".
      string fileExtName = filename;

      if (zipflag) {
        if (!filename.ToLower().EndsWith(".cmb.gz")) {
          if (filename.ToLower().EndsWith(".cmb")) {
            fileExtName = filename + ".gz";
          } else {
            fileExtName = filename + ".cmb.gz";
          }
        }
      } else {
        if (!filename.ToLower().EndsWith(".cmb")) {
          if (filename.ToLower().EndsWith(".cmb.gz")) {
            fileExtName = filename.Substring(0, filename.Length-3); 
          } else {
            fileExtName = filename + ".cmb";
          }
        }
      }

      return (fileExtName);
    }

    /// <summary>
    /// Registered with the engine in the constructor, so the engine pulls tower settings when it
    /// needs them. Height is 0 whenever the tower is off.
    /// </summary>
    private void SacPartParams(ref bool useFlag, ref double towerHeight, ref bool fullHeightFlag)
    {
      useFlag = _useSacPart;
      fullHeightFlag = _fullHeightSacPart;
      if (useFlag) {
         towerHeight = _sacPartHeight;
      } else {
        towerHeight = 0;
      }
    }

    //////////////////////////////////////////////////////////////////////
    //    envelope size display 
    //////////////////////////////////////////////////////////////////////
    private void UpdateEnvelopeSize()
    {
      // Reads the envelope from the printer side, converts X and Y to display units and shows them
      // with two decimals and the unit label. Calls off the UI thread are marshalled first.
      if (this.InvokeRequired) {
        this.Invoke(new UpdateEnvelopeSizeDelegate(UpdateEnvelopeSize));
      } else {

        string unitsvalue = "";

        // get envelope values first.
        StringBuilder printerModelerResponse = new StringBuilder(100);
        const string _printerEnvelopeCmd = "set $::modelerType:envelope";

        char[] cmdseparator = new Char[] { ' ' };
        double envelopeXRes, envelopeYRes;

        Module1.doInsightCmd(_printerEnvelopeCmd, printerModelerResponse, printerModelerResponse.Capacity);
        string[] cmdparms = printerModelerResponse.ToString().Split(cmdseparator);
        // The envelope reply is width, depth and height: tokens 0 and 1 are X and Y in inches
        // before unit conversion.
        envelopeXRes = double.Parse(cmdparms[0], CultureInfo.InvariantCulture);
        envelopeYRes = double.Parse(cmdparms[1], CultureInfo.InvariantCulture);
        envelopeXRes = _displayUnits.LengthToDisplayUnits(envelopeXRes);
        envelopeYRes = _displayUnits.LengthToDisplayUnits(envelopeYRes);
        if (_displayUnits != null) {
          if (_displayUnits.Units.Equals("inches")) {
            unitsvalue = rstr.GetString("UnitStringIn");
          } else {
            unitsvalue = rstr.GetString("UnitStringMm");
          }
        }

        xEnvSize.Text = String.Format("{0:F} {1}", envelopeXRes, unitsvalue);
        yEnvSize.Text = String.Format("{0:F} {1}", envelopeYRes, unitsvalue);
      }
    }

    public List<CmbInfo> GetCmbList()
    {
      return (_pm._cmbList);
    }

    //////////////////////////////////////////////////////////////////////
    //    Make sure no invalid characters are in the pack filename.
    //////////////////////////////////////////////////////////////////////
    private string ValidateCmbName(string cmbName)
    {
      // Hands the name to GetValidName, which may alter it, and returns the result. The program
      // flag is held true only during that call, so TextChanged ignores edits it causes.
      string namePart;
      StringBuilder nameWithPathPortion;

      namePart = cmbName.ToString();

      nameWithPathPortion = new StringBuilder();

      try {
        _packNameFromProgram = true;
        nameWithPathPortion.Append(namePart);
        // makeValid means characters were changed, and the user is told the name was altered.
        if (commonnet.ValidateFileName.GetValidName(nameWithPathPortion) == CmbFileNameValid.makeValid) {
          commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.TruncatedName"), StatusMsgType.error);
        }
      } finally {
        _packNameFromProgram = false;
      }

      return (nameWithPathPortion.ToString());
    }

    //////////////////////////////////////////////////////////////////////
    //    Pack Name
    //////////////////////////////////////////////////////////////////////
    private void tbPackName_Validating(object sender, CancelEventArgs e)
    {
      // Only non-empty names are checked and copied into the engine's pack name.
      if (tbPackName.Text.Length >= 1) {
        string previousPackName = tbPackName.Text;
        string validPackName = ValidateCmbName(previousPackName);
        // A correction made here is the program's, so it does not count as a user edit.
        _packNameFromProgram = !validPackName.Equals(previousPackName);
        tbPackName.Text = validPackName;

        // Force validation back to _pm so closing the app doesn't remove our work ...
        _pm.PackName = tbPackName.Text;
      }
    }

    //////////////////////////////////////////////////////////////////////
    //    when user edits pack name
    //////////////////////////////////////////////////////////////////////
    private void tbPackName_TextChanged(object sender, EventArgs e)
    {
      // detect if user manually edited - but ignore program generated ones
      if (!_packNameFromProgram)
        _manualPackName = true;
      // Each program change to the name must set the flag right before assigning Text, since the
      // flag is consumed by the next change.
      _packNameFromProgram = false;
    }

    //////////////////////////////////////////////////////////////////////
    //    pack error reporting to user
    //////////////////////////////////////////////////////////////////////
    private void reportPackErrors(PackCompatInfo packInfo)
    {
      // Builds a message for the error code and shows it in a dialog. Every code other than none
      // shows one, including cmbPathNotSet with an empty body.
      if (packInfo.PackStatus != PackErrorCode.none) {
        StringWriter err = new StringWriter();
        string title = rstr.GetString("PrinterPacking.CouldNotAddCMBTitle");
        string unittype;
        if (_displayUnits.Units.Equals("inches")) {
          unittype = rstr.GetString("UnitStringIn");
        } else {
          unittype = rstr.GetString("UnitStringMm");
        }

          switch (packInfo.PackStatus) {
          case PackErrorCode.missingFile:
            err.WriteLine(rstr.GetString("PrinterPacking.MissingCMB"));
            break;
          case PackErrorCode.missingPrinterSw:
            err.WriteLine(rp.GetString("PrinterPacking.TypeIncompatible"));
            err.WriteLine();
            err.WriteLine(rp.GetString("PrinterPacking.PrinterType"), ModelServerTypes.Modeler.DisplayTypeFromInternalMType(packInfo.ModelerPrereq));
            err.WriteLine(rp.GetString("PrinterPacking.PrinterTypeCMB"), ModelServerTypes.Modeler.DisplayTypeFromInternalMType(packInfo.CMBActual));
            break;
          case PackErrorCode.materialIncompatible:
            err.WriteLine(rstr.GetString("PrinterPacking.ModelMatlNotAvailable"));
            err.WriteLine();
            err.WriteLine(rstr.GetString("PrinterPacking.ModelMatlSystem"), packInfo.ModelerPrereq);
            err.WriteLine(rstr.GetString("PrinterPacking.ModelMatlCMB"), packInfo.CMBActual);
            break;
          case PackErrorCode.incompatibleLayer:
            // A printer type that refuses the job's layer height names no height of its own.
            double prereq;
            // An unreadable prerequisite height leaves prereq at 0 and omits the pack line. The
            // job's own height is parsed strictly.
            bool prereqKnown = double.TryParse(packInfo.CMBPrereq, NumberStyles.Float, CultureInfo.InvariantCulture, out prereq);
            double cmbActual = double.Parse(packInfo.CMBActual, CultureInfo.InvariantCulture);
            err.WriteLine(rstr.GetString("PrinterPacking.LayerIncompatible"));
            err.WriteLine();
            {
              double preRequ = _displayUnits.LengthToDisplayUnits(prereq);
              if (prereqKnown)
                err.WriteLine(rstr.GetString("PrinterPacking.LayerPack"), preRequ.ToString("f3"), unittype);
              double calactual = _displayUnits.LengthToDisplayUnits(cmbActual);
              err.WriteLine(rstr.GetString("PrinterPacking.LayerCMB"), calactual.ToString("f3"), unittype);
            }
            break;
          case PackErrorCode.modelMaterialIncompatible:
            err.WriteLine(rstr.GetString("PrinterPacking.ModelMatlNotCompatible"));
            err.WriteLine();
            err.WriteLine(rstr.GetString("PrinterPacking.ModelMatlPack"), packInfo.CMBPrereq);
            err.WriteLine(rstr.GetString("PrinterPacking.ModelMatlCMB"), packInfo.CMBActual);
            break;
          case PackErrorCode.supportMaterialIncompatible:
            err.WriteLine(rstr.GetString("PrinterPacking.SupportMatIncompatible"));
            err.WriteLine();
            err.WriteLine(rstr.GetString("PrinterPacking.SupportMatlPack"), packInfo.CMBPrereq);
            err.WriteLine(rstr.GetString("PrinterPacking.SupportMatlCMB"), packInfo.CMBActual);
            break;
          case PackErrorCode.modelTipIncompatible:
            err.WriteLine(rstr.GetString("PrinterPacking.PartTipIncompatible"));
            err.WriteLine();
            err.WriteLine(rstr.GetString("PrinterPacking.PartTipPack"), packInfo.CMBPrereq);
            err.WriteLine(rstr.GetString("PrinterPacking.PartTipCMB"), packInfo.CMBActual);
            break;
          case PackErrorCode.supportTipIncompatible:
            err.WriteLine(rstr.GetString("PrinterPacking.SupportTipIncompatible"));
            err.WriteLine();
            err.WriteLine(rstr.GetString("PrinterPacking.SupportTipPack"), packInfo.CMBPrereq);
            err.WriteLine(rstr.GetString("PrinterPacking.SupportTipCMB"), packInfo.CMBActual);
            break;
          case PackErrorCode.buildModeIncompatible:
            err.WriteLine(rstr.GetString("PrinterPacking.BuildModeIncompatible"));
            err.WriteLine();
            string prereqMode = mapBuildModeToDisplayString(packInfo.CMBPrereq);
            err.WriteLine(rstr.GetString("PrinterPacking.BuildModePack"), prereqMode);
            string curMode = mapBuildModeToDisplayString(packInfo.CMBActual);
            err.WriteLine(rstr.GetString("PrinterPacking.BuildModeCMB"), curMode);
            break;
          case PackErrorCode.excessOverlap:
          case PackErrorCode.cmbTooSmall:
            err.WriteLine(rstr.GetString("PrinterPacking.CMBNotFitTitle"));
            err.WriteLine();
            // Size lines are added only when the engine flags a size mismatch; a plain overlap
            // gives the title alone.
            if (packInfo.CMBMismatch) {
              double calX = _displayUnits.LengthToDisplayUnits(packInfo.CmbXSize);
              err.Write(rstr.GetString("PrinterPacking.CMBSizeTitle"));
              err.Write(rstr.GetString("PrinterPacking.CMBSizeX"), calX.ToString("f3"), unittype);
              err.Write("   ");
              double calY = _displayUnits.LengthToDisplayUnits(packInfo.CmbYSize);
              err.WriteLine(rstr.GetString("PrinterPacking.CMBSizeY"), calY.ToString("f3"), unittype);
            } else {
              // this case not mismatch and excessOverlap
              // simple overlap, handled before here for this case
            }
            break;
          case PackErrorCode.priorVersionCMB:
            err.WriteLine(rstr.GetString("PrinterPacking.PriorVersionMsg"), packInfo.CMBActual);
            break;
          case PackErrorCode.printerConnectionError:
            title = rp.GetString("PrinterPacking.PrintFailed");
            err.WriteLine(rp.GetString("PrinterPacking.UnableToConnectMsg"));
            break;
          case PackErrorCode.printerDownloadFailure:
            title = rp.GetString("PrinterPacking.PrintFailed");
            err.WriteLine(rp.GetString("PrinterPacking.PrintDownloadFailed"));
            break;
          case PackErrorCode.outsideEnvelope:
          case PackErrorCode.outsideEnvelopeX:
          case PackErrorCode.outsideEnvelopeY:
          case PackErrorCode.outsideEnvelopeXPositive:
          case PackErrorCode.outsideEnvelopeYPositive:
            title = rp.GetString("PrinterPacking.PrintFailed");
            err.WriteLine(rp.GetString("PrinterPacking.CMBOutsideEnvelope"));
            if (packInfo.CMBMismatch) {
              err.WriteLine();
              if (packInfo.PackStatus == PackErrorCode.outsideEnvelope) {
                double calX = _displayUnits.LengthToDisplayUnits(packInfo.CmbXSize);
                err.Write(rstr.GetString("PrinterPacking.CMBSizeTitle"));
                err.Write(rstr.GetString("PrinterPacking.CMBSizeX"), calX.ToString("f3"), unittype);
                err.Write("   ");
                double calY = _displayUnits.LengthToDisplayUnits(packInfo.CmbYSize);
                err.WriteLine(rstr.GetString("PrinterPacking.CMBSizeY"), calY.ToString("f3"), unittype);
              } else if (packInfo.PackStatus == PackErrorCode.outsideEnvelopeX ||
                          packInfo.PackStatus == PackErrorCode.outsideEnvelopeXPositive) {
                double calX = _displayUnits.LengthToDisplayUnits(packInfo.CmbXSize);
                // The per-axis envelope messages show the raw Units text rather than the resource
                // unit label.
                err.Write(rp.GetString("PrinterPacking.CMBXOutsideOfEnvelope"), calX.ToString("f3"), _displayUnits.Units);
              } else if (packInfo.PackStatus == PackErrorCode.outsideEnvelopeY || packInfo.PackStatus == PackErrorCode.outsideEnvelopeYPositive) {
                double calY = _displayUnits.LengthToDisplayUnits(packInfo.CmbYSize);
                err.Write(rp.GetString("PrinterPacking.CMBYOutsideOfEnvelope"), calY.ToString("f3"), _displayUnits.Units);
              }
            }
            break;
          case PackErrorCode.cancelled:
            title = rp.GetString("PrinterPacking.PrintCanceledTitle");
            err.WriteLine(rp.GetString("PrinterPacking.PrintCanceledMsg"));
            break;
          case PackErrorCode.cmbPathNotSet:
            break;
          case PackErrorCode.maxCount:
            err.WriteLine(rstr.GetString("PrinterPacking.MaxCountLimit"), packInfo.ModelerPrereq);
            break;
          case PackErrorCode.incompatibleCmbVersion:
            err.WriteLine(rstr.GetString("PrinterPacking.IncompatibleCMBVersion"));
            break;
          case PackErrorCode.cmbNotValid:
            err.WriteLine(rstr.GetString("PrinterPacking.ReadCMBFailed"));
            break;
          case PackErrorCode.fileModifiedTime:
            title = rp.GetString("PrinterPacking.PrintFailed");
            err.WriteLine(rstr.GetString("PrinterPacking.FileTimeModification"));
            break;
          default:
            break;
          }
        DuluthStatusBar.ClearAll();
        MessageBox.Show(err.ToString(), title, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Maps a build mode code to display text, matching case-sensitively. "bri" and "brick" share
    /// one text, as do "draft" and "hsdraft", and an unknown code gets the "none" text.
    /// </summary>
    private string mapBuildModeToDisplayString(string buildMode)
    {
      string ret;

      if (buildMode.Equals("fine"))  {
        ret = (rstr.GetString("PrinterPacking.BuildModeFine"));
      } else if (buildMode.Equals("bri") || buildMode.Equals("brick")) {
        ret = (rstr.GetString("PrinterPacking.BuildModeBrick"));
      } else if (buildMode.Equals("brs")) {
        ret = (rstr.GetString("PrinterPacking.BuildModeFineBrick"));
      } else if (buildMode.Equals("draft"))  {
        ret = (rstr.GetString("PrinterPacking.BuildModeDraft"));
      } else if (buildMode.Equals("hsdraft")) {
        ret = (rstr.GetString("PrinterPacking.BuildModeDraft"));
      } else if (buildMode.Equals("normal")) {
        ret = (rstr.GetString("PrinterPacking.BuildModeNormal"));
      } else if (buildMode.Equals("thinwall")) {
        ret = (rstr.GetString("PrinterPacking.BuildModeThinwall"));
      } else {
        ret = (rstr.GetString("PrinterPacking.BuildModeNone"));
      }

      return (ret);
    }

    #region grid events

    //////////////////////////////////////////////////////////////////////
    //    callback from the packing grid ui for selected parts changed
    //////////////////////////////////////////////////////////////////////
    private void selectedPartsChanged(ArrayList gridSelections)
    {
      // Mirrors a grid selection into the list. Source 1 stops SelectedIndexChanged from echoing
      // it back; each ID found in the list is selected.
      _selectionSource = 1;       // block all parts in pack list from update
      lvPackList.SelectedItems.Clear();

      for (int i = gridSelections.Count - 1; i >= 0; i--) {
        if (ButtonPanel.ButtonPanelControl._buttons.Context == ButtonPanel.CommandContext.PackingTab)
          lvPackList.Focus();
        ListViewItem foundItem = FindInListView(lvPackList, gridSelections[i].ToString());
        if (foundItem != null)
          foundItem.Selected = true;
      }
      _selectionSource = 0;       // ok to update all parts in pack list
    }

    //////////////////////////////////////////////////////////////////////
    //    Move Cmb into a new spot ...
    //////////////////////////////////////////////////////////////////////
    private void selectedPartsMoved(PointF displace)
    {
      // Moves the selected jobs by a grid drag. Pixels are divided by the sizing factor, screen X
      // becomes job X, and screen Y is negated into job Y.
      int jobCount;
      List<string> selectedCmbs = new List<string>();

      commonnet.DuluthStatusBar.ClearAll();

      Cursor = Cursors.WaitCursor;
      // Centring is turned off so the engine keeps the user's manual position.
      _pm.Shift = false;

      // Displace is in pixel here, move it to inches (and correct for the fact my Y pt's are upside down ...
      float displaceLocY, displaceLocX;
      // Horizontal-class modelers ignore drags, so the move becomes zero.
      if (Module1.isModelerHorizontalClassChar(_modelerInfo.ModelerType)) {
        displaceLocY = 0.0f;
        displaceLocX = 0.0f;
      }
      else {
        // For example, a drag of (+50, +100) px at factor 50 shifts the job x by +1 and y by -2,
        // since moving down on screen lowers job Y.
        displaceLocY = (float)(displace.X / _sizingFactor);     // displayLoc in CMB coords
        displaceLocX = (float)(-displace.Y / _sizingFactor);  // displayLoc in CMB coords
      }


      foreach (ListViewItem item in lvPackList.SelectedItems) {
        selectedCmbs.Add(item.SubItems[0].Text);
      }

      for (jobCount = 0; jobCount < selectedCmbs.Count; jobCount++) {
        StringBuilder outLine = new StringBuilder();
        StringBuilder replyResult = new StringBuilder(200);

        outLine.AppendFormat("MoveCmb {0} {1} {2}", selectedCmbs[jobCount],
                              displaceLocY.ToString(System.Globalization.CultureInfo.InvariantCulture), 
                              displaceLocX.ToString(System.Globalization.CultureInfo.InvariantCulture));
        // One MoveCmb command goes to the interpreter per selected job, with invariant-culture
        // numbers.
        Module1.doSpdqCmd(outLine.ToString(), replyResult, replyResult.Capacity);
      }

      // The same shift is applied to the engine's boxes so overlap checks use the new positions.
      moveCmbBBoxes(displaceLocY, displaceLocX);
      OverlapAllWithWaitCursor();
      redrawPack();
      selectGridNode();
      _pm.resetListPck();

      Cursor = Cursors.Arrow;
    }


    /////////////////////////////////////////////////////
    //    Select the grid nodes at start-up ...
    /////////////////////////////////////////////////////
    private void gbcPackPreview_Paint(object sender, PaintEventArgs e)
    {
      // The first paint is the first point where panel sizes are final, so the grid is scaled
      // then. Every paint resyncs the grid selection.
      if (_firstPaint == true) {
        _firstPaint = false;
        rescalePackWindow(false);
      }

      selectGridNode();
    }

    //////////////////////////////////////////////////////////////////////
    //    move Cmb bounding boxes
    //////////////////////////////////////////////////////////////////////
    private void moveCmbBBoxes(float dragX, float dragY)
    {
      // Shifts each selected job's box by the drag in job units, keeping its size and z range. Row
      // index is used as the engine index.
      double[,] orBBox;
      double[,] newBBox;

      foreach(ListViewItem item in lvPackList.SelectedItems) {
        int markCounter = item.Index;
        orBBox = _pm.BBoxAt(markCounter);
        newBBox = new double[2, 3];

        double jWidth, jHeight;    // to store area Widths/Heights about the UL corner
        jWidth = orBBox[1, 0] - orBBox[0, 0];
        jHeight = orBBox[1, 1] - orBBox[0, 1];

        // upper left corner in CMB coordinates where the modeler was shifted ...
        newBBox[0, 0] = orBBox[0, 0] + dragX;
        // upper left corner in CMB coordinates where the modeler was shifted ...
        newBBox[0, 1] = orBBox[0, 1] + dragY;
        newBBox[1, 0] = newBBox[0, 0] + jWidth;
        newBBox[1, 1] = newBBox[0, 1] + jHeight;
        newBBox[0, 2] = orBBox[0, 2];    // 3rd dimension still intact
        newBBox[1, 2] = orBBox[1, 2];
        _pm.SetBBoxAt(markCounter, newBBox);
      }

    }
    #endregion
    //////////////////////////////////////////////////////////////////////
    //    utility for build number
    //////////////////////////////////////////////////////////////////////
    private int getBuildNumber()
    {
      // The build number is the Revision part of the entry assembly's version, which is how
      // RestoreSettings detects a new build.
      return System.Reflection.Assembly.GetEntryAssembly().GetName().Version.Revision;
    }

    private void bcRotateModelCW_Click(object sender, EventArgs e)
    {
      // Clockwise rotation with limits lifted; RotateModel negates the degrees.
      _pm.UnrestrictedPack = true;
      RotateModel(false);
    }

    //////////////////////////////////////////////////////////////////////
    //    CMB file comment buildup 
    //////////////////////////////////////////////////////////////////////
    private string buildCmbComment()
    {
      // The stored comment is the program part, the "!!!!!" sentinel, then the user text. An empty
      // program part and "hi" give "!!!!!hi".
      StringBuilder CmbComment;
      CmbComment = new StringBuilder();

      CmbComment.AppendFormat("{0}!!!!!{1}", _prgCmbComment, cmbComment.Text);

      return (CmbComment.ToString());
    }

    //////////////////////////////////////////////////////////////////////
    //    CMB file comment parsing 
    //    used to save off whatever was given from the  specified file
    //////////////////////////////////////////////////////////////////////
    private void parseCmbComment(string cmbFileComment)
    {
      // Without the sentinel, the whole text becomes both the program part and the initial user
      // part. "abc!!!!!note" splits into "abc" and "note", a length of 12-3-5 = 4.
      const string sentinelStr = "!!!!!";
      int sentinelLoc = cmbFileComment.IndexOf(sentinelStr);
      if (sentinelLoc < 0) {   // means that the file did not have the sentinel for backward compatibility
        _prgCmbComment = String.Copy(cmbFileComment);
        _initialUserComment = String.Copy(cmbFileComment);
      } else {
        _prgCmbComment = cmbFileComment.Substring(0, sentinelLoc);
        int cmbUserCommentLoc = cmbFileComment.Length - sentinelLoc - sentinelStr.Length;
        _initialUserComment = cmbFileComment.Substring(sentinelStr.Length + sentinelLoc, cmbUserCommentLoc);
      }
    }

    //////////////////////////////////////////////////////////////////////
    //    By comparing _initialUserComment and cmbComment.Text,
    //    we can decide when to update the filecomment with _prgCmbComment
    //////////////////////////////////////////////////////////////////////
    private bool userCommentChanged()
    {
      // When the box differs from the comment loaded with the first job, the program part is
      // replaced by this application's line and true is returned, which forces PackingOp to merge.
      bool ret = false;
      if (String.Compare(_initialUserComment, cmbComment.Text) != 0) {
        if (DuluthUtil.GetApplicationID() == ApplicationID.Designjet)
          _prgCmbComment = rp.GetString("PrinterPacking.FileWrittenByDesignjet");
        else if (DuluthUtil.GetApplicationID() != ApplicationID.CatalystEx)
          _prgCmbComment = rp.GetString("PrinterPacking.FileWrittenBy");
        else
          _prgCmbComment = "";
        ret = true;
      } 

      return (ret);
    }

    //////////////////////////////////////////////////////////////////////
    //    Open Comment Dialog        
    //////////////////////////////////////////////////////////////////////
    private void bcShowCmbComment_Click(object sender, EventArgs e)
    {
      // The comment box is disabled, so this dialog is the only way to edit the comment in the UI.
      PackComment commentdlg = new PackComment();
      commentdlg.UserComment = cmbComment.Text;
      if (commentdlg.ShowDialog() == DialogResult.OK) {
        cmbComment.Text = commentdlg.UserComment;
      }
    }

    /// <summary>
    /// Re-runs automatic packing with the current centring choice. On failure the engine's boxes
    /// are rebuilt from the grid so both agree, and centring is enabled afterwards.
    /// </summary>
    private void bcRepack_Click(object sender, EventArgs e)
    { 
      // If Repack is used soon after add (i.e. to test overrides with UI changes) don't clear the Add Model status ...
      if (_pm.PartCount() != 1 || !_pm.PostAddMergeNeeded) {
        commonnet.DuluthStatusBar.ClearAll();
      }
      Cursor = Cursors.WaitCursor;

      autoPackCenter();

      if (!_pm.autoPackJob()) {
        commonnet.DuluthStatusBar.SetStatusText(rstr.GetString("PrinterPacking.CouldNotRepack"), StatusMsgType.error);
        updateCmbBBoxes();
      }
      _pm.Shift = true;     // enable automatic centering for packing methods

      OverlapAllWithWaitCursor();
      redrawPack();
      selectGridNode();
      Cursor = Cursors.Arrow;
    }

    //////////////////////////////////////////////////////////////////////
    //    center pack function
    //////////////////////////////////////////////////////////////////////
    private void bcCenterPack_Click(object sender, EventArgs e)
    {
      // Centres the packed jobs without repacking them, then rechecks overlap and redraws.
      commonnet.DuluthStatusBar.ClearAll();
      _pm.autoCenterJob();
      OverlapAllWithWaitCursor();
      redrawPack();
      selectGridNode();
    }

    //////////////////////////////////////////////////////////////////////
    //    report how many copies were added
    //////////////////////////////////////////////////////////////////////
    private void reportCopyNumber(int numCopies, int copiesRequested, PackCompatInfo packCompat)
    {
      // Reports the copy result. Hitting the job limit first shows its dialog; then 0 copies gives
      // an error, fewer than asked gives an error naming the count, and all gives a status. For
      // example, 3 of 5 reports "not all".
      StringBuilder packMsg = new StringBuilder();
      if (packCompat.PackStatus == PackErrorCode.maxCount) {
        reportPackErrors(packCompat);
        Application.DoEvents();
      }

      if (numCopies == 0) {
        packMsg.Append(rstr.GetString("PrinterPacking.CouldNotAddCopy"));
        commonnet.DuluthStatusBar.SetStatusText(packMsg.ToString(), StatusMsgType.error);
      } else {
        if (numCopies < copiesRequested) {
          string packStr;
          if (numCopies == 1) {
            packStr = rstr.GetString("PrinterPacking.OnlyOneCopyAddedToPack");
          } else {
            packStr = rstr.GetString("PrinterPacking.NotAllCopiesAddedToPack");
          }
          packMsg.AppendFormat(packStr, numCopies);
          commonnet.DuluthStatusBar.SetStatusText(packMsg.ToString(), StatusMsgType.error);
        } else {
          string packStr;
          if (numCopies == 1) {
            packStr = rstr.GetString("PrinterPacking.OneCopyAddedToPack");
          } else {
            packStr = rstr.GetString("PrinterPacking.CopiesAddedToPack");
          }
          packMsg.AppendFormat(packStr, numCopies);
          commonnet.DuluthStatusBar.SetStatusText(packMsg.ToString(), StatusMsgType.status);
        }
      }
    }

    //////////////////////////////////////////////////////////////////////
    //    ask whether a prior version cmb is to be excluded
    //////////////////////////////////////////////////////////////////////
    private bool ExcludePriorVersionCmb(string cmbSWVersion)
    {
      // Answers the engine's prior-version question. No means exclude the job, and the dialog's
      // checkbox can suppress it later; while suppressed, jobs are included.
      bool ret = false;
      if (!_dontShowPriorVersionDlg) {
        PriorVersionDlg priorVersionForm = new PriorVersionDlg();
        if (priorVersionForm.ShowDialog(this) == DialogResult.No)
          ret = true;
        else
          ret = false;
        _dontShowPriorVersionDlg = priorVersionForm.getDontShowAgain();
      }
      return (ret);
    }

    private void PrinterPackingControl_Load(object sender, EventArgs e)
    {
      // At 96 DPI the two columns are narrowed by 5 and 15 px.
      using (Graphics graphics = CreateGraphics()) {
        if (graphics.DpiX == 96) {
          colNumber.Width -= 5;
          colName.Width -= 15;
        }
      }

    }

    public bool ProcessAccelKey(ref Message msg, Keys key)
    {
      // Keys meant for a focused entry or grid widget are left to it. Delete removes the selected
      // jobs, and the result says whether the key was used.
      bool accelFlag = false;
      if (DuluthUtil.IsEntryWidgetKey(key) && DuluthUtil.IsEntryOrGridWidget())
        return false;

      switch (key) {
      case Keys.Delete:
        removeSelectedModels();
        accelFlag = true;
        break;
      default:
        break;
      }
      return(accelFlag);
    }

    private void CheckPMConditions(string cmbName)
    {
      // PM checks run for three application IDs only, with P class modelers and all others taking
      // separate checks.
      if (DuluthUtil.GetApplicationID() == ApplicationID.SeniorBeachBuild ||
          DuluthUtil.GetApplicationID() == ApplicationID.Designjet ||
          DuluthUtil.GetApplicationID() == ApplicationID.Catalyst) {
        // Determine level specific rules *after* build has been sent to the printer ...
        if (Module1.isModelerPClassChar(_modelerInfo.ModelerType)) {
          CheckPMConditionsPClass(cmbName);
        } else {
          CheckPMConditionsTClass(cmbName);
        }
      }
    }

    private bool pvtValidPNString(string pnString)
    {
      // Rejects null, blank and text starting with "error" in any case after trimming. "Error: x"
      // fails, while "12345" and "err" pass.
      bool ret = true;
      if (pnString == null) {
        return (false);
      }
      string tstStr = pnString.Trim();
      if (tstStr.Length == 0) {
        ret = false;
      }
      else if (tstStr.Length >= 5) {
        if (tstStr.Substring(0, 5).ToLower().Equals("error")) {
          ret = false;
        }
      }

      return (ret);
    }

    #region lbPackList Drag & Drop 在lbPackList控件里拖动改变颜色点击后编号移动位置变化
    private void lvPackList_ItemDrag(object sender, ItemDragEventArgs e)
    {

      // Drags start only with one selected row, and any previous drop target is forgotten.
      if (lvPackList.SelectedIndices.Count == 1)
      {
        _insertIndex = -1;
        lvPackList.DoDragDrop(e.Item, DragDropEffects.Move); //拖动开始
      }



    }

    private void lvPackList_DragEnter(object sender, DragEventArgs e)
    {

      // The drop effect offered by the source is accepted as it is.
      e.Effect = e.AllowedEffect;


    }





    private void lvPackList_DragOver(object sender, DragEventArgs e)
    {
      ListViewItem currentItem;
      Color mColor;
      Point clientPoint = new Point(e.X, e.Y);
      // Drag positions are in screen coordinates and must be mapped to the list's client area
      // before hit testing.
      Point pointInClient = lvPackList.PointToClient(clientPoint);

      currentItem = lvPackList.GetItemAt(pointInClient.X, pointInClient.Y);
      if (currentItem != null)
      {

        // The previous target row loses its highlight before the current row gets it.
        if (currentItem.Index != _insertIndex && _insertIndex > -1)
        {
          mColor = SystemColors.ControlLightLight;
          lvPackList.Items[_insertIndex].BackColor = mColor;
        }
        _insertIndex = currentItem.Index;
        mColor = SystemColors.Control;
        currentItem.BackColor = mColor;
        // Fine Tune the selected box so it looks more accurate.
        Rectangle insertRect = lvPackList.GetItemRect(_insertIndex);
        int insertItemHeight = (insertRect.Bottom - insertRect.Top);


        //  ensureitemvisible scroll up or down
        if (_insertIndex + 1 < lvPackList.Items.Count)  // +1 Not checked last item or mouse will not Postion Auto scroll					   
        {
          Rectangle viewRect = lvPackList.ClientRectangle;
          if ((viewRect.Bottom - pointInClient.Y) < (insertItemHeight / 2))
          {
            // force it to scroll
            lvPackList.Items[_insertIndex + 1].EnsureVisible();
            return;

          }

        }
        currentItem.EnsureVisible();

      }
    }

    private void lvPackList_DragDrop(object sender, DragEventArgs e)
    {
      if (_insertIndex > -1)
      {
        ListViewItem currentItem;
        Color mColor;
        //判断选择的是不是sacrificePart(汗塔)
        CmbInfo originalItem = _pm._cmbList[lvPackList.SelectedIndices[0]];
        currentItem = lvPackList.Items[_insertIndex];
        CmbInfo insertItem = _pm._cmbList[currentItem.Index];

        // Drops that involve the tower, as source or target, are refused, which keeps the tower at
        // index 0.
        if (originalItem.sacrificePart == false && insertItem.sacrificePart == false)
        {
          mColor = SystemColors.ControlLightLight;
          lvPackList.Items[_insertIndex].BackColor = mColor;
          // The list and the engine are reordered together through MoveSelectedItemTo.
          MoveSelectedItemTo(lvPackList.SelectedIndices[0], _insertIndex);
          lvPackList.Items[_insertIndex].EnsureVisible();

        }
        else
        {
          _insertIndex = -1;
          return;
        }
      }
      _insertIndex = -1;
    }

    private void lvPackList_DragLeave(object sender, EventArgs e)
    {
      Color mColor;
      // Leaving the list clears the target highlight and forgets the target.
      if (_insertIndex > -1)
      {
        mColor = SystemColors.ControlLightLight;
        lvPackList.Items[_insertIndex].BackColor = mColor;
      }
      _insertIndex = -1;
    }
    #endregion
    private void MoveSelectedItemTo(int selectedIndex, int insertIndex)
    {
      // The row is built anew before RemoveAt because an item already removed from the collection
      // cannot be re-inserted as the same instance without side effects on selection (and Mono
      // draws a cloned row without its name). Inserting it at insertIndex is done after removal,
      // so insertIndex refers to the list that is already shortened.
      ListViewItem dragItem = new ListViewItem(new[] { lvPackList.Items[selectedIndex].Text, lvPackList.Items[selectedIndex].SubItems[1].Text });
      lvPackList.Items.RemoveAt(selectedIndex);
      lvPackList.Items.Insert(insertIndex, dragItem);

      // Select the item
      lvPackList.SelectedItems.Clear();
      // The same indices are given to the engine. Rows A, B, C, D with 3 moved to 1 become A, D,
      // B, C, and with 0 moved to 2 they become B, C, A, D.
      lvPackList.SelectedIndices.Add(insertIndex);
      // Then need to MovePkCmbList
      _pm.ReorderCmbList(selectedIndex, insertIndex);
    }









  }
}
