namespace ModelDesigner.Tools
{
	partial class ErrorList
	{
		private System.ComponentModel.IContainer components;
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.tsbErrors = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbWarnings = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbHints = new System.Windows.Forms.ToolStripButton();
			this.lvErrors = new System.Windows.Forms.ListView();
			this.chLevel = new System.Windows.Forms.ColumnHeader();
			this.chDescription = new System.Windows.Forms.ColumnHeader();
			this.chElement = new System.Windows.Forms.ColumnHeader();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.tsbErrors,
									this.toolStripSeparator1,
									this.tsbWarnings,
									this.toolStripSeparator2,
									this.tsbHints});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Padding = new System.Windows.Forms.Padding(5, 0, 1, 0);
			this.toolStrip1.Size = new System.Drawing.Size(600, 25);
			this.toolStrip1.TabIndex = 1;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// tsbErrors
			// 
			this.tsbErrors.Checked = true;
			this.tsbErrors.CheckOnClick = true;
			this.tsbErrors.CheckState = System.Windows.Forms.CheckState.Checked;
			this.tsbErrors.Image = global::ModelDesigner.Properties.Resources.ModelError;
			this.tsbErrors.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbErrors.Name = "tsbErrors";
			this.tsbErrors.Size = new System.Drawing.Size(64, 22);
			this.tsbErrors.Text = "0 Errors";
			this.tsbErrors.CheckedChanged += new System.EventHandler(this.tsbFilter_CheckedChanged);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// tsbWarnings
			// 
			this.tsbWarnings.Checked = true;
			this.tsbWarnings.CheckOnClick = true;
			this.tsbWarnings.CheckState = System.Windows.Forms.CheckState.Checked;
			this.tsbWarnings.Image = global::ModelDesigner.Properties.Resources.ModelWarning;
			this.tsbWarnings.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbWarnings.Name = "tsbWarnings";
			this.tsbWarnings.Size = new System.Drawing.Size(78, 22);
			this.tsbWarnings.Text = "0 Warnings";
			this.tsbWarnings.CheckedChanged += new System.EventHandler(this.tsbFilter_CheckedChanged);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// tsbHints
			// 
			this.tsbHints.Checked = true;
			this.tsbHints.CheckOnClick = true;
			this.tsbHints.CheckState = System.Windows.Forms.CheckState.Checked;
			this.tsbHints.Image = global::ModelDesigner.Properties.Resources.ModelHint;
			this.tsbHints.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbHints.Name = "tsbHints";
			this.tsbHints.Size = new System.Drawing.Size(58, 22);
			this.tsbHints.Text = "0 Hints";
			this.tsbHints.CheckedChanged += new System.EventHandler(this.tsbFilter_CheckedChanged);
			// 
			// lvErrors
			// 
			this.lvErrors.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.chLevel,
									this.chDescription,
									this.chElement});
			this.lvErrors.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvErrors.FullRowSelect = true;
			this.lvErrors.HideSelection = false;
			this.lvErrors.Location = new System.Drawing.Point(0, 25);
			this.lvErrors.MultiSelect = false;
			this.lvErrors.Name = "lvErrors";
			this.lvErrors.Size = new System.Drawing.Size(600, 125);
			this.lvErrors.SmallImageList = this.imageList1;
			this.lvErrors.TabIndex = 0;
			this.lvErrors.UseCompatibleStateImageBehavior = false;
			this.lvErrors.View = System.Windows.Forms.View.Details;
			this.lvErrors.ItemActivate += new System.EventHandler(this.lvErrors_ItemActivate);
			// 
			// chLevel
			// 
			this.chLevel.Text = "";
			this.chLevel.Width = 24;
			// 
			// chDescription
			// 
			this.chDescription.Text = "Description";
			this.chDescription.Width = 420;
			// 
			// chElement
			// 
			this.chElement.Text = "Element";
			this.chElement.Width = 200;
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ErrorList
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.lvErrors);
			this.Controls.Add(this.toolStrip1);
			this.Name = "ErrorList";
			this.Size = new System.Drawing.Size(600, 150);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton tsbErrors;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton tsbWarnings;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton tsbHints;
		private System.Windows.Forms.ListView lvErrors;
		private System.Windows.Forms.ColumnHeader chLevel;
		private System.Windows.Forms.ColumnHeader chDescription;
		private System.Windows.Forms.ColumnHeader chElement;
		private System.Windows.Forms.ImageList imageList1;
	}
}
