/*
 * A dialog in which the caller sets each pack option before showing it and reads it back after.
 * The gutter is kept in inches in _gutter, while the number box shows it in display units.
 * XYGutter converts inches into the box, and the box's change handler converts back.
 * _settingGutter keeps a programmatic set from replacing the exact inches with the box's rounded
 * value.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using commonnet;

namespace PrinterPacking
{
  /// <summary>
  /// The pack options: the gutter kept between jobs (shown in the display units, given and
  /// returned in inches), printing the screen after each download, centring the pack when it is
  /// repacked, the sacrificial tower and whether it is built to full height, and whether
  /// overlapping jobs may be sent.
  /// </summary>
  public class PackOptions : commonnet.DialogFormBase
  {
    private System.ComponentModel.IContainer components;
    private commonnet.ClippedPanel groupBox1;
    private System.Windows.Forms.Label lblGutter;
    private System.Windows.Forms.NumericUpDown ncGutter;
    private System.Windows.Forms.Label lblGutterUnits;
    private System.Windows.Forms.CheckBox cbAutoPrint;
    private System.Windows.Forms.CheckBox cbAutoCenter;
    private System.Windows.Forms.CheckBox cbIncludeSacPart;
    private System.Windows.Forms.CheckBox cbFullHeightSacPart;
    private System.Windows.Forms.CheckBox cbAllowOverlap;
    private System.Windows.Forms.ToolTip toolTip1;

    // display units per inch
    private readonly double _lengthFactor = 1.0;
    private double _gutter;
    /// <summary>
    /// True only while XYGutter writes the box, so ncGutter_ValueChanged leaves _gutter as given.
    /// </summary>
    private bool _settingGutter = false;

    public PackOptions(DisplayUnits units)
    {
      InitializeComponent();
      bool metric = units != null && units.Units.Equals("mm");
      // LengthToDisplayUnits(1.0) gives display units per inch; with no units object the factor
      // stays 1 and the box shows inches.
      if (units != null)
        _lengthFactor = units.LengthToDisplayUnits(1.0);
      lblGutterUnits.Text = DuluthUtil.GetStringResources().GetString(metric ? "UnitStringMm" : "UnitStringIn");
      // The widest gutter offered is 2 inches.
      ncGutter.DecimalPlaces = metric ? 2 : 3;
      ncGutter.Increment = metric ? 0.25m : 0.01m;
      // Two inches in display units, rounded to the box's decimals; a factor of 25.4 at 2 decimals
      // gives 50.80.
      ncGutter.Maximum = (decimal)Math.Round(2.0 * _lengthFactor, ncGutter.DecimalPlaces);
      // Full height only means something for an included tower, so its box follows the include
      // box, here and in cbIncludeSacPart_CheckedChanged.
      cbFullHeightSacPart.Enabled = cbIncludeSacPart.Checked;
    }

    /// <summary>
    /// The gutter in inches. It keeps the value given unless the user changes the number.
    /// </summary>
    public double XYGutter
    {
      get { return _gutter; }
      set
      {
        _gutter = value;
        decimal shown = (decimal)Math.Round(value * _lengthFactor, ncGutter.DecimalPlaces);
        _settingGutter = true;
        // Clamped because setting Value outside Minimum..Maximum throws; _gutter keeps the
        // unclamped inches, so 3 inches shows 2.000 yet XYGutter returns 3 until the user edits.
        ncGutter.Value = Math.Max(ncGutter.Minimum, Math.Min(ncGutter.Maximum, shown));
        _settingGutter = false;
      }
    }

    public bool AutoPrint
    {
      get { return cbAutoPrint.Checked; }
      set { cbAutoPrint.Checked = value; }
    }

    public bool AutoCenter
    {
      get { return cbAutoCenter.Checked; }
      set { cbAutoCenter.Checked = value; }
    }

    public bool IncludeSacPart
    {
      get { return cbIncludeSacPart.Checked; }
      set { cbIncludeSacPart.Checked = value; }
    }

    public bool FullHeightSacPart
    {
      get { return cbFullHeightSacPart.Checked; }
      set { cbFullHeightSacPart.Checked = value; }
    }

    public bool AllowOverlapDownload
    {
      get { return cbAllowOverlap.Checked; }
      set { cbAllowOverlap.Checked = value; }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    private void ncGutter_ValueChanged(object sender, EventArgs e)
    {
      if (!_settingGutter)
        _gutter = (double)ncGutter.Value / _lengthFactor;
    }

    private void cbIncludeSacPart_CheckedChanged(object sender, EventArgs e)
    {
      cbFullHeightSacPart.Enabled = cbIncludeSacPart.Checked;
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackOptions));
      this.groupBox1 = new commonnet.ClippedPanel();
      this.lblGutter = new System.Windows.Forms.Label();
      this.ncGutter = new System.Windows.Forms.NumericUpDown();
      this.lblGutterUnits = new System.Windows.Forms.Label();
      this.cbAutoPrint = new System.Windows.Forms.CheckBox();
      this.cbAutoCenter = new System.Windows.Forms.CheckBox();
      this.cbIncludeSacPart = new System.Windows.Forms.CheckBox();
      this.cbFullHeightSacPart = new System.Windows.Forms.CheckBox();
      this.cbAllowOverlap = new System.Windows.Forms.CheckBox();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.groupBox1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.ncGutter)).BeginInit();
      this.SuspendLayout();
      // 
      // bcCancel
      // 
      resources.ApplyResources(this.bcCancel, "bcCancel");
      // 
      // bcOK
      // 
      resources.ApplyResources(this.bcOK, "bcOK");
      // 
      // groupBox1
      // 
      this.groupBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
      this.groupBox1.ClipBottomLeft = false;
      this.groupBox1.ClipBottomRight = false;
      this.groupBox1.ClipTopLeft = false;
      this.groupBox1.ClipTopRight = false;
      this.groupBox1.ColoredBorder = false;
      this.groupBox1.Controls.Add(this.lblGutter);
      this.groupBox1.Controls.Add(this.ncGutter);
      this.groupBox1.Controls.Add(this.lblGutterUnits);
      this.groupBox1.Controls.Add(this.cbAutoPrint);
      this.groupBox1.Controls.Add(this.cbAutoCenter);
      this.groupBox1.Controls.Add(this.cbIncludeSacPart);
      this.groupBox1.Controls.Add(this.cbFullHeightSacPart);
      this.groupBox1.Controls.Add(this.cbAllowOverlap);
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Name = "groupBox1";
      // 
      // lblGutter
      // 
      resources.ApplyResources(this.lblGutter, "lblGutter");
      this.lblGutter.Name = "lblGutter";
      // 
      // ncGutter
      // 
      resources.ApplyResources(this.ncGutter, "ncGutter");
      this.ncGutter.Name = "ncGutter";
      this.toolTip1.SetToolTip(this.ncGutter, resources.GetString("ncGutter.ToolTip"));
      this.ncGutter.ValueChanged += new System.EventHandler(this.ncGutter_ValueChanged);
      // 
      // lblGutterUnits
      // 
      resources.ApplyResources(this.lblGutterUnits, "lblGutterUnits");
      this.lblGutterUnits.Name = "lblGutterUnits";
      // 
      // cbAutoPrint
      // 
      resources.ApplyResources(this.cbAutoPrint, "cbAutoPrint");
      this.cbAutoPrint.Name = "cbAutoPrint";
      this.toolTip1.SetToolTip(this.cbAutoPrint, resources.GetString("cbAutoPrint.ToolTip"));
      // 
      // cbAutoCenter
      // 
      resources.ApplyResources(this.cbAutoCenter, "cbAutoCenter");
      this.cbAutoCenter.Name = "cbAutoCenter";
      this.toolTip1.SetToolTip(this.cbAutoCenter, resources.GetString("cbAutoCenter.ToolTip"));
      // 
      // cbIncludeSacPart
      // 
      resources.ApplyResources(this.cbIncludeSacPart, "cbIncludeSacPart");
      this.cbIncludeSacPart.Name = "cbIncludeSacPart";
      this.toolTip1.SetToolTip(this.cbIncludeSacPart, resources.GetString("cbIncludeSacPart.ToolTip"));
      this.cbIncludeSacPart.CheckedChanged += new System.EventHandler(this.cbIncludeSacPart_CheckedChanged);
      // 
      // cbFullHeightSacPart
      // 
      resources.ApplyResources(this.cbFullHeightSacPart, "cbFullHeightSacPart");
      this.cbFullHeightSacPart.Name = "cbFullHeightSacPart";
      this.toolTip1.SetToolTip(this.cbFullHeightSacPart, resources.GetString("cbFullHeightSacPart.ToolTip"));
      // 
      // cbAllowOverlap
      // 
      resources.ApplyResources(this.cbAllowOverlap, "cbAllowOverlap");
      this.cbAllowOverlap.Name = "cbAllowOverlap";
      this.toolTip1.SetToolTip(this.cbAllowOverlap, resources.GetString("cbAllowOverlap.ToolTip"));
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.groupBox1);
      this.Name = "PackOptions";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.ncGutter)).EndInit();
      this.ResumeLayout(false);
    }
  }
}
