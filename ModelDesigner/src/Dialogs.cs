/*
 * Wraps WinForms message boxes and file dialogs in one static helper, so every message box shares
 * the same caption and every model file dialog uses the same extension. File pickers return the
 * chosen path, or an empty string when the user cancels, so callers test for "" rather than null.
 * The confirmation helpers turn the user's answer into a DialogResult or a bool, and one of them
 * also edits the recent-files list.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ModelDesigner {
    internal static class Dialogs {

        // Fields ======================================================

        private const string dialogTitle = "Model Designer";
        private const string modelFileExtension = "kvtmodel";

        // Methods =====================================================

        internal static DialogResult ConfirmDelete(string message) {
            // Button2 is No here, so pressing Enter declines the deletion by default.
            return MessageBox.Show(
                message,
                dialogTitle,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Exclamation,
                MessageBoxDefaultButton.Button2);
        }

        internal static bool ConfirmElementDeletion(
            GalraLio.Karvonite.Modeling.ModelElement element) {
            // A null element stands for a multi-selection and gets the generic message; the method
            // returns true only when the user answers Yes.
            string message = (element != null) ?
                string.Format("Delete '{0}' from model?", element.DisplayName) :
                "Delete selected elements from model?";
            return ConfirmDelete(message) == DialogResult.Yes;
        }

        // Properties ------------------------------------------------

        internal static string ModelFileFilter {
            get
            {
                // Filter strings are pipe-separated label and pattern pairs, so the result is
                // "Karvonite Model (*.kvtmodel)|*.kvtmodel|Any File (*.*)|*.*", with model files
                // listed first.
                return string.Format(
                    "Karvonite Model (*.{0})|*.{1}|Any File (*.*)|*.*",
                    modelFileExtension, modelFileExtension);
            }
        }

        // Methods ---------------------------------------------------

        internal static string OpenComponentFileDialog(
            GalraLio.Karvonite.Modeling.Model model) {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = "dll";
            dialog.Filter = "Component Files (*.exe;*.dll)|*.exe;*.dll";
            dialog.Title = "Select Component";
            // FileOk runs before the dialog closes; setting Cancel keeps it open so the user can
            // pick a different file when the model already holds an assembly at that path.
            dialog.FileOk += new CancelEventHandler(
                delegate(object sender, CancelEventArgs e) {
                    OpenFileDialog fileDialog = (sender as OpenFileDialog);
                    if (model.FindAssembly(fileDialog.FileName) != null) {
                        ShowInformation("The selected assembly is already added.");
                        e.Cancel = true;
                    }
                });

            // An empty string, not null, signals that the user cancelled.
            if (dialog.ShowDialog() == DialogResult.OK)
                return dialog.FileName;
            else
                return "";
        }

        internal static string OpenModelFileDialog() {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = modelFileExtension;
            dialog.Filter = ModelFileFilter;
            // FilterIndex is 1-based, so this preselects the model-file entry rather than Any
            // File.
            dialog.FilterIndex = 1;
            dialog.Title = "Open Model";
            if (dialog.ShowDialog() == DialogResult.OK)
                return dialog.FileName;
            else
                return "";
        }

        internal static DialogResult RequestConfirmation(string message) {
            return RequestConfirmation(message, false);
        }

        /// <summary>
        /// With cancelButton true the caller must also handle DialogResult.Cancel; the
        /// single-argument overload always offers only Yes and No.
        /// </summary>
        internal static DialogResult RequestConfirmation(
            string message, bool cancelButton) {
            return MessageBox.Show(
                message, 
                dialogTitle, 
                cancelButton ? 
                MessageBoxButtons.YesNoCancel : 
                MessageBoxButtons.YesNo, 
                MessageBoxIcon.Question);
        }

        internal static void RemoveFromRecentList(string fileName) {
            // The entry is removed only on an explicit Yes; No leaves the list unchanged.
            if (RequestConfirmation(string.Format(
                "The file '{0}' cannot be opened. Do you want to " +
                "remove the reference to it from the Recent list?",
                fileName)) == DialogResult.Yes) {
                IDE.RecentFiles.Remove(fileName);
            }
        }

        internal static string SaveModelFileDialog(string fileName) {
            // A name without an extension gets the model extension, so "Untitled" becomes
            // "Untitled.kvtmodel"; a name that already has any extension is kept as it is, and an
            // empty name stays empty.
            if (System.IO.Path.GetExtension(fileName) == "")
                fileName = System.IO.Path.ChangeExtension(
                    fileName, modelFileExtension);
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.DefaultExt = modelFileExtension;
            dialog.FileName = fileName;
            dialog.Filter = ModelFileFilter;
            dialog.FilterIndex = 1;
            dialog.Title = "Save Model As";
            if (dialog.ShowDialog() == DialogResult.OK)
                return dialog.FileName;
            else
                return "";
        }

        /// <summary>
        /// ShowError, ShowInformation and ShowWarning differ only in their icon and return nothing,
        /// since they offer a single OK button.
        /// </summary>
        internal static void ShowError(string message) {
            MessageBox.Show(
                message,
                dialogTitle,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        internal static void ShowInformation(string message) {
            MessageBox.Show(
                message,
                dialogTitle,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        internal static void ShowWarning(string message) {
            MessageBox.Show(
                message,
                dialogTitle,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }

    }

}
