#pragma warning disable 108
#pragma warning disable 162
namespace PrinterPacking {
	
	
	using System;
	
	
	// Dialog
	public class CopyDialog : commonnet.DialogFormBase {
		
		private System.Int32 _copies;
		
		private commonnet.ClippedPanel groupBox1;
		
		private global::System.Windows.Forms.Label lblCopiesLabel;
		
		private global::System.Windows.Forms.NumericUpDown numericUpDown1;
		
		private System.ComponentModel.Container components;
		
		public CopyDialog() {
			System.Boolean constructed = false;
			try {
				// 此呼叫為 Windows Form Designer 的必要項。
				this.InitializeComponent();
				// 此處在 InitializeComponent 呼叫之後新增任何建構函式程式碼。
				System.Drawing.Point buttonLocation = new System.Drawing.Point(176, 80);
				System.Int32 buttonWid = (this.groupBox1.Location.X - this.bcCancel.Size.Width);
				buttonLocation.X = (this.groupBox1.Size.Width + buttonWid);
				this.bcCancel.Location = buttonLocation;
				buttonWid = (this.bcCancel.Location.X - this.bcOK.Size.Width);
				buttonLocation.X = (buttonWid - this.groupBox1.Location.X);
				this.bcOK.Location = buttonLocation;
				constructed = true;
			}
			finally {
				if (!constructed) {
					this.Dispose();
				}
			}
		}
		
		public System.Int32 Copies {
			get {
				return this._copies;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterPacking.CopyDialog));
			this.groupBox1 = new commonnet.ClippedPanel();
			this.numericUpDown1 = new global::System.Windows.Forms.NumericUpDown();
			this.lblCopiesLabel = new global::System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
			this.SuspendLayout();
			// 
			// bcCancel
			// 
			resources.ApplyResources(this.bcCancel, "bcCancel");
			// 
			// bcOK
			// 
			resources.ApplyResources(this.bcOK, "bcOK");
			this.bcOK.Click += new System.EventHandler(this.bcOK_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
			this.groupBox1.ClipBottomLeft = false;
			this.groupBox1.ClipBottomRight = false;
			this.groupBox1.ClipTopLeft = false;
			this.groupBox1.ClipTopRight = false;
			this.groupBox1.ColoredBorder = false;
			this.groupBox1.Controls.Add(this.numericUpDown1);
			this.groupBox1.Controls.Add(this.lblCopiesLabel);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			// 
			// numericUpDown1
			// 
			resources.ApplyResources(this.numericUpDown1, "numericUpDown1");
			this.numericUpDown1.Maximum = new System.Decimal(new System.Int32[] {
									500,
									0,
									0,
									0});
			this.numericUpDown1.Minimum = new System.Decimal(new System.Int32[] {
									1,
									0,
									0,
									0});
			this.numericUpDown1.Name = "numericUpDown1";
			this.numericUpDown1.Value = new System.Decimal(new System.Int32[] {
									1,
									0,
									0,
									0});
			// 
			// lblCopiesLabel
			// 
			resources.ApplyResources(this.lblCopiesLabel, "lblCopiesLabel");
			this.lblCopiesLabel.Name = "lblCopiesLabel";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.groupBox1);
			this.Name = "CopyDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
			this.ResumeLayout(false);
		}
		
		private void bcOK_Click(System.Object sender, System.EventArgs e) {
			this._copies = ((System.Int32)(this.numericUpDown1.Value));
		}
	}
}
#pragma warning restore 108
#pragma warning restore 162
