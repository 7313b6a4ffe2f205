/*
 * Lets the user export class diagrams as image files, choosing the scope, zoom, image format,
 * target folder and whether existing files are overwritten. The Load handler picks default
 * selections and a default folder. The Export click then checks the folder, has PrepareCollection
 * refill the shared diagrams collection, reads the format from an array matched to the combo by
 * index, and parses the zoom from the combo text. Each diagram is then written through GetFileName
 * and ExportToImage. The dialog closes with OK only after the whole loop has run; the Cancel
 * button ends it with Cancel through CancelButton.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Forms;
using GalraLio.Karvonite.Modeling;
using GalraLio.Karvonite.Modeling.Diagrams;
using GalraLio.Karvonite.Modeling.Diagrams.ClassDiagram;
using ModelDesigner.Documents;

#endregion

namespace ModelDesigner.Presentation {
    public class ExportDiagramForm : Form {
        /// <summary>
        /// Holds the diagrams for the current export only: PrepareCollection refills it and
        /// btnExport_Click reads it within the same click.
        /// </summary>
        private Collection<Diagram> diagrams = new Collection<Diagram>();
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lbExportLocation;
        private System.Windows.Forms.TextBox tbExportLocation;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Label lbImageFormat;
        private System.Windows.Forms.ComboBox comboImageFormat;
        private System.Windows.Forms.Label lbZoom;
        private System.Windows.Forms.ComboBox comboZoom;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label lbDiagrams;
        private System.Windows.Forms.ComboBox comboDiagrams;
        private System.Windows.Forms.CheckBox cbOverwrite;
        /// <summary>
        /// The order must match the items of comboImageFormat, because the export looks up a format
        /// by the combo's selected index.
        /// </summary>
        private System.Drawing.Imaging.ImageFormat[] imageFormats =
            new System.Drawing.Imaging.ImageFormat[] {
                                                         System.Drawing.Imaging.ImageFormat.Bmp,
                                                         System.Drawing.Imaging.
                                                             ImageFormat.Jpeg,
                                                         System.Drawing.Imaging.
                                                             ImageFormat.Gif,
                                                         System.Drawing.Imaging.
                                                             ImageFormat.Png,
                                                         System.Drawing.Imaging.
                                                             ImageFormat.Tiff,
                                                         System.Drawing.Imaging.
                                                             ImageFormat.Emf
                                                     };

        /// <summary>
        /// Only the controls are built here; the default selections are set later in the Load
        /// handler, so the combos have no selection until the form loads.
        /// </summary>
        public ExportDiagramForm() {
            this.InitializeComponent();
        }

        #region Private Methods

        /// <summary>
        /// The file name depends only on the export folder, the owner's name and the format. Owners
        /// named A.B and A_B both give A_B plus the extension, so in one export the later diagram
        /// replaces the earlier file when overwriting is on and is skipped when it is off.
        /// </summary>
        private string GetFileName(Diagram diagram, System.Drawing.Imaging.ImageFormat imageFormat) {
            string fileName;

            ClassDiagram classDiagram = diagram as ClassDiagram;
            if (classDiagram != null) {
                // Dots in the owner's name, not in the folder, become underscores before the
                // extension is set. This way ChangeExtension does not treat part of the owner's
                // name as an extension. For example, an owner named Core.Model exported as PNG
                // gets the file name Core_Model.Png.
                fileName = Path.Combine(this.tbExportLocation.Text,
                                        classDiagram.Owner.Name.Replace(".", "_"));
                // The extension comes from ImageFormat.ToString(), so it is "Png" or "Jpeg", not
                // the "*.jpg" shown in the combo.
                fileName = Path.ChangeExtension(fileName, imageFormat.ToString());
            } else {
                // Only class diagrams can be exported, so every path in PrepareCollection must
                // yield ClassDiagram instances.
                throw new InvalidOperationException("Diagram type not supported.");
            }

            return fileName;
        }

        /// <summary>
        /// The indexes follow the combo items: 0 is "Active diagram", 1 is "All opened", and
        /// anything else is "All in model".
        /// </summary>
        private void PrepareCollection() {
            // Cleared first so that exporting again does not carry over diagrams from an earlier
            // selection.
            this.diagrams.Clear();

            if (this.comboDiagrams.SelectedIndex == 0) {
                // If the active document is not a DiagramDocument, the as cast gives null and
                // reading Diagram throws, before any file is written.
                this.diagrams.Add((IDE.DocumentManager.ActiveDocument as DiagramDocument).Diagram);
                return;
            }

            if (this.comboDiagrams.SelectedIndex == 1) {
                // With no diagram documents open, the collection stays empty, nothing is written,
                // and the dialog still closes with OK.
                foreach (DiagramDocument diagramDocument in
                    IDE.DocumentManager.GetDocuments(typeof (DiagramDocument))) {
                    this.diagrams.Add(diagramDocument.Diagram);
                }

                return;
            }

            // Each namespace element adds its own ClassDiagram, so this scope yields one diagram
            // per namespace in the model.
            foreach (ModelElement element in IDE.Model.GetElements(typeof (NamespaceElement))) {
                NamespaceElement namespaceElement = (NamespaceElement) element;
                this.diagrams.Add(namespaceElement.ClassDiagram);
            }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Takes the selected item, removes its last character (the "%") and parses the rest, so
        /// "150%" gives 150.
        /// </summary>
        private int Zoom {
            get {
                string item = this.comboZoom.SelectedItem.ToString();
                // The combo is a DropDownList and Load selects an item, so the text always ends in
                // a single "%"; with no selection, SelectedItem would be null and this line would
                // throw.
                return int.Parse(item.Substring(0, item.Length - 1));
            }
        }

        #endregion

        #region Event Handlers

        private void ExportDiagramForm_Load(object sender, EventArgs e) {
            // Index 0 makes the active diagram the default scope, which PrepareCollection handles
            // first.
            this.comboDiagrams.SelectedIndex = 0;
            // Index 5 is "100%" and index 3 is PNG in the combo item lists below.
            this.comboZoom.SelectedIndex = 5;
            this.comboImageFormat.SelectedIndex = 3;

            // An unsaved model has no file name, so the folder of the running executable is used
            // instead; otherwise the export goes next to the model file.
            if (string.IsNullOrEmpty(IDE.Model.FileName)) {
                this.tbExportLocation.Text =
                    Path.GetDirectoryName(Application.ExecutablePath);
            } else {
                this.tbExportLocation.Text =
                    Path.GetDirectoryName(IDE.Model.FileName);
            }
        }

        private void btnExport_Click(object sender, EventArgs e) {
            // This is checked before any diagram is collected or written, so an invalid folder
            // leaves nothing half-exported.
            if (!Directory.Exists(this.tbExportLocation.Text)) {
                Dialogs.ShowInformation(
                    string.Format("'{0}' is not a valid directory name.",
                                  this.tbExportLocation.Text));
                return;
            }

            this.PrepareCollection();
            // Because the combo is a DropDownList with a selection set in Load, the index stays
            // within the six entries of imageFormats.
            System.Drawing.Imaging.ImageFormat imageFormat = this.imageFormats[
                this.comboImageFormat.SelectedIndex];
            // Both settings are read once, so every diagram in this export uses the same format
            // and zoom.
            int zoom = this.Zoom;
            Cursor.Current = Cursors.WaitCursor;

            try {
                foreach (Diagram diagram in this.diagrams) {
                    string fileName = this.GetFileName(diagram, imageFormat);
                    // When overwriting is off, a diagram whose file already exists is skipped
                    // silently.
                    if (this.cbOverwrite.Checked || !File.Exists(fileName)) {
                        // If this call throws, the exception leaves the handler after the finally
                        // block. The remaining diagrams are not written and the form stays open,
                        // because Close is not reached.
                        diagram.ExportToImage(fileName, imageFormat, zoom);
                    }
                }
            } finally {
                // Restoring the cursor in finally keeps a failed export from leaving the wait
                // cursor on.
                Cursor.Current = Cursors.Default;
            }

            // This is reached only after every diagram in the loop has been processed.
            this.DialogResult = DialogResult.OK;
            // Setting DialogResult already ends a modal dialog; Close also covers the case where
            // the form was shown modeless.
            this.Close();
        }

        private void btnBrowse_Click(object sender, EventArgs e) {
            // The using block disposes the folder browser whether or not a folder was chosen.
            using (FolderBrowserDialog dlgFolder = new FolderBrowserDialog()) {
                dlgFolder.Description = "Select the folder you wish the diagrams to be exported to.";
                // The browser starts at the folder currently typed in.
                dlgFolder.SelectedPath = this.tbExportLocation.Text;

                // On Cancel the typed location is kept unchanged.
                if (dlgFolder.ShowDialog() == DialogResult.OK) {
                    this.tbExportLocation.Text = dlgFolder.SelectedPath;
                }
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// The designer's components container is disposed only on an explicit Dispose call, not
        /// during finalization.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && this.components != null) {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.btnExport = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lbExportLocation = new System.Windows.Forms.Label();
            this.tbExportLocation = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.lbImageFormat = new System.Windows.Forms.Label();
            this.comboImageFormat = new System.Windows.Forms.ComboBox();
            this.lbZoom = new System.Windows.Forms.Label();
            this.comboZoom = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lbDiagrams = new System.Windows.Forms.Label();
            this.comboDiagrams = new System.Windows.Forms.ComboBox();
            this.cbOverwrite = new System.Windows.Forms.CheckBox();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();

            // 
            // btnExport
            // 
            this.btnExport.Location = new System.Drawing.Point(180, 215);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(75, 23);
            this.btnExport.TabIndex = 1;
            this.btnExport.Text = "&Export";
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);

            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(261, 215);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";

            // 
            // lbExportLocation
            // 
            this.lbExportLocation.AutoSize = true;
            this.lbExportLocation.Location = new System.Drawing.Point(14, 97);
            this.lbExportLocation.Name = "lbExportLocation";
            this.lbExportLocation.Size = new System.Drawing.Size(83, 13);
            this.lbExportLocation.TabIndex = 5;
            this.lbExportLocation.Text = "&Export location:";

            // 
            // tbExportLocation
            // 
            this.tbExportLocation.Location = new System.Drawing.Point(15, 113);
            this.tbExportLocation.Name = "tbExportLocation";
            this.tbExportLocation.Size = new System.Drawing.Size(228, 21);
            this.tbExportLocation.TabIndex = 6;

            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(249, 111);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(60, 23);
            this.btnBrowse.TabIndex = 7;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);

            // 
            // lbImageFormat
            // 
            this.lbImageFormat.AutoSize = true;
            this.lbImageFormat.Location = new System.Drawing.Point(16, 140);
            this.lbImageFormat.Name = "lbImageFormat";
            this.lbImageFormat.Size = new System.Drawing.Size(76, 13);
            this.lbImageFormat.TabIndex = 8;
            this.lbImageFormat.Text = "&Image format:";

            // 
            // comboImageFormat
            // 
            this.comboImageFormat.DropDownStyle =
                System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboImageFormat.FormattingEnabled = true;
            this.comboImageFormat.Items.AddRange(
                new object[] {
                                 "Windows 24-bit Bitmap (*.bmp)",
                                 "JPEG Interchange Format (*.jpg)",
                                 "Graphics Interchange Format (*.gif)",
                                 "Portable Network Graphics (*.png)",
                                 "Tagged Image File Format (*.tif)",
                                 "Enhanced Metafile Format (*.emf)"
                             });
            this.comboImageFormat.Location = new System.Drawing.Point(15, 156);
            this.comboImageFormat.Name = "comboImageFormat";
            this.comboImageFormat.Size = new System.Drawing.Size(293, 21);
            this.comboImageFormat.TabIndex = 9;

            // 
            // lbZoom
            // 
            this.lbZoom.AutoSize = true;
            this.lbZoom.Location = new System.Drawing.Point(248, 21);
            this.lbZoom.Name = "lbZoom";
            this.lbZoom.Size = new System.Drawing.Size(37, 13);
            this.lbZoom.TabIndex = 2;
            this.lbZoom.Text = "&Zoom:";

            // 
            // comboZoom
            // 
            this.comboZoom.DropDownStyle =
                System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboZoom.FormattingEnabled = true;
            this.comboZoom.Items.AddRange(
                new object[] {
                                 "400%",
                                 "300%",
                                 "200%",
                                 "150%",
                                 "125%",
                                 "100%",
                                 "75%",
                                 "66%",
                                 "50%",
                                 "33%",
                                 "25%",
                                 "10%"
                             });
            this.comboZoom.Location = new System.Drawing.Point(249, 37);
            this.comboZoom.Name = "comboZoom";
            this.comboZoom.Size = new System.Drawing.Size(60, 21);
            this.comboZoom.TabIndex = 3;

            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.comboDiagrams);
            this.groupBox2.Controls.Add(this.lbZoom);
            this.groupBox2.Controls.Add(this.comboZoom);
            this.groupBox2.Controls.Add(this.cbOverwrite);
            this.groupBox2.Controls.Add(this.tbExportLocation);
            this.groupBox2.Controls.Add(this.btnBrowse);
            this.groupBox2.Controls.Add(this.comboImageFormat);
            this.groupBox2.Controls.Add(this.lbDiagrams);
            this.groupBox2.Controls.Add(this.lbExportLocation);
            this.groupBox2.Controls.Add(this.lbImageFormat);
            this.groupBox2.Location = new System.Drawing.Point(12, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(324, 189);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = " Options ";

            // 
            // lbDiagrams
            // 
            this.lbDiagrams.AutoSize = true;
            this.lbDiagrams.Location = new System.Drawing.Point(14, 22);
            this.lbDiagrams.Name = "lbDiagrams";
            this.lbDiagrams.Size = new System.Drawing.Size(134, 13);
            this.lbDiagrams.TabIndex = 0;
            this.lbDiagrams.Text = "Select &diagrams to export:";

            // 
            // comboDiagrams
            // 
            this.comboDiagrams.DropDownStyle =
                System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboDiagrams.FormattingEnabled = true;
            this.comboDiagrams.Items.AddRange(
                new object[] {
                                 "Active diagram",
                                 "All opened",
                                 "All in model"
                             });
            this.comboDiagrams.Location = new System.Drawing.Point(15, 37);
            this.comboDiagrams.Name = "comboDiagrams";
            this.comboDiagrams.Size = new System.Drawing.Size(228, 21);
            this.comboDiagrams.TabIndex = 1;

            // 
            // cbOverwrite
            // 
            this.cbOverwrite.AutoSize = true;
            this.cbOverwrite.Checked = true;
            this.cbOverwrite.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbOverwrite.Location = new System.Drawing.Point(15, 64);
            this.cbOverwrite.Name = "cbOverwrite";
            this.cbOverwrite.Size = new System.Drawing.Size(136, 17);
            this.cbOverwrite.TabIndex = 4;
            this.cbOverwrite.Text = "&Overwrite existing files";

            // 
            // ExportDiagramForm
            // 
            this.AcceptButton = this.btnExport;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(349, 250);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.btnCancel);
            this.Font =
                new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular,
                                        System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportDiagramForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Export Diagram to Image";
            this.Load += new System.EventHandler(this.ExportDiagramForm_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
