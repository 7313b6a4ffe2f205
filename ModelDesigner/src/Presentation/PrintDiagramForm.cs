/*
 * Previews one diagram and prints it. On load the form takes the active diagram from IDE, asks it
 * for a print document named after the diagram's owner, applies PageSettings if one was set, and
 * gives the document to the preview. Print passes the same document to the print dialog, so the
 * printer chosen there is used; on OK it prints, returns OK and closes, while Close returns
 * Cancel. The form owns the document and disposes it.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using GalraLio.Karvonite.Modeling.Diagrams;

namespace ModelDesigner.Presentation {
	/// <summary>
	/// Previews the active diagram with the given page settings, and prints it on the printer the
	/// user picks in the print dialog.
	/// </summary>
	public class PrintDiagramForm : Form {
		private PrintDocument document;
		private PageSettings pageSettings;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.PrintPreviewControl ppcPreview;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnPrint;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.PrintDialog printDialog1;

		public PrintDiagramForm() {
			this.InitializeComponent();
		}

		/// <summary>
		/// The page settings the diagram is printed with. Null keeps the printer's defaults.
		/// </summary>
		public PageSettings PageSettings {
			get { return this.pageSettings; }
			set { this.pageSettings = value; }
		}

		#region Event Handlers

		private void PrintDiagramForm_Load(object sender, EventArgs e) {
			Diagram diagram = IDE.Diagram;
			this.document = diagram.GetPrintDocument(diagram.Owner.Name);
			// PageSettings is read only here, so it must be set before the form is shown to affect
			// both the preview and the print.
			if (this.pageSettings != null) {
				this.document.DefaultPageSettings = this.pageSettings;
			}
			this.Text = "Print - " + diagram.Owner.Name;
			this.ppcPreview.Document = this.document;
		}

		private void btnPrint_Click(object sender, EventArgs e) {
			this.printDialog1.Document = this.document;
			if (this.printDialog1.ShowDialog() == DialogResult.OK) {
				// Mono's preview control leaves its preview controller on the document.
				this.document.PrintController = new StandardPrintController();
				this.document.Print();
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		#endregion

		#region Component Designer generated code

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (this.components != null) {
					this.components.Dispose();
				}
				// Null when the form is disposed without ever having loaded.
				if (this.document != null) {
					this.document.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.ppcPreview = new System.Windows.Forms.PrintPreviewControl();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnPrint = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.printDialog1 = new System.Windows.Forms.PrintDialog();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// ppcPreview
			// 
			this.ppcPreview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ppcPreview.Location = new System.Drawing.Point(0, 0);
			this.ppcPreview.Name = "ppcPreview";
			this.ppcPreview.Size = new System.Drawing.Size(584, 425);
			this.ppcPreview.TabIndex = 0;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnPrint);
			this.panel1.Controls.Add(this.btnClose);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 425);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(584, 37);
			this.panel1.TabIndex = 1;
			// 
			// btnPrint
			// 
			this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnPrint.Location = new System.Drawing.Point(416, 7);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(75, 23);
			this.btnPrint.TabIndex = 0;
			this.btnPrint.Text = "&Print...";
			this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(497, 7);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			// 
			// printDialog1
			// 
			this.printDialog1.UseEXDialog = true;
			// 
			// PrintDiagramForm
			// 
			this.AcceptButton = this.btnPrint;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(584, 462);
			this.Controls.Add(this.ppcPreview);
			this.Controls.Add(this.panel1);
			this.MinimizeBox = false;
			this.Name = "PrintDiagramForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Print";
			this.Load += new System.EventHandler(this.PrintDiagramForm_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
