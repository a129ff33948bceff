#pragma warning disable 108
#pragma warning disable 162
namespace PrinterPacking {
	
	
	using System;
	
	
	// Dialog
	public class CmbInfoDlg : commonnet.DialogFormBase {
		
		private commonnet.ClippedPanel groupBox1;
		
		private global::System.Windows.Forms.Label lblTimeEstimateLabel;
		
		private global::System.Windows.Forms.Label lblFileNameLabel;
		
		private global::System.Windows.Forms.Label lblCommentLabel;
		
		private global::System.Windows.Forms.Label lblSliceHeightLabel;
		
		private global::System.Windows.Forms.Label lblModelTipLabel;
		
		private global::System.Windows.Forms.Label lblModelMaterialLabel;
		
		private global::System.Windows.Forms.Label lblModelMaterialAmountLabel;
		
		private global::System.Windows.Forms.Label lblSupportMaterialAmountLabel;
		
		private global::System.Windows.Forms.Label lblSupportMaterialLabel;
		
		private global::System.Windows.Forms.Label lblSupportTipLabel;
		
		private global::System.Windows.Forms.Label lblBuildModeLabel;
		
		private global::System.Windows.Forms.Label lblBuildMode;
		
		private global::System.Windows.Forms.Label lblModelMaterialAmount;
		
		private global::System.Windows.Forms.Label lblModelMaterial;
		
		private global::System.Windows.Forms.Label lblModelTip;
		
		private global::System.Windows.Forms.Label lblSliceHeight;
		
		private global::System.Windows.Forms.Label lblTimeEstimate;
		
		private global::System.Windows.Forms.Label lblSupportMaterialAmount;
		
		private global::System.Windows.Forms.Label lblSupportMaterial;
		
		private global::System.Windows.Forms.Label lblSupportTip;
		
		private global::System.Windows.Forms.Panel gbcCmbSize;
		
		private global::System.Windows.Forms.Label lblCmbSize;
		
		private global::System.Windows.Forms.Label ySize;
		
		private global::System.Windows.Forms.Label xSize;
		
		private global::System.Windows.Forms.Label yLabel;
		
		private global::System.Windows.Forms.Label xLabel;
		
		private global::System.Windows.Forms.Label lblFileName;
		
		private global::System.Windows.Forms.Label lblComment;
		
		private global::System.Windows.Forms.ToolTip toolTip1;
		
		private global::System.Windows.Forms.PictureBox pbThumbnail;
		
		private System.ComponentModel.IContainer components;
		
		private BuildModeStringHandler _buildModeHandler;
		
		public CmbInfoDlg(PackMethods.CmbInfo info, commonnet.DisplayUnits units, BuildModeStringHandler modeHandler) {
			System.Boolean constructed = false;
			try {
				this._buildModeHandler = modeHandler;
				System.String cubicVolUnits = ((units != null) ? units.CubicVolumeUnits : "");
				// 此呼叫為 Windows Form Designer 的必要項。
				this.InitializeComponent();
				// 此處在 InitializeComponent 呼叫之後新增任何建構函式程式碼。
				this.bcCancel.Visible = false;
				this.UpdateCmbSize(info, units);
				System.Double height = 0;
				System.Double partVol = 0;
				System.Double supVol = 0;
				if ((units != null)) {
					if ((info == null)) {
						constructed = true;
						return;
					}
					height = units.LengthToDisplayUnits(info.sliceHeight);
					partVol = units.VolumeToDisplayUnits(info.partVolume);
					supVol = units.VolumeToDisplayUnits(info.supportVolume);
				}
				if ((info == null)) {
					constructed = true;
					return;
				}
				System.TimeSpan buildTimeSpan = new System.TimeSpan(0, 0, ((System.Int32)(info.timeEstimate)));
				buildTimeSpan = buildTimeSpan.Add(new System.TimeSpan(0, 0, 30));
				System.Int32 hours = (((System.Int32)(buildTimeSpan.TotalSeconds)) / 3600);
				System.String comment = info.comment.ToString();
				this.lblFileName.Text = info.originalPath;
				this.toolTip1.SetToolTip(this.lblFileName, info.originalPath);
				// The user's text follows the !!!!! marker; a comment without one is shown whole.
				System.Int32 marker = comment.IndexOf("!!!!!");
				this.lblComment.Text = ((marker < 0) ? comment : comment.Substring((marker + 5)));
				this.toolTip1.SetToolTip(this.lblComment, this.lblComment.Text);
				this.lblTimeEstimate.Text = String.Format("{0:D1}:{1:D2}", hours, buildTimeSpan.Minutes);
				this.lblSliceHeight.Text = String.Format("{0:F3} {1}", height, ((units != null) ? units.Units : ""));
				this.lblModelTip.Text = info.partTip.ToString();
				this.lblModelMaterial.Text = info.partMaterial.ToString();
				this.lblModelMaterialAmount.Text = String.Format("{0:F} {1}", partVol, cubicVolUnits);
				this.lblSupportTip.Text = info.supportTip.ToString();
				this.lblSupportMaterial.Text = info.supportMaterial.ToString();
				this.lblSupportMaterialAmount.Text = String.Format("{0:F} {1}", supVol, cubicVolUnits);
				this.lblBuildMode.Text = this._buildModeHandler(info.buildMode.ToString().ToLower());
				this.pbThumbnail.Visible = false;
				PackMethods.cmbThumbnailItem thumbItm = new PackMethods.cmbThumbnailList(info.fullPath).getThumbnailByIndex(0);
				if ((thumbItm == null)) {
					constructed = true;
					return;
				}
				System.Byte[] bytes = thumbItm.bytes;
				if ((bytes == null)) {
					constructed = true;
					return;
				}
				if ((bytes.Length <= 0)) {
					constructed = true;
					return;
				}
				System.Drawing.Imaging.PixelFormat pixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppArgb;
				switch (thumbItm.bytesPerPixel) {
					case 4:
					case 3:
						// Bitmap is in ARGB unless it has three bytes per pixel
						if ((thumbItm.bytesPerPixel == 3)) {
							pixelFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
						}
						System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(thumbItm.width, thumbItm.height, pixelFormat);
						System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, thumbItm.width, thumbItm.height);
						System.Drawing.Imaging.BitmapData bmpData = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.WriteOnly, bitmap.PixelFormat);
						System.Int64 bufferSize = (((System.Int64)(bmpData.Stride)) * bmpData.Height);
						System.Int32 copyLength = ((System.Int32)(Math.Min(bytes.Length, bufferSize)));
						if ((copyLength > 0)) {
							System.Runtime.InteropServices.Marshal.Copy(bytes, 0, bmpData.Scan0, copyLength);
						}
						bitmap.UnlockBits(bmpData);
						this.pbThumbnail.Image = bitmap;
						this.pbThumbnail.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
						this.pbThumbnail.Visible = true;
						break;
					default:
						break;
				}
				constructed = true;
			}
			finally {
				if (!constructed) {
					this.Dispose();
				}
			}
		}
		
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected override void Dispose(System.Boolean disposing) {
			try {
				if (disposing) {
					this.DisposeComponents();
				}
			}
			finally {
				base.Dispose(disposing);
			}
		}
		
		private void DisposeComponents() {
			if ((this.components != null)) {
				this.components.Dispose();
			}
		}
		
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterPacking.CmbInfoDlg));
			this.groupBox1 = new commonnet.ClippedPanel();
			this.lblBuildMode = new global::System.Windows.Forms.Label();
			this.lblSupportMaterialAmount = new global::System.Windows.Forms.Label();
			this.pbThumbnail = new global::System.Windows.Forms.PictureBox();
			this.lblSupportMaterial = new global::System.Windows.Forms.Label();
			this.lblSupportTip = new global::System.Windows.Forms.Label();
			this.lblModelMaterialAmount = new global::System.Windows.Forms.Label();
			this.lblModelMaterial = new global::System.Windows.Forms.Label();
			this.lblModelTip = new global::System.Windows.Forms.Label();
			this.lblSliceHeight = new global::System.Windows.Forms.Label();
			this.lblTimeEstimate = new global::System.Windows.Forms.Label();
			this.lblFileName = new global::System.Windows.Forms.Label();
			this.lblComment = new global::System.Windows.Forms.Label();
			this.lblBuildModeLabel = new global::System.Windows.Forms.Label();
			this.lblSupportMaterialAmountLabel = new global::System.Windows.Forms.Label();
			this.lblSupportMaterialLabel = new global::System.Windows.Forms.Label();
			this.lblSupportTipLabel = new global::System.Windows.Forms.Label();
			this.lblModelMaterialAmountLabel = new global::System.Windows.Forms.Label();
			this.lblModelMaterialLabel = new global::System.Windows.Forms.Label();
			this.lblModelTipLabel = new global::System.Windows.Forms.Label();
			this.lblSliceHeightLabel = new global::System.Windows.Forms.Label();
			this.gbcCmbSize = new global::System.Windows.Forms.Panel();
			this.lblCmbSize = new global::System.Windows.Forms.Label();
			this.ySize = new global::System.Windows.Forms.Label();
			this.xSize = new global::System.Windows.Forms.Label();
			this.yLabel = new global::System.Windows.Forms.Label();
			this.xLabel = new global::System.Windows.Forms.Label();
			this.lblTimeEstimateLabel = new global::System.Windows.Forms.Label();
			this.lblFileNameLabel = new global::System.Windows.Forms.Label();
			this.lblCommentLabel = new global::System.Windows.Forms.Label();
			this.toolTip1 = new global::System.Windows.Forms.ToolTip(this.components);
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbThumbnail)).BeginInit();
			this.gbcCmbSize.SuspendLayout();
			this.SuspendLayout();
			// 
			// bcCancel
			// 
			resources.ApplyResources(this.bcCancel, "bcCancel");
			// 
			// bcOK
			// 
			this.bcOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.bcOK, "bcOK");
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
			this.groupBox1.ClipBottomLeft = false;
			this.groupBox1.ClipBottomRight = false;
			this.groupBox1.ClipTopLeft = false;
			this.groupBox1.ClipTopRight = false;
			this.groupBox1.ColoredBorder = false;
			this.groupBox1.Controls.Add(this.pbThumbnail);
			this.groupBox1.Controls.Add(this.lblBuildMode);
			this.groupBox1.Controls.Add(this.lblSupportMaterialAmount);
			this.groupBox1.Controls.Add(this.lblSupportMaterial);
			this.groupBox1.Controls.Add(this.lblSupportTip);
			this.groupBox1.Controls.Add(this.lblModelMaterialAmount);
			this.groupBox1.Controls.Add(this.lblModelMaterial);
			this.groupBox1.Controls.Add(this.lblModelTip);
			this.groupBox1.Controls.Add(this.lblSliceHeight);
			this.groupBox1.Controls.Add(this.lblTimeEstimate);
			this.groupBox1.Controls.Add(this.lblFileName);
			this.groupBox1.Controls.Add(this.lblComment);
			this.groupBox1.Controls.Add(this.lblBuildModeLabel);
			this.groupBox1.Controls.Add(this.lblSupportMaterialAmountLabel);
			this.groupBox1.Controls.Add(this.lblSupportMaterialLabel);
			this.groupBox1.Controls.Add(this.lblSupportTipLabel);
			this.groupBox1.Controls.Add(this.lblModelMaterialAmountLabel);
			this.groupBox1.Controls.Add(this.lblModelMaterialLabel);
			this.groupBox1.Controls.Add(this.lblModelTipLabel);
			this.groupBox1.Controls.Add(this.lblSliceHeightLabel);
			this.groupBox1.Controls.Add(this.gbcCmbSize);
			this.groupBox1.Controls.Add(this.lblTimeEstimateLabel);
			this.groupBox1.Controls.Add(this.lblFileNameLabel);
			this.groupBox1.Controls.Add(this.lblCommentLabel);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			// 
			// lblBuildMode
			// 
			resources.ApplyResources(this.lblBuildMode, "lblBuildMode");
			this.lblBuildMode.Name = "lblBuildMode";
			// 
			// lblSupportMaterialAmount
			// 
			resources.ApplyResources(this.lblSupportMaterialAmount, "lblSupportMaterialAmount");
			this.lblSupportMaterialAmount.Name = "lblSupportMaterialAmount";
			// 
			// pbThumbnail
			// 
			resources.ApplyResources(this.pbThumbnail, "pbThumbnail");
			this.pbThumbnail.Name = "pbThumbnail";
			this.pbThumbnail.TabStop = false;
			// 
			// lblSupportMaterial
			// 
			resources.ApplyResources(this.lblSupportMaterial, "lblSupportMaterial");
			this.lblSupportMaterial.Name = "lblSupportMaterial";
			// 
			// lblSupportTip
			// 
			resources.ApplyResources(this.lblSupportTip, "lblSupportTip");
			this.lblSupportTip.Name = "lblSupportTip";
			// 
			// lblModelMaterialAmount
			// 
			resources.ApplyResources(this.lblModelMaterialAmount, "lblModelMaterialAmount");
			this.lblModelMaterialAmount.Name = "lblModelMaterialAmount";
			// 
			// lblModelMaterial
			// 
			resources.ApplyResources(this.lblModelMaterial, "lblModelMaterial");
			this.lblModelMaterial.Name = "lblModelMaterial";
			// 
			// lblModelTip
			// 
			resources.ApplyResources(this.lblModelTip, "lblModelTip");
			this.lblModelTip.Name = "lblModelTip";
			// 
			// lblSliceHeight
			// 
			resources.ApplyResources(this.lblSliceHeight, "lblSliceHeight");
			this.lblSliceHeight.Name = "lblSliceHeight";
			// 
			// lblTimeEstimate
			// 
			resources.ApplyResources(this.lblTimeEstimate, "lblTimeEstimate");
			this.lblTimeEstimate.Name = "lblTimeEstimate";
			// 
			// lblFileName
			// 
			this.lblFileName.AutoEllipsis = true;
			resources.ApplyResources(this.lblFileName, "lblFileName");
			this.lblFileName.Name = "lblFileName";
			// 
			// lblComment
			// 
			this.lblComment.AutoEllipsis = true;
			resources.ApplyResources(this.lblComment, "lblComment");
			this.lblComment.Name = "lblComment";
			// 
			// lblBuildModeLabel
			// 
			this.lblBuildModeLabel.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblBuildModeLabel, "lblBuildModeLabel");
			this.lblBuildModeLabel.Name = "lblBuildModeLabel";
			// 
			// lblSupportMaterialAmountLabel
			// 
			this.lblSupportMaterialAmountLabel.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblSupportMaterialAmountLabel, "lblSupportMaterialAmountLabel");
			this.lblSupportMaterialAmountLabel.Name = "lblSupportMaterialAmountLabel";
			// 
			// lblSupportMaterialLabel
			// 
			this.lblSupportMaterialLabel.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblSupportMaterialLabel, "lblSupportMaterialLabel");
			this.lblSupportMaterialLabel.Name = "lblSupportMaterialLabel";
			// 
			// lblSupportTipLabel
			// 
			this.lblSupportTipLabel.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblSupportTipLabel, "lblSupportTipLabel");
			this.lblSupportTipLabel.Name = "lblSupportTipLabel";
			// 
			// lblModelMaterialAmountLabel
			// 
			this.lblModelMaterialAmountLabel.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblModelMaterialAmountLabel, "lblModelMaterialAmountLabel");
			this.lblModelMaterialAmountLabel.Name = "lblModelMaterialAmountLabel";
			// 
			// lblModelMaterialLabel
			// 
			this.lblModelMaterialLabel.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblModelMaterialLabel, "lblModelMaterialLabel");
			this.lblModelMaterialLabel.Name = "lblModelMaterialLabel";
			// 
			// lblModelTipLabel
			// 
			this.lblModelTipLabel.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblModelTipLabel, "lblModelTipLabel");
			this.lblModelTipLabel.Name = "lblModelTipLabel";
			// 
			// lblSliceHeightLabel
			// 
			this.lblSliceHeightLabel.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblSliceHeightLabel, "lblSliceHeightLabel");
			this.lblSliceHeightLabel.Name = "lblSliceHeightLabel";
			// 
			// gbcCmbSize
			// 
			resources.ApplyResources(this.gbcCmbSize, "gbcCmbSize");
			this.gbcCmbSize.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
			this.gbcCmbSize.Controls.Add(this.lblCmbSize);
			this.gbcCmbSize.Controls.Add(this.ySize);
			this.gbcCmbSize.Controls.Add(this.xSize);
			this.gbcCmbSize.Controls.Add(this.yLabel);
			this.gbcCmbSize.Controls.Add(this.xLabel);
			this.gbcCmbSize.Name = "gbcCmbSize";
			// 
			// lblCmbSize
			// 
			resources.ApplyResources(this.lblCmbSize, "lblCmbSize");
			this.lblCmbSize.Name = "lblCmbSize";
			// 
			// ySize
			// 
			resources.ApplyResources(this.ySize, "ySize");
			this.ySize.Name = "ySize";
			// 
			// xSize
			// 
			resources.ApplyResources(this.xSize, "xSize");
			this.xSize.Name = "xSize";
			// 
			// yLabel
			// 
			resources.ApplyResources(this.yLabel, "yLabel");
			this.yLabel.Name = "yLabel";
			// 
			// xLabel
			// 
			resources.ApplyResources(this.xLabel, "xLabel");
			this.xLabel.Name = "xLabel";
			// 
			// lblTimeEstimateLabel
			// 
			resources.ApplyResources(this.lblTimeEstimateLabel, "lblTimeEstimateLabel");
			this.lblTimeEstimateLabel.Name = "lblTimeEstimateLabel";
			// 
			// lblFileNameLabel
			// 
			resources.ApplyResources(this.lblFileNameLabel, "lblFileNameLabel");
			this.lblFileNameLabel.Name = "lblFileNameLabel";
			// 
			// lblCommentLabel
			// 
			resources.ApplyResources(this.lblCommentLabel, "lblCommentLabel");
			this.lblCommentLabel.Name = "lblCommentLabel";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AcceptButton = this.bcOK;
			this.CancelButton = this.bcOK;
			this.Controls.Add(this.groupBox1);
			this.Name = "CmbInfoDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pbThumbnail)).EndInit();
			this.gbcCmbSize.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		
		// ボタンは [キャンセル] に設定されているのでここには何も入りません
		private void bcOK_Click(System.Object sender, System.EventArgs e) {
		}
		
		private void UpdateCmbSize(PackMethods.CmbInfo info, commonnet.DisplayUnits units) {
			System.Double xSize;
			System.Double ySize;
			System.String unitString = "";
			xSize = PrinterPacking.Module1.cmbSizeX;
			ySize = PrinterPacking.Module1.cmbSizeY;
			if ((units != null)) {
				unitString = units.Units;
				xSize = units.LengthToDisplayUnits(PrinterPacking.Module1.cmbSizeX);
				ySize = units.LengthToDisplayUnits(PrinterPacking.Module1.cmbSizeY);
			}
			if ((info == null)) {
				System.Text.StringBuilder xSizeStr = new System.Text.StringBuilder();
				System.Text.StringBuilder ySizeStr = new System.Text.StringBuilder();
				xSizeStr.AppendFormat("{0:F}", xSize);
				ySizeStr.AppendFormat("{0:F} {1}", ySize, unitString);
				this.xSize.Text = xSizeStr.ToString();
				this.ySize.Text = ySizeStr.ToString();
			}
			else {
				PrinterPacking.Module1.cmbSizeX = (info.boundingBox[1, 0] - info.boundingBox[0, 0]);
				PrinterPacking.Module1.cmbSizeY = (info.boundingBox[1, 1] - info.boundingBox[0, 1]);
				xSize = PrinterPacking.Module1.cmbSizeX;
				ySize = PrinterPacking.Module1.cmbSizeY;
				if ((units != null)) {
					xSize = units.LengthToDisplayUnits(PrinterPacking.Module1.cmbSizeX);
					ySize = units.LengthToDisplayUnits(PrinterPacking.Module1.cmbSizeY);
				}
				this.xSize.Text = String.Format("{0:F}", xSize);
				this.ySize.Text = String.Format("{0:F} {1}", ySize, unitString);
			}
		}
	}
}
#pragma warning restore 108
#pragma warning restore 162
