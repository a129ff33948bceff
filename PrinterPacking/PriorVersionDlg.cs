/*
 * A yes/no dialog: OK closes it with DialogResult.Yes and Cancel with No, and once it has closed
 * the caller reads getDontShowAgain for the checkbox.
 */
using System;
using System.Windows.Forms;

namespace PrinterPacking
{
  /// <summary>
  /// Asks whether a job made by an earlier software version goes into the pack: Yes adds it,
  /// No leaves it out. The user may ask not to be asked again (getDontShowAgain).
  /// </summary>
  public class PriorVersionDlg : commonnet.DialogFormBase
  {
    private commonnet.ClippedPanel groupBox1;
    private System.Windows.Forms.Label lblMessage;
    private System.Windows.Forms.CheckBox cbDontShowAgain;

    public PriorVersionDlg()
    {
      InitializeComponent();
    }

    public bool getDontShowAgain()
    {
      return cbDontShowAgain.Checked;
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PriorVersionDlg));
      this.groupBox1 = new commonnet.ClippedPanel();
      this.lblMessage = new System.Windows.Forms.Label();
      this.cbDontShowAgain = new System.Windows.Forms.CheckBox();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // bcCancel
      // 
      this.bcCancel.DialogResult = System.Windows.Forms.DialogResult.No;
      resources.ApplyResources(this.bcCancel, "bcCancel");
      // 
      // bcOK
      // 
      this.bcOK.DialogResult = System.Windows.Forms.DialogResult.Yes;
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
      this.groupBox1.Controls.Add(this.lblMessage);
      this.groupBox1.Controls.Add(this.cbDontShowAgain);
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Name = "groupBox1";
      // 
      // lblMessage
      // 
      resources.ApplyResources(this.lblMessage, "lblMessage");
      this.lblMessage.Name = "lblMessage";
      // 
      // cbDontShowAgain
      // 
      resources.ApplyResources(this.cbDontShowAgain, "cbDontShowAgain");
      this.cbDontShowAgain.Name = "cbDontShowAgain";
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.groupBox1);
      this.Name = "PriorVersionDlg";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
