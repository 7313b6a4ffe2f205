/*
 * Base control for IDE documents that routes explicit IEditCommands and IFileCommands members to
 * protected virtual Core members. Derived documents override only the Core members they support.
 * The defaults report nothing deletable, selectable or printable, and undo and redo go through the
 * undo engine of the IDE-wide model. The model this document shows is held separately and is set
 * only through SetModel.
 */
using GalraLio.Karvonite.Modeling;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace ModelDesigner.Documents
{
    public class IDEDocument : UserControl, IFileCommands, IEditCommands
    {
        #region Designer

        private IContainer components;
        /// <summary>
        /// Disposes the designer container only when called from Dispose() rather than a finalizer,
        /// then lets the base control release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.AutoScaleMode = AutoScaleMode.Font;
        }

        #endregion Designer

        #region Constructor

        public IDEDocument()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Edit Commands

        /// <summary>
        /// Explicit implementations keep these commands off the public surface, so callers must go
        /// through the interface and subclasses must go through the Core members.
        /// </summary>
        bool IEditCommands.CanDelete
        {
            get { return CanDeleteCore; }
        }
        bool IEditCommands.CanSelectAll
        {
            get { return CanSelectAllCore; }
        }

        void IEditCommands.Delete() { DeleteCore(); }
        void IEditCommands.SelectAll() { SelectAllCore(); }
                
        protected virtual bool CanDeleteCore
        {
            get { return false; }
        }
        protected virtual bool CanPrintCore
        {
            get { return false; }
        }
        protected virtual bool CanRedoCore
        {
            // Returns false rather than throwing when no IDE model is loaded.
            get { return (IDE.Model == null) ? false : IDE.Model.UndoEngine.CanRedo; }
        }
        protected virtual bool CanSelectAllCore
        {
            get { return false; }
        }

        protected virtual bool CanUndoCore
        {
            get { return (IDE.Model == null) ? false : IDE.Model.UndoEngine.CanUndo; }
        }

        protected virtual void DeleteCore() { }

        /// <summary>
        /// Dereferences IDE.Model without a null check, so callers should consult CanRedoCore
        /// first; UndoCore has the same precondition with CanUndoCore.
        /// </summary>
        protected virtual void RedoCore()
        {
            IDE.Model.UndoEngine.Redo();
        }

        protected virtual void SelectAllCore() { }

        protected virtual void UndoCore()
        {
            IDE.Model.UndoEngine.Undo();
        }

        #endregion Edit Commands

        #region File Commands

        bool IFileCommands.CanPrint
        {
            get { return CanPrintCore; }
        }

        PageSettings IFileCommands.PageSettings
        {
            get { return PageSettingsCore; }
        }
        void IFileCommands.Print() { PrintCore(); }

        /// <summary>
        /// A null result means the document supplies no page settings of its own.
        /// </summary>
        protected virtual PageSettings PageSettingsCore
        {
            get { return null; }
        }
        protected virtual void PrintCore() { }

        #endregion File Commands

        #region Properties

        /// <summary>
        /// Derived documents override these to identify themselves; the base yields an empty Guid,
        /// empty title and type, and an unmodified state.
        /// </summary>
        internal virtual Guid DocumentGuid
        {
            get { return Guid.Empty; }
        }
        internal virtual Image DocumentImage
        {
            get { return ModelDesigner.Properties.Resources.OpenDocument; }
        }
        internal virtual string DocumentTitle
        {
            get { return ""; }
        }
        internal virtual string DocumentType
        {
            get { return ""; }
        }
        internal Model Model
        {
            get { return model; }
        }
        internal virtual bool Modified
        {
            get { return false; }
        }
        /// <summary>
        /// Separate from IDE.Model and assigned only by SetModel.
        /// </summary>
        private Model model;
        /// <summary>
        /// Expects Parent to be a SandDock TabbedDocument; a title of Orders with Modified true
        /// yields the tab text Orders*.
        /// </summary>
        protected void UpdateTitle()
        {
            if (!IsDisposed)
                (Parent as TD.SandDock.TabbedDocument).TabText = DocumentTitle + (Modified ? "*" : "");
        }

        internal void SetModel(Model model)
        {
            this.model = model;
        }

        /// <summary>
        /// Defaults to false, so a document keeps no state unless a subclass opts in.
        /// </summary>
        internal virtual bool ShouldPersistState
        {
            get { return false; }
        }

        #endregion Properties

    }
}
