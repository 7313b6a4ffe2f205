using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using GalraLio.Karvonite.Modeling.Diagrams;

namespace ModelDesigner.Presentation {
	/// <summary>
	/// Previews the active diagram with the given page settings, and prints it on the printer the
	/// user picks in the print dialog. With no printer installed the page is drawn here instead,
	/// and Print is disabled.
	/// </summary>
	public class PrintDiagramForm : Form {
		private PrintDocument document;
		private PageSettings pageSettings;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.PrintPreviewControl ppcPreview;
		private System.Windows.Forms.PictureBox pbPage;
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

		#region Private Methods

		/// <summary>
		/// Draws the page: the diagram on white paper, at actual size or shrunk to fit within the
		/// margins. Bounds is the one page measure that can be read without a printer; the page
		/// is taken to have equal margins on opposite sides, as DiagramDocument's settings do.
		/// </summary>
		private Bitmap GetPageImage(Diagram diagram) {
			Rectangle bounds = this.document.DefaultPageSettings.Bounds;
			Bitmap page = new Bitmap(bounds.Right + bounds.Left, bounds.Bottom + bounds.Top);
			using (Graphics graphics = Graphics.FromImage(page)) {
				graphics.Clear(Color.White);
				using (Bitmap image = diagram.GetImage(1f)) {
					float scale = Math.Min(1f, Math.Min((float)bounds.Width / image.Width, (float)bounds.Height / image.Height));
					graphics.DrawImage(image, bounds.Left, bounds.Top, image.Width * scale, image.Height * scale);
				}
			}
			return page;
		}

		#endregion

		#region Event Handlers

		private void PrintDiagramForm_Load(object sender, EventArgs e) {
			Diagram diagram = IDE.Diagram;
			this.document = diagram.GetPrintDocument(diagram.Owner.Name);
			if (this.pageSettings != null) {
				this.document.DefaultPageSettings = this.pageSettings;
			}
			this.Text = "Print - " + diagram.Owner.Name;
			if (this.document.PrinterSettings.IsValid) {
				this.ppcPreview.Document = this.document;
			} else {
				// Without a printer the document cannot lay out its pages (Mono throws on every
				// page setting but Bounds), so the preview control would show only an error.
				this.ppcPreview.Visible = false;
				this.pbPage.Image = this.GetPageImage(diagram);
				this.pbPage.Visible = true;
				this.btnPrint.Enabled = false;
			}
		}

		private void btnPrint_Click(object sender, EventArgs e) {
			this.printDialog1.Document = this.document;
			if (this.printDialog1.ShowDialog() == DialogResult.OK) {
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
				if (this.document != null) {
					this.document.Dispose();
				}
				if (this.pbPage.Image != null) {
					this.pbPage.Image.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.ppcPreview = new System.Windows.Forms.PrintPreviewControl();
			this.pbPage = new System.Windows.Forms.PictureBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnPrint = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.printDialog1 = new System.Windows.Forms.PrintDialog();
			((System.ComponentModel.ISupportInitialize)(this.pbPage)).BeginInit();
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
			// pbPage
			// 
			this.pbPage.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.pbPage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pbPage.Location = new System.Drawing.Point(0, 0);
			this.pbPage.Name = "pbPage";
			this.pbPage.Padding = new System.Windows.Forms.Padding(10);
			this.pbPage.Size = new System.Drawing.Size(584, 425);
			this.pbPage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pbPage.TabIndex = 2;
			this.pbPage.TabStop = false;
			this.pbPage.Visible = false;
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
			this.Controls.Add(this.pbPage);
			this.Controls.Add(this.panel1);
			this.MinimizeBox = false;
			this.Name = "PrintDiagramForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Print";
			this.Load += new System.EventHandler(this.PrintDiagramForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.pbPage)).EndInit();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
