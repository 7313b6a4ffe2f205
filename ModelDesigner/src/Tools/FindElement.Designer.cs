namespace ModelDesigner.Tools
{
	partial class FindElement
	{
		private System.ComponentModel.IContainer components = null;
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.tbSearch = new System.Windows.Forms.TextBox();
			this.lbSearch = new System.Windows.Forms.Label();
			this.lvElements = new System.Windows.Forms.ListView();
			this.chKind = new System.Windows.Forms.ColumnHeader();
			this.chFullName = new System.Windows.Forms.ColumnHeader();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.tbSearch);
			this.panel1.Controls.Add(this.lbSearch);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Padding = new System.Windows.Forms.Padding(3);
			this.panel1.Size = new System.Drawing.Size(600, 27);
			this.panel1.TabIndex = 0;
			// 
			// tbSearch
			// 
			this.tbSearch.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbSearch.Location = new System.Drawing.Point(63, 3);
			this.tbSearch.Name = "tbSearch";
			this.tbSearch.Size = new System.Drawing.Size(534, 20);
			this.tbSearch.TabIndex = 1;
			this.tbSearch.TextChanged += new System.EventHandler(this.tbSearch_TextChanged);
			// 
			// lbSearch
			// 
			this.lbSearch.Dock = System.Windows.Forms.DockStyle.Left;
			this.lbSearch.Location = new System.Drawing.Point(3, 3);
			this.lbSearch.Name = "lbSearch";
			this.lbSearch.Size = new System.Drawing.Size(60, 21);
			this.lbSearch.TabIndex = 0;
			this.lbSearch.Text = "Find what:";
			this.lbSearch.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lvElements
			// 
			this.lvElements.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.chKind,
									this.chFullName});
			this.lvElements.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvElements.FullRowSelect = true;
			this.lvElements.HideSelection = false;
			this.lvElements.Location = new System.Drawing.Point(0, 27);
			this.lvElements.MultiSelect = false;
			this.lvElements.Name = "lvElements";
			this.lvElements.Size = new System.Drawing.Size(600, 123);
			this.lvElements.TabIndex = 2;
			this.lvElements.UseCompatibleStateImageBehavior = false;
			this.lvElements.View = System.Windows.Forms.View.Details;
			this.lvElements.ItemActivate += new System.EventHandler(this.lvElements_ItemActivate);
			// 
			// chKind
			// 
			this.chKind.Text = "Kind";
			this.chKind.Width = 120;
			// 
			// chFullName
			// 
			this.chFullName.Text = "Full Name";
			this.chFullName.Width = 420;
			// 
			// FindElement
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.lvElements);
			this.Controls.Add(this.panel1);
			this.Name = "FindElement";
			this.Size = new System.Drawing.Size(600, 150);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}
		
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox tbSearch;
		private System.Windows.Forms.Label lbSearch;
		private System.Windows.Forms.ListView lvElements;
		private System.Windows.Forms.ColumnHeader chKind;
		private System.Windows.Forms.ColumnHeader chFullName;
	}
}
