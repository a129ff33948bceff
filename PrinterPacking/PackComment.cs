/*
 * A dialog holding one comment text box; the caller sets UserComment before showing it and reads
 * it back after, and the dialog itself does nothing else with the text.
 */
using System;
using System.Windows.Forms;

namespace PrinterPacking
{
  /// <summary>
  /// Edits the user's part of the pack comment, which is written into the merged CMB after the
  /// program's part.
  /// </summary>
  public class PackComment : commonnet.DialogFormBase
  {
    private commonnet.ClippedPanel groupBox1;
    private System.Windows.Forms.Label lblCommentLabel;
    private System.Windows.Forms.TextBox tbComment;

    public PackComment()
    {
      InitializeComponent();
      // Typing stops at cmbUtil.MaxCommentLength characters.
      tbComment.MaxLength = commonnet.cmbUtil.MaxCommentLength;
    }

    public string UserComment
    {
      get { return tbComment.Text; }
      set { tbComment.Text = value; }
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackComment));
      this.groupBox1 = new commonnet.ClippedPanel();
      this.lblCommentLabel = new System.Windows.Forms.Label();
      this.tbComment = new System.Windows.Forms.TextBox();
      this.groupBox1.SuspendLayout();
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
      this.groupBox1.Controls.Add(this.lblCommentLabel);
      this.groupBox1.Controls.Add(this.tbComment);
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Name = "groupBox1";
      // 
      // lblCommentLabel
      // 
      resources.ApplyResources(this.lblCommentLabel, "lblCommentLabel");
      this.lblCommentLabel.Name = "lblCommentLabel";
      // 
      // tbComment
      // 
      resources.ApplyResources(this.tbComment, "tbComment");
      this.tbComment.Name = "tbComment";
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.groupBox1);
      this.Name = "PackComment";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
