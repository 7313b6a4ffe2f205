/*
 * Runs the designer's main window: it owns a table of named commands, keeps their enabled, visible
 * and checked states in step with the loaded model, the focused window and the current diagram,
 * and routes each executed command to the code that carries it out. Initialize registers seven
 * command groups. Each group adds a CommandExecuting handler that filters by name prefix, and the
 * File, Edit, Diagram and Window groups also add an Update handler. Opening, saving and closing go
 * through EnsureSaved, OpenFile and Save, which pair each model file with a hidden settings file
 * listing its open documents. Dock activation events decide which window receives File and Edit
 * commands, and BeginWait/EndWait share one nesting counter for the wait cursor.
 */
#region Using directives

using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using GalraLio.Environment;
using GalraLio.Karvonite;
using GalraLio.Karvonite.Modeling;
using GalraLio.Karvonite.Modeling.Diagrams;
using GalraLio.Karvonite.Modeling.Diagrams.BasicShapes;
using GalraLio.Karvonite.Modeling.Diagrams.ClassDiagram;
using GalraLio.Karvonite.Modeling.Diagrams.Presentation;
using GalraLio.UndoSystem;
using ModelDesigner.Documents;
using ModelDesigner.Presentation;
using TD.SandDock;

#endregion

namespace ModelDesigner
{
    /// <summary>
    /// Most shared state this form reads and writes lives on the static IDE class: Model, Diagram,
    /// DocumentManager, FileCommands, EditCommands, RecentFiles and Commands. The form sets
    /// FileCommands, EditCommands, Commands and DocumentManager itself, and reads the rest.
    /// </summary>
    public class formIDE : Form
    {
        /// <summary>
        /// Used with Path.ChangeExtension, so it replaces the model file's extension. For example,
        /// Models\Shop.model pairs with Models\Shop.kvtmodelsettings.
        /// </summary>
        private const string modelSettingsFile = "kvtmodelsettings";

        /// <summary>
        /// Owned by this form. It is created in Initialize, published as IDE.Commands and disposed
        /// in Dispose. The update and executing handlers look entries up by the same strings passed
        /// to commands.Add, so a name must match exactly in both places.
        /// </summary>
        private CommandManager commands;
        /// <summary>
        /// Set on every DockControlActivated. The as cast there leaves it null when the activated
        /// control is a tabbed document or nothing, and the Window command handlers use that null
        /// to mean no tool window is active.
        /// </summary>
        private DockableWindow activeDockableWindow;
        /// <summary>
        /// Nesting depth of BeginWait/EndWait pairs. The wait cursor is switched on only on the 0
        /// to 1 step and off only on the 1 to 0 step. A nested operation therefore cannot clear the
        /// cursor while an outer one is still running.
        /// </summary>
        private int beginWaitCounter;

        /// <summary>
        /// The constructor order is fixed: controls first, then the layout tweak, then command
        /// setup, and finally the first state pass.
        /// </summary>
        public formIDE()
        {
            // Must come first, because every following line touches toolStripContainer1, the menu
            // items or the dock windows that this call creates.
            InitializeComponent();
            // Under Mono an auto-sized tool strip panel is as high as its first row only, so the
            // content panel hid the toolbars of the second row; unsized, it takes its rows' height.
            toolStripContainer1.TopToolStripPanel.AutoSize = false;
            // Keeps the Visual Studio designer from building the command table, hooking
            // Application.Idle, or touching IDE state while the form is being edited.
            if (!DesignMode)
            {
                // Builds the command table and the document manager before anything can raise
                // command or document events against them.
                Initialize();
                // Both ToolStripManager settings are static. They apply process-wide to every tool
                // strip that uses the manager's renderer, not only to this form's strips.
                ToolStripManager.Renderer = Rendering.Renderer.IDERenderer;
                // With visual styles off, the strips take their look from the renderer set above
                // instead of the system theme.
                ToolStripManager.VisualStylesEnabled = false;
                // Command states are recomputed whenever the message loop goes idle, so individual
                // actions never need to refresh menus themselves. The anonymous handler cannot be
                // unhooked, so it stays attached for the life of the application.
                System.Windows.Forms.Application.Idle += delegate {
                    // Idle fires each time the message queue empties, so this runs often.
                    // UpdateCommands only reads IDE state and assigns control properties, which
                    // keeps each pass short.
                    UpdateCommands();
                };

                // Sets the menu states once before the first idle, so the form never shows with
                // everything enabled.
                UpdateCommands();
            }
        }

        /// <summary>
        /// A plain wrapper with no validation or side effects. Setting it does not refresh any
        /// command state; that waits for the next update pass.
        /// </summary>
        private DockableWindow ActiveDockableWindow
        {
            get { return activeDockableWindow; }
            set { activeDockableWindow = value; }
        }

        /// <summary>
        /// Runs for every top-level menu. Undo and Redo captions are built only when the Edit menu
        /// opens. "&amp;" marks the access key, so with a redo step named Layout the item reads
        /// "Redo Layout" with "d" underlined.
        /// </summary>
        private void DropDownOpeningHandler(object sender, EventArgs e)
        {
            // The cast succeeds because Initialize attaches this handler only to menuStrip1's
            // top-level items, which its foreach already types as ToolStripMenuItem.
            CommandManager.HideDummySeparators((sender as ToolStripMenuItem).DropDownItems);
            // Only the Edit menu has state-dependent captions. The other menus get just the
            // separator pass above.
            if (sender == tsmiEdit)
            {
                // The null test comes first, so UndoEngine is never read while no model is loaded.
                // With no redo step, the caption falls back to the plain "Re&do".
                if (IDE.Model == null || !IDE.Model.UndoEngine.CanRedo)
                    tsmiEditRedo.Text = "Re&do";
                else
                    tsmiEditRedo.Text = "Re&do " + IDE.Model.UndoEngine.RedoActionName;
                // Mirrors the redo branch. For example, after a Reroute Links action the caption
                // reads "U&ndo Reroute Links", using the scope name given in
                // DoDiagramLayoutRerouteLinksCommand.
                if (IDE.Model == null || !IDE.Model.UndoEngine.CanUndo)
                    tsmiEditUndo.Text = "U&ndo";
                else
                    tsmiEditUndo.Text = "U&ndo " + IDE.Model.UndoEngine.UndoActionName;
            }
        }

        /// <summary>
        /// Returns false only when the user cancels, here or in the Save As dialog that Yes may
        /// show, which callers treat as "abort the operation". No discards the changes. An absent
        /// or unmodified model needs no prompt.
        /// </summary>
        private bool EnsureSaved()
        {
            if (IDE.Model == null || !IDE.Model.Modified)
                return true;
            // Three answers are handled below: Cancel stops at once, Yes tries to save, and No
            // keeps the unsaved changes out of the file.
            DialogResult result = Dialogs.RequestConfirmation("Do you want to save changes?", true);
            if (result == DialogResult.Cancel)
                return false;
            // Save(false) prompts for a name only if the model has none. If the user cancels that
            // dialog, nothing is written and Modified keeps its current value.
            if (result == DialogResult.Yes)
                Save(false);
            // For example, No returns true at once. Yes returns true only if Modified is false
            // after the save attempt, so a Save As dialog cancelled after Yes yields false, just
            // like Cancel here.
            return result == DialogResult.No || !IDE.Model.Modified;
        }

        /// <summary>
        /// Hooked in formIDE_Load. Each icon is shown only for a non-zero count, and hidden again
        /// when that count drops back to 0. The counts themselves are not written into the labels
        /// here.
        /// </summary>
        private void ErrorListUpdatedHandler(object sender, EventArgs e)
        {
            tsslErrors.Visible = IDE.ErrorList.ErrorCount > 0;
            tsslWarnings.Visible = IDE.ErrorList.WarningCount > 0;
            tsslHints.Visible = IDE.ErrorList.HintCount > 0;
        }

        /// <summary>
        /// IDE.Commands is published before registration, so other code sees the same manager. Each
        /// Register method adds another handler to the shared Update and CommandExecuting events.
        /// Every handler therefore sees every command and must filter by its name prefix.
        /// </summary>
        private void Initialize()
        {
            // Built here rather than in the constructor body, so the design-mode check there skips
            // the whole command setup together.
            commands = new CommandManager();
            IDE.Commands = commands;

            // Registration order sets the order in which the handlers attach to the shared Update
            // and CommandExecuting events. Because each handler checks its own prefix, the order
            // affects behaviour only if two prefixes overlap, and none here do.
            RegisterFileCommands();
            RegisterEditCommands();
            RegisterViewCommands();
            RegisterModelCommands();
            RegisterDiagramCommands();
            RegisterWindowCommands();
            RegisterHelpCommands();
            // Every top-level menu gets the handler, including Model and Diagram, which
            // UpdateCommands may hide. Window is attached too, under its designer name
            // windowToolStripMenuItem.
            foreach (ToolStripMenuItem item in menuStrip1.Items)
                item.DropDownOpening += new EventHandler(DropDownOpeningHandler);
            // The document manager is created after the commands are registered. Document
            // activation events may query command state, so this order keeps the manager from
            // running ahead of the command table.
            IDE.DocumentManager = new DocumentManager(sandDockManager1);
            // An empty string takes the blank branch of SetAction, so the status line starts as
            // "Ready".
            SetAction(string.Empty);
        }

        /// <summary>
        /// Reopens the documents recorded by SaveSettings for the current model. If there is no
        /// settings file, it does nothing. A root without Settings/Documents, or a missing Guid,
        /// Type or ActiveDocument attribute, throws, and nothing catches that here.
        /// </summary>
        private void LoadSettings()
        {
            // Relies on IDE.Model.FileName being set, which OpenFile guarantees by calling this
            // only after IDE.Open. A model file with no extension gets one appended, so
            // Models\Shop becomes Models\Shop.kvtmodelsettings.
            string fileName = Path.ChangeExtension(IDE.Model.FileName, modelSettingsFile);
            if (!File.Exists(fileName))
                return;
            // The using block closes the stream even if parsing or a lookup below throws, so the
            // file is not left open after a failed load.
            using (FileStream stream = new FileStream(fileName, FileMode.Open))
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, loading never fetches external DTDs or entities that the
                // settings file might reference.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(stream);
                // XmlNode's string indexer returns the first child element with that name, or null
                // if there is none. A wrong root or a missing Documents element therefore fails on
                // the next dereference.
                XmlNode settings = xmlDocument["Settings"];
                XmlNode documents = settings["Documents"];
                // Read before the loop but used only after it, once every listed diagram has had
                // its chance to open.
                Guid activeDocumentGuid = XmlConvert.ToGuid(documents.Attributes["ActiveDocument"].Value);
                // Only "Diagram" entries are reopened. Other types, and GUIDs that no longer match
                // a diagram in the model, are skipped silently. A stale settings file therefore
                // never stops a model from loading.
                foreach (XmlNode node in settings["Documents"])
                {
                    // XmlConvert.ToGuid throws FormatException on a malformed value, so one bad
                    // Guid attribute stops the loop and skips the remaining entries.
                    Guid documentGuid = XmlConvert.ToGuid(node.Attributes["Guid"].Value);
                    string type = node.Attributes["Type"].Value;
                    if (type == "Diagram")
                    {
                        Diagram diagram = IDE.Model.FindDiagram(documentGuid);
                        if (diagram != null)
                            IDE.DocumentManager.OpenDocument(diagram);
                    }
                }
                // The active document is reopened after all the others, so it ends up in front.
                // Opening an already open document is relied on to activate it.
                if (activeDocumentGuid != Guid.Empty)
                {
                    // Find is given the GUID that SaveSettings wrote from DocumentGuid. A null
                    // result means no open document matches, for example when that diagram was
                    // skipped above.
                    IDEDocument document = IDE.DocumentManager.Find(activeDocumentGuid);
                    if (document != null)
                        IDE.DocumentManager.OpenDocument(document);
                }
            }
        }

        /// <summary>
        /// BeginWait/EndWait wrap the whole load so the cursor is restored even if IDE.Open or
        /// LoadSettings throws. In that case the status line keeps the loading text, because the
        /// final SetAction is skipped.
        /// </summary>
        private void OpenFile(string fileName)
        {
            BeginWait();
            try
            {
                // For example, opening C:\m\a.model shows Loading model...'C:\m\a.model' with the
                // trailing space that SetAction adds.
                SetAction(string.Format("Loading model...'{0}'", fileName));
                IDE.Open(fileName);
                // Must follow IDE.Open, because the settings file name is derived from
                // IDE.Model.FileName and the diagrams are looked up in the newly loaded model.
                LoadSettings();
                // Runs at once, so the Model and Diagram menus appear without waiting for the next
                // idle pass.
                UpdateCommands();
                SetAction(string.Empty);
            }
            finally
            {
                EndWait();
            }
        }

        /// <summary>
        /// Closes every tool window, then reopens only the properties window (left), model view
        /// (right) and error list (bottom) at fixed docked sizes. The diagram overview and find
        /// results stay closed until opened from the View menu.
        /// </summary>
        private void ResetWindowLayout()
        {
            // Only dock controls that are DockableWindow instances are closed. Any other kind that
            // GetDockControls returns is left open.
            foreach (DockControl control in sandDockManager1.GetDockControls())
            {
                DockableWindow window = control as DockableWindow;
                if (window != null)
                    window.Close();
            }
            // Each DockedSize is assigned before its OpenDocked call, so the window opens at that
            // size: 200 for the left and right panes, 150 for the bottom pane.
            dwPropertiesWindow.DockedSize = 200;
            dwPropertiesWindow.OpenDocked(ContainerDockLocation.Left);
            dwModelView.DockedSize = 200;
            dwModelView.OpenDocked(ContainerDockLocation.Right);
            dwErrorList.DockedSize = 150;
            dwErrorList.OpenDocked(ContainerDockLocation.Bottom);
        }

        /// <summary>
        /// The default layout is applied first, so a failure in IDE.Load leaves a usable layout
        /// rather than a partly restored one. Any exception from IDE.Load is reported and
        /// swallowed. ResumeLayout sits in finally so layout is never left suspended.
        /// </summary>
        private void RestoreEnvironmentSettings()
        {
            ResetWindowLayout();
            // Batches the many dock changes IDE.Load may make into a single layout pass at
            // ResumeLayout.
            SuspendLayout();
            try
            {
                try
                {
                    // The counterpart of IDE.Save in formIDE_FormClosing, which is handed the same
                    // form and dock manager when the window closes.
                    IDE.Load(this, this.sandDockManager1);
                }
                catch
                {
                    Dialogs.ShowError("Model Designer was not able to restore the environment settings.\nLoading will continue using default settings.");
                }
                Refresh();
            }
            finally
            {
                ResumeLayout();
            }
        }

        /// <summary>
        /// Prompts for a name when the model has none yet or when Save As is forced. An empty name
        /// from the dialog means the user cancelled, and nothing is written.
        /// </summary>
        private void Save(bool forceSaveAs)
        {
            // Reusing the stored name lets a plain Save write to the same file without asking.
            string fileName = IDE.Model.FileName;
            if (string.IsNullOrEmpty(fileName) || forceSaveAs)
                fileName = Dialogs.SaveModelFileDialog("ObjectModel");
            if (!string.IsNullOrEmpty(fileName))
            {
                SetAction("Save Started...");
                // Order matters. The model is saved first, so IDE.Model.FileName reflects the
                // chosen name before SaveSettings derives the settings file name from it.
                IDE.Model.Save(fileName);
                // Added on every save, so Save As also puts the new path into the recent list that
                // PrepareFileMenuHandler numbers.
                IDE.RecentFiles.Add(fileName);
                SaveSettings();
                SetAction("File Saved");
            }
        }

        /// <summary>
        /// Writes the per-model settings read back by LoadSettings. The file lives beside the model
        /// file, named after it with modelSettingsFile as the extension. The element and attribute
        /// names here must stay in step with LoadSettings.
        /// </summary>
        private void SaveSettings()
        {
            string fileName = Path.ChangeExtension(IDE.Model.FileName, modelSettingsFile);
            // File.Delete does not throw when the file is missing. Deleting first matters because
            // the settings file is left Hidden (see the end of this method), and FileMode.Create
            // throws UnauthorizedAccessException when it is asked to overwrite a hidden file.
            // Without the delete, every save after the first would fail here.
            File.Delete(fileName);
            // FileMode.Create would truncate an existing file anyway. Because of the delete above,
            // it always starts from a new file here.
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                // The nested usings dispose the writer before the stream, so everything the writer
                // buffers reaches the file before it closes.
                using (XmlWriter xml = XmlWriter.Create(stream, IDE.XmlWriterSettings))
                {
                    xml.WriteStartElement("Settings");
                    xml.WriteStartElement("Documents");
                    // Guid.Empty is written when no document is active. LoadSettings reads that
                    // value as "none" and skips the final activation.
                    if (IDE.DocumentManager.ActiveDocument != null)
                        xml.WriteAttributeString("ActiveDocument", XmlConvert.ToString(IDE.DocumentManager.ActiveDocument.DocumentGuid));
                    else
                        xml.WriteAttributeString("ActiveDocument", XmlConvert.ToString(Guid.Empty));
                    // Every open document is recorded, whatever its type, although LoadSettings
                    // reopens only entries whose Type is "Diagram". The result has the shape
                    // <Settings><Documents ActiveDocument="..."><Document Guid="..."
                    // Type="..."/></Documents></Settings>.
                    foreach (IDEDocument document in IDE.DocumentManager.Documents)
                    {
                        xml.WriteStartElement("Document");
                        xml.WriteAttributeString("Guid", XmlConvert.ToString(document.DocumentGuid));
                        xml.WriteAttributeString("Type", document.DocumentType);
                        xml.WriteEndElement();
                    }
                    // The two end calls close Documents and then Settings, in the reverse order of
                    // the start calls above.
                    xml.WriteEndElement();
                    xml.WriteEndElement();
                    xml.Flush();
                }
            }
            // Hiding the file is what makes the File.Delete above necessary on the next save. Both
            // lines must change together.
            File.SetAttributes(fileName, FileAttributes.Archive | FileAttributes.Hidden);
        }

        /// <summary>
        /// Blank or whitespace-only text shows "Ready". Other text gets a trailing space. Refresh
        /// repaints at once, because the long operations that call this hold the UI thread and
        /// would otherwise show the text only after they finish.
        /// </summary>
        private void SetAction(string action)
        {
            // action must not be null, because Trim on a null reference throws. The test uses the
            // trimmed text, but the original is shown: "  " gives "Ready", while "Save Started..."
            // gives "Save Started... ".
            if (action.Trim().Length > 0)
                tsslStatus.Text = action + " ";
            else
                tsslStatus.Text = "Ready";
            // Form.Refresh invalidates and repaints the whole form with its children, not only the
            // status strip.
            Refresh();
        }

        /// <summary>
        /// The File items are disabled without a model, while the Model and Diagram menus are
        /// hidden (Available = false). The diagram toolbar follows the Diagram menu, so it appears
        /// only while a diagram is current.
        /// </summary>
        private void UpdateCommands()
        {
            // Called from the idle hook, the constructor and after each file action. It sets the
            // controls directly, not through the command table, so these items have no command
            // names.
            bool hasModel = IDE.Model != null;
            tsmiFileClose.Enabled = hasModel;
            tsbFileSave.Enabled = hasModel;
            tsmiFileSave.Enabled = hasModel;
            tsmiFileSaveAs.Enabled = hasModel;
            // Available is used because it takes the item out of the menu's layout entirely,
            // rather than leaving a disabled entry.
            tsmiModel.Available = IDE.Model != null;
            // IDE.Diagram may be a diagram that is not a ClassDiagram. The menu still appears
            // then, but DiagramCommandsUpdate leaves its item states as they were.
            tsmiDiagram.Available = IDE.Diagram != null;
            // Mirrors Available rather than tsmiDiagram.Visible, because a menu item's Visible
            // reads false whenever its parent strip is not showing, while Available returns the
            // value that was set.
            tsDiagram.Visible = tsmiDiagram.Available;
        }

        /// <summary>
        /// Every call must be paired with EndWait, normally in a finally block, or the wait cursor
        /// stays on.
        /// </summary>
        internal void BeginWait()
        {
            // For example, an outer call takes the counter from 0 to 1 and turns the cursor on. A
            // nested call goes to 2 and its EndWait back to 1, with no cursor change, and only the
            // outer EndWait reaches 0 and turns it off.
            beginWaitCounter++;
            if (beginWaitCounter == 1)
                UseWaitCursor = true;
        }

        /// <summary>
        /// Internal like BeginWait, so other code in the assembly can join the same counter and
        /// wait cursor.
        /// </summary>
        internal void EndWait()
        {
            // An unmatched EndWait at depth zero is ignored, so the counter never goes negative.
            if (beginWaitCounter > 0)
            {
                beginWaitCounter--;
                if (beginWaitCounter == 0)
                    UseWaitCursor = false;
            }
        }

        #region Override Members

        /// <summary>
        /// commands is null when Initialize never ran, as in design mode, hence the null check
        /// before disposing it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components holds the designer-created components built with it, such as
                // cmsWindow, so disposing it releases them as well.
                if (components != null)
                    components.Dispose();
                if (commands != null)
                    commands.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Event Handlers

        private void tsmiFileExit_Click(object sender, EventArgs e)
        {
            // Application.Exit raises FormClosing on the open forms, so formIDE_FormClosing still
            // saves the layout on this path.
            System.Windows.Forms.Application.Exit();
        }

        /// <summary>
        /// Follows the same pattern as New and Open: EnsureSaved comes first, and a false result
        /// leaves the current model as it is.
        /// </summary>
        private void tsmiFileClose_Click(object sender, EventArgs e)
        {
            if (EnsureSaved())
            {
                IDE.Close();
                // Refreshed at once, so Save, Save As and the Model menu turn off without waiting
                // for idle.
                UpdateCommands();
            }
        }

        /// <summary>
        /// InitializeComponent binds this to both the menu item and the tsbFileNew button.
        /// </summary>
        private void tsmiFileNew_Click(object sender, EventArgs e)
        {
            if (!EnsureSaved())
                return;
            IDE.New();
            UpdateCommands();
        }

        /// <summary>
        /// Also the click target of tsbFileOpen, so both prompt to save before showing the dialog.
        /// </summary>
        private void tsmiFileOpen_Click(object sender, EventArgs e)
        {
            if (!EnsureSaved())
                return;
            // An empty or blank name means the dialog was cancelled. The File.Exists test also
            // covers a file removed between choosing it and opening it.
            string fileName = Dialogs.OpenModelFileDialog();
            if (fileName.Trim() == string.Empty || !File.Exists(fileName))
                return;
            OpenFile(fileName);
        }

        /// <summary>
        /// Also the click target of tsbFileSave. Ctrl+S reaches it through the menu item's
        /// shortcut.
        /// </summary>
        private void tsmiFileSave_Click(object sender, EventArgs e)
        {
            Save(false);
            UpdateCommands();
        }

        /// <summary>
        /// Save(true) always shows the dialog, even for a model that already has a file name.
        /// </summary>
        private void tsmiFileSaveAs_Click(object sender, EventArgs e)
        {
            Save(true);
            UpdateCommands();
        }

        /// <summary>
        /// Routes the File and Edit commands to whatever has focus. Nothing active means no target.
        /// A tabbed document's Tag is its IDEDocument, which serves both roles. A tool window's
        /// first child control serves them if it implements the interfaces; otherwise the result is
        /// null.
        /// </summary>
        private void sandDockManager1_DockControlActivated(object sender, DockControlEventArgs e)
        {
            // The as cast leaves this null for a tabbed document, which turns off the per-window
            // Window commands while a document has focus.
            ActiveDockableWindow = e.DockControl as DockableWindow;
            if (e.DockControl == null)
            {
                IDE.FileCommands = null;
                IDE.EditCommands = null;
            }
            else if (e.DockControl is TabbedDocument)
            {
                // The same IDEDocument object fills both slots, since IDEDocument serves as both
                // the File and the Edit target.
                IDE.FileCommands = e.DockControl.Tag as IDEDocument;
                IDE.EditCommands = e.DockControl.Tag as IDEDocument;
            }
            else
            {
                // Controls[0] is the tool control the designer placed in each window, for example
                // propertiesWindow1 in dwPropertiesWindow or findElement1 in dwFindElementResults.
                IDE.FileCommands = e.DockControl.Controls[0] as IFileCommands;
                IDE.EditCommands = e.DockControl.Controls[0] as IEditCommands;
            }
        }

        /// <summary>
        /// Order matters. The layout is restored before any model is opened, and the splash closes
        /// before the open can show dialogs. A command-line path takes priority. When a path is
        /// given but missing, the most recent file is not tried either.
        /// </summary>
        private void formIDE_Load(object sender, EventArgs e)
        {
            RestoreEnvironmentSettings();
            // Hooked after the layout is restored and before any model opens, so updates raised
            // while the first model loads reach the status icons.
            IDE.ErrorList.Updated += new EventHandler(ErrorListUpdatedHandler);
            SplashForm.Default.Close();
            // Only the first argument is considered; any further arguments are ignored.
            if (IDE.Args.Length > 0)
            {
                if (File.Exists(IDE.Args[0]))
                    OpenFile(IDE.Args[0]);
            }
            else if (IDE.RecentFiles.Count > 0)
            {
                // A vanished recent file is skipped silently here. The File menu's recent list
                // handles the same case differently, by removing the entry.
                string fileName = IDE.RecentFiles.GetFileNames()[0];
                if (File.Exists(fileName))
                    OpenFile(fileName);
            }
        }

        /// <summary>
        /// The overview follows the active document's first child control. For a document whose
        /// control is not a ModelingSurface, the overview gets null and shows nothing.
        /// </summary>
        private void sandDockManager1_ActiveTabbedDocumentChanged(object sender, EventArgs e)
        {
            // With no active document the overview's Surface is cleared, so it no longer refers to
            // the previous document's surface.
            if (IDE.DocumentManager.ActiveDocument == null)
                diagramOverview1.Surface = null;
            else
                diagramOverview1.Surface = IDE.DocumentManager.ActiveDocument.Controls[0] as ModelingSurface;
        }

        /// <summary>
        /// Only the environment layout is saved here. Model changes are not prompted for on
        /// closing.
        /// </summary>
        private void formIDE_FormClosing(object sender,
            System.Windows.Forms.FormClosingEventArgs e)
        {
            // e is never consulted, so closing is never cancelled here, and the layout is written
            // on every close.
            IDE.Save(this, sandDockManager1);
        }

        /// <summary>
        /// The Floating, Dockable, Auto Hide and Hide context menu is offered only for tool
        /// windows, never for tabbed documents.
        /// </summary>
        private void sandDockManager1_ShowControlContextMenu(object sender, ShowControlContextMenuEventArgs e)
        {
            // cmsWindow's items are the second items registered under Window.Floating,
            // Window.Dockable, Window.AutoHide and Window.Hide, so they share their state and
            // actions with the Window menu.
            if (e.DockControl is DockableWindow)
                cmsWindow.Show(e.DockControl, e.Position);
        }
        #endregion

        private void RegisterEditCommands()
        {
            // Undo and Redo each pair a menu item with a toolbar button under one name. Delete,
            // Select All and Find Element have menu items only.
            commands.Add("Edit.Delete", new ToolStripItem[] {
                this.tsmiEditDelete,
                });
            commands.Add("Edit.FindElement", new ToolStripItem[] {
                this.tsmiEditFindElement,
                });
            commands.Add("Edit.Redo", new ToolStripItem[] {
                this.tsmiEditRedo,
                this.tsbEditRedo,
                });
            commands.Add("Edit.SelectAll", new ToolStripItem[] {
                this.tsmiEditSelectAll,
                });
            commands.Add("Edit.Undo", new ToolStripItem[] {
                this.tsmiEditUndo,
                this.tsbEditUndo,
                });
            // EditCommandsUpdate sets Enabled for all five names registered above on each update
            // pass.
            commands.Update += new CommandManagerEventHandler(EditCommandsUpdate);
            commands.CommandExecuting += new CommandCancelEventHandler(EditCommandExecutingHandler);
        }

        /// <summary>
        /// Delete and Select All depend on the focused target. Undo, Redo and Find depend only on
        /// the model, so they stay available whichever window has focus.
        /// </summary>
        private void EditCommandsUpdate(object sender, EventArgs arguments)
        {
            // Read once into a local, so every check in this pass sees the same target even if
            // focus changes meanwhile.
            IEditCommands editCommands = IDE.EditCommands;
            bool isEditable = editCommands != null;
            bool canRedo = IDE.Model != null && IDE.Model.UndoEngine.CanRedo;
            bool canUndo = IDE.Model != null && IDE.Model.UndoEngine.CanUndo;
            // isEditable short-circuits before CanDelete, so a null target is never dereferenced.
            // Select All follows the same rule with CanSelectAll.
            commands["Edit.Delete"].Enabled = isEditable && editCommands.CanDelete;
            commands["Edit.FindElement"].Enabled = IDE.Model != null;
            commands["Edit.Redo"].Enabled = canRedo;
            commands["Edit.SelectAll"].Enabled = isEditable && editCommands.CanSelectAll;
            commands["Edit.Undo"].Enabled = canUndo;
        }

        /// <summary>
        /// Delete and Select All use IDE.EditCommands without a null check. They rely on
        /// EditCommandsUpdate having disabled them when there is no target.
        /// </summary>
        private void EditCommandExecutingHandler(CommandManager sender, CommandCancelEventArgs e)
        {
            if (!e.Command.Name.StartsWith("Edit."))
                return;
            IEditCommands editCommands = IDE.EditCommands;
            if (e.Command.Name == "Edit.Delete")
            {
                editCommands.Delete();
            }
            else if (e.Command.Name == "Edit.FindElement")
            {
                // Opens the results window first and then moves focus into its search box, so the
                // user can type at once.
                dwFindElementResults.Open();
                findElement1.FocusSearchText();
            }
            else if (e.Command.Name == "Edit.Redo")
            {
                // Undo and Redo can replay many changes, so they run under the wait cursor.
                // EndWait is in finally, so an exception from the engine cannot leave the cursor
                // stuck.
                BeginWait();
                try
                {
                    IDE.Model.UndoEngine.Redo();
                }
                finally
                {
                    EndWait();
                }
            }
            else if (e.Command.Name == "Edit.SelectAll")
            {
                editCommands.SelectAll();
            }
            else if (e.Command.Name == "Edit.Undo")
            {
                BeginWait();
                try
                {
                    IDE.Model.UndoEngine.Undo();
                }
                finally
                {
                    EndWait();
                }
            }
        }

        /// <summary>
        /// No Update handler is registered for this group, so nothing in this form changes the View
        /// items' states.
        /// </summary>
        private void RegisterViewCommands()
        {
            commands.Add("View.DiagramOverview", new ToolStripItem[] {
                this.tsmiViewDiagramOverview,
                this.tsbViewDiagramOverview,
                });
            commands.Add("View.ErrorList", new ToolStripItem[] {
                this.tsmiViewErrorList,
                this.tsbViewErrorList,
                });
            commands.Add("View.FindElementResults", new ToolStripItem[] {
                this.tsmiViewFindResults,
                });
            commands.Add("View.ModelView", new ToolStripItem[] {
                this.tsmiViewModelView,
                this.tsbViewModelView,
                });
            commands.Add("View.PropertiesWindow", new ToolStripItem[] {
                this.tsmiViewPropertiesWindow,
                this.tsbViewPropertiesWindow,
                });
            commands.CommandExecuting += new CommandCancelEventHandler(ViewCommandExecutingHandler);
        }

        /// <summary>
        /// Opening an already open window is expected to bring it forward. Focus goes to the hosted
        /// tool control, so keyboard input lands there at once.
        /// </summary>
        private void ViewCommandExecutingHandler(CommandManager sender, CommandCancelEventArgs e)
        {
            if (!e.Command.Name.StartsWith("View."))
                return;
            // Stays null for any View. name not listed below, and then the command does nothing.
            DockableWindow window = null;
            if (e.Command.Name == "View.DiagramOverview")
                window = dwDiagramOverview;
            else if (e.Command.Name == "View.FindElementResults")
                window = dwFindElementResults;
            else if (e.Command.Name == "View.ErrorList")
                window = dwErrorList;
            else if (e.Command.Name == "View.ModelView")
                window = dwModelView;
            else if (e.Command.Name == "View.PropertiesWindow")
                window = dwPropertiesWindow;
            if (window != null)
            {
                window.Open();
                // Each window's first child is the tool the designer placed in it, for example
                // errorList1 in dwErrorList, so focus lands inside the tool rather than on its
                // frame.
                window.Controls[0].Focus();
            }
        }

        private void RegisterDiagramCommands()
        {
            // Three-part names such as Diagram.Layout.DoLayout belong to submenu items.
            // Diagram.Layout and Diagram.Zoom stand for the submenu headers: the update handler
            // only sets their Available, and the executing handler has no branch for them.
            commands.Add("Diagram.AddClass", new ToolStripItem[] {
                this.tsmiDiagramAddClass,
                });
            commands.Add("Diagram.AddComment", new ToolStripItem[] {
                this.tsmiDiagramAddComment,
                });
            commands.Add("Diagram.AddProperty", new ToolStripItem[] {
                this.tsmiDiagramAddProperty,
                });
            commands.Add("Diagram.Collapse", new ToolStripItem[] {
                this.tsmiDiagramCollapse,
                });
            commands.Add("Diagram.DeleteFromView", new ToolStripItem[] {
                this.tsmiDiagramDeleteFromView,
                });
            commands.Add("Diagram.Expand", new ToolStripItem[] {
                this.tsmiDiagramExpand,
                });
            commands.Add("Diagram.ExportToImage", new ToolStripItem[] {
                this.tsmiDiagramExportToImage,
                });
            commands.Add("Diagram.Layout", new ToolStripItem[] {
                this.tsmiDiagramLayout,
                });
            // Do Layout and the four zoom commands each pair a menu item with a tsDiagram button,
            // so the toolbar follows the same states.
            commands.Add("Diagram.Layout.DoLayout", new ToolStripItem[] {
                this.tsmiDiagramDoLayout,
                this.tsbDiagramDoLayout,
                });
            commands.Add("Diagram.Layout.OptimizeSizes", new ToolStripItem[] {
                this.tsmiDiagramOptimizeSizes,
                });
            commands.Add("Diagram.Layout.RerouteLinks", new ToolStripItem[] {
                this.tsmiDiagramRerouteLinks,
                });
            commands.Add("Diagram.OptimizeSize", new ToolStripItem[] {
                this.tsmiDiagramOptimizeSize,
                });
            commands.Add("Diagram.Rename", new ToolStripItem[] {
                this.tsmiDiagramRename,
                });
            commands.Add("Diagram.RerouteLink", new ToolStripItem[] {
                this.tsmiDiagramRerouteLink,
                });
            commands.Add("Diagram.SelectOnModelView", new ToolStripItem[] {
                this.tsmiDiagramSelectOnModelView,
                });
            commands.Add("Diagram.Zoom", new ToolStripItem[] {
                this.tsmiDiagramZoom,
                });
            commands.Add("Diagram.Zoom.ActualSize", new ToolStripItem[] {
                this.tsmiDiagramActualSize,
                this.tsbDiagramActualSize,
                });
            commands.Add("Diagram.Zoom.FitToWindow", new ToolStripItem[] {
                this.tsmiDiagramFitToWindow,
                this.tsbDiagramFitToWindow,
                });
            commands.Add("Diagram.Zoom.ZoomIn", new ToolStripItem[] {
                this.tsmiDiagramZoomIn,
                this.tsbDiagramZoomIn,
                });
            commands.Add("Diagram.Zoom.ZoomOut", new ToolStripItem[] {
                this.tsmiDiagramZoomOut,
                this.tsbDiagramZoomOut,
                });
            commands.Update += new CommandManagerEventHandler(DiagramCommandsUpdate);
            commands.CommandExecuting += new CommandCancelEventHandler(DiagramCommandExecutingHandler);
        }

        /// <summary>
        /// Used after a new element has been added to the model. When the element has a shape type
        /// and its node shape is found on the diagram, the shape is moved to the last context-menu
        /// point. Editing starts either way.
        /// </summary>
        private void AddElementToDiagram(ModelElement element)
        {
            // Precondition: the active document is a DiagramDocument. Callers reach this only
            // through Diagram commands, which show only while IDE.Diagram is set.
            DiagramDocument document = IDE.DocumentManager.ActiveDocument as DiagramDocument;
            if (element.ShapeType != null)
            {
                // FindShape may return a shape that is not a NodeShape. The as cast then yields
                // null and the position is left unchanged.
                NodeShape shape = document.Diagram.FindShape(element) as NodeShape;
                if (shape != null)
                {
                    // LastPopupPoint is read through the type, so it is shared by every
                    // DiagramDocument. For example, if it holds (120, 80), the new shape's
                    // top-left corner moves to Left 120, Top 80.
                    shape.Left = DiagramDocument.LastPopupPoint.X;
                    shape.Top = DiagramDocument.LastPopupPoint.Y;
                }
            }
            // Unlike Diagram.Rename, which passes null to edit the current selection, the new
            // element is passed explicitly here.
            document.BeginEdit(element);
        }

        /// <summary>
        /// When the current diagram is not a ClassDiagram, the diagram command states are left
        /// unchanged. With no selected element, the diagram-level commands show. With an element
        /// selected, the element-level ones show.
        /// </summary>
        private void DiagramCommandsUpdate(object sender, EventArgs e)
        {
            ClassDiagram diagram = IDE.Diagram as ClassDiagram;
            if (diagram == null)
                return;
            // hasElement splits the items into two sets. For example, with one class node
            // selected, hasElement and isNode are true, so Add Class, Export, Layout and Zoom
            // hide, Rename and Select on Model View show, and Reroute Link stays hidden.
            bool hasElement = diagram.SelectedElement != null;
            bool isNode = diagram.SelectedShape is NodeShape;
            bool isLink = diagram.SelectedShape is LinkShape;
            commands["Diagram.AddClass"].Available = !hasElement;
            commands["Diagram.AddComment"].Available = !hasElement;
            // CanParent asks whether the selected element can own a PropertyElement, so Add
            // Property shows only for an element that accepts properties.
            commands["Diagram.AddProperty"].Available = hasElement && diagram.SelectedElement.CanParent(typeof(PropertyElement));
            commands["Diagram.Collapse"].Available = isNode && diagram.SelectedShape.AllowCollapseExpand;
            // Shown only when exactly one shape is selected and it is a shortcut.
            commands["Diagram.DeleteFromView"].Available = diagram.SelectedShapes.Count == 1 && diagram.SelectedShape.IsShortcut;
            commands["Diagram.Expand"].Available = isNode && diagram.SelectedShape.AllowCollapseExpand;
            commands["Diagram.ExportToImage"].Available = !hasElement;
            commands["Diagram.Layout"].Available = !hasElement;
            // The Layout sub-items are only updated while the Layout menu is available; otherwise
            // they keep their previous Enabled state.
            if (!hasElement)
            {
                // All three layout actions need at least one shape on the diagram, so an empty
                // diagram leaves them disabled.
                commands["Diagram.Layout.DoLayout"].Enabled = diagram.HasShapes;
                commands["Diagram.Layout.OptimizeSizes"].Enabled = diagram.HasShapes;
                commands["Diagram.Layout.RerouteLinks"].Enabled = diagram.HasShapes;
            }
            commands["Diagram.OptimizeSize"].Available = isNode && diagram.SelectedShape.AllowOptimizeSize;
            // SelectedElements counts elements and SelectedShapes counts shapes. Rename and Select
            // on Model View go by the element count, while Delete from View goes by the shape
            // count.
            commands["Diagram.Rename"].Available = diagram.SelectedElements.Count == 1 && isNode;
            commands["Diagram.RerouteLink"].Available = isLink;
            commands["Diagram.SelectOnModelView"].Available = diagram.SelectedElements.Count == 1 && !isLink;
            // Collapse is enabled only while some counted shape is expanded, and Expand only while
            // some is collapsed.
            if (isNode)
            {
                // For example, counts of 1 and 0 enable Collapse and disable Expand. When isNode
                // is false both items are hidden above, so their Enabled values are left as they
                // were.
                commands["Diagram.Collapse"].Enabled = diagram.GetExpandedShapeCount(true) > 0;
                commands["Diagram.Expand"].Enabled = diagram.GetCollapsedShapeCount(true) > 0;
            }
            if (isLink)
                commands["Diagram.RerouteLink"].Enabled = !(diagram.SelectedShape as LinkShape).IsRouted;
            commands["Diagram.Zoom"].Available = !hasElement;
            if (!hasElement)
            {
                // 100 is the actual-size zoom, matching Diagram.Zoom.ActualSize below, so the
                // command is disabled when the diagram is already at 100.
                commands["Diagram.Zoom.ActualSize"].Enabled = (diagram.Zoom != 100);
                // The zoom limits are decided by the diagram through CanZoomIn and CanZoomOut, not
                // in this form.
                commands["Diagram.Zoom.ZoomIn"].Enabled = diagram.CanZoomIn;
                commands["Diagram.Zoom.ZoomOut"].Enabled = diagram.CanZoomOut;
            }
        }

        /// <summary>
        /// diagram is null when the current diagram is not a ClassDiagram. The branches that use it
        /// rely on the update handler having hidden the Diagram menu in that case.
        /// </summary>
        private void DiagramCommandExecutingHandler(CommandManager sender, CommandCancelEventArgs e)
        {
            if (!e.Command.Name.StartsWith("Diagram."))
                return;
            ClassDiagram diagram = IDE.Diagram as ClassDiagram;
            if (e.Command.Name == "Diagram.AddClass")
            {
                // The new element goes into the namespace that owns the diagram, then
                // AddElementToDiagram places it and starts editing.
                AddElementToDiagram(IDE.Model.AddNewClass(diagram.Owner as NamespaceElement));
            }
            else if (e.Command.Name == "Diagram.AddComment")
            {
                AddElementToDiagram(IDE.Model.AddNewComment(diagram.Owner as NamespaceElement));
            }
            else if (e.Command.Name == "Diagram.AddProperty")
            {
                // The owner here is the selected element, cast to ClassElement, not the diagram's
                // namespace. DiagramCommandsUpdate shows Add Property only when that element can
                // parent a property.
                AddElementToDiagram(IDE.Model.AddNewProperty(diagram.SelectedElement as ClassElement));
            }
            else if (e.Command.Name == "Diagram.Collapse")
            {
                (IDE.DocumentManager.ActiveDocument as DiagramDocument).CollapseSelectedShapes();
            }
            else if (e.Command.Name == "Diagram.DeleteFromView")
            {
                DoDiagramDeleteFromViewCommand(diagram);
            }
            else if (e.Command.Name == "Diagram.Expand")
            {
                (IDE.DocumentManager.ActiveDocument as DiagramDocument).ExpandSelectedShapes();
            }
            else if (e.Command.Name == "Diagram.ExportToImage")
            {
                DoDiagramExportToImageCommand();
            }
            else if (e.Command.Name == "Diagram.Layout.DoLayout")
            {
                DoDiagramLayoutDoLayoutCommand(diagram);
            }
            else if (e.Command.Name == "Diagram.Layout.OptimizeSizes")
            {
                DoDiagramLayoutOptimizeSizesCommand(diagram);
            }
            else if (e.Command.Name == "Diagram.Layout.RerouteLinks")
            {
                DoDiagramLayoutRerouteLinksCommand(diagram);
            }
            else if (e.Command.Name == "Diagram.OptimizeSize")
            {
                DoDiagramOptimizeSizeCommand(diagram);
            }
            else if (e.Command.Name == "Diagram.Rename")
            {
                // As the diagram's context menu does: a null element edits the selection in place.
                (IDE.DocumentManager.ActiveDocument as DiagramDocument).BeginEdit(null);
            }
            else if (e.Command.Name == "Diagram.RerouteLink")
            {
                DoDiagramRerouteLinkCommand(diagram);
            }
            else if (e.Command.Name == "Diagram.SelectOnModelView")
            {
                DoDiagramSelectOnModelViewCommand(diagram);
            }
            else if (e.Command.Name == "Diagram.Zoom.ActualSize")
            {
                diagram.Zoom = 100;
            }
            else if (e.Command.Name == "Diagram.Zoom.FitToWindow")
            {
                (IDE.DocumentManager.ActiveDocument as DiagramDocument).FitToWindow();
            }
            else if (e.Command.Name == "Diagram.Zoom.ZoomIn")
            {
                diagram.ZoomIn();
            }
            else if (e.Command.Name == "Diagram.Zoom.ZoomOut")
            {
                diagram.ZoomOut();
            }
        }

        /// <summary>
        /// Answering No cancels. Removal runs in one named undo scope, and EndUndoScope is in
        /// finally so the scope stays balanced even if removal throws.
        /// </summary>
        private void DoDiagramDeleteFromViewCommand(Diagram diagram)
        {
            // The question formats SelectedElement itself, which goes through its ToString, while
            // the undo scope below uses its Name property. The two texts can therefore differ.
            if (Dialogs.RequestConfirmation(string.Format("Delete '{0}' from view?",
                diagram.SelectedElement
                )) == DialogResult.No)
                return;
            IDE.Model.UndoEngine.BeginUndoScope(
                string.Format("Delete '{0}' from View", 
                diagram.SelectedElement.Name
                ));
            try
            {
                // RemoveElement is given the selected element, not the selected shape.
                diagram.RemoveElement(diagram.SelectedElement);
            }
            finally
            {
                IDE.Model.UndoEngine.EndUndoScope();
            }
        }

        /// <summary>
        /// Wraps the whole layout in one undo scope, so a single Undo reverts every moved shape.
        /// </summary>
        private void DoDiagramLayoutDoLayoutCommand(Diagram diagram)
        {
            // The scope name is what DropDownOpeningHandler shows, so after undoing this action
            // the Edit menu reads "Redo Layout".
            IDE.Model.UndoEngine.BeginUndoScope("Layout");
            try
            {
                diagram.Layout();
            }
            finally
            {
                IDE.Model.UndoEngine.EndUndoScope();
            }
        }

        /// <summary>
        /// The using block disposes the modal dialog once it closes. Its DialogResult is not
        /// examined here.
        /// </summary>
        private void DoDiagramExportToImageCommand()
        {
            using (ExportDiagramForm dialog = new ExportDiagramForm())
                dialog.ShowDialog();
        }

        /// <summary>
        /// Same undo-scope pattern as DoDiagramLayoutDoLayoutCommand, with "Optimize Sizes" as the
        /// step name in the Edit menu captions.
        /// </summary>
        private void DoDiagramLayoutOptimizeSizesCommand(Diagram diagram)
        {
            IDE.Model.UndoEngine.BeginUndoScope("Optimize Sizes");
            try
            {
                diagram.OptimizeSizes();
            }
            finally
            {
                IDE.Model.UndoEngine.EndUndoScope();
            }
        }

        /// <summary>
        /// Same pattern again, recorded as "Reroute Links". Compare DoDiagramRerouteLinkCommand,
        /// which reroutes only the selected links.
        /// </summary>
        private void DoDiagramLayoutRerouteLinksCommand(Diagram diagram)
        {
            IDE.Model.UndoEngine.BeginUndoScope("Reroute Links");
            try
            {
                diagram.RerouteLinks();
            }
            finally
            {
                IDE.Model.UndoEngine.EndUndoScope();
            }
        }

        /// <summary>
        /// Non-node shapes in the selection are skipped. All resized nodes share one undo scope, so
        /// one Undo restores them all.
        /// </summary>
        private void DoDiagramOptimizeSizeCommand(Diagram diagram)
        {
            IDE.Model.UndoEngine.BeginUndoScope("Optimize Size");
            try
            {
                foreach (Shape shape in diagram.SelectedShapes)
                {
                    NodeShape nodeShape = shape as NodeShape;
                    if (nodeShape != null)
                        nodeShape.OptimizeSize();
                }
            }
            finally
            {
                IDE.Model.UndoEngine.EndUndoScope();
            }
        }

        /// <summary>
        /// Non-link shapes are skipped. All rerouted links share one undo scope, so one Undo
        /// restores them all.
        /// </summary>
        private void DoDiagramRerouteLinkCommand(Diagram diagram)
        {
            IDE.Model.UndoEngine.BeginUndoScope("Reroute Link");
            try
            {
                foreach (Shape shape in diagram.SelectedShapes)
                {
                    LinkShape linkShape = shape as LinkShape;
                    if (linkShape != null)
                        linkShape.Reroute();
                }
            }
            finally
            {
                IDE.Model.UndoEngine.EndUndoScope();
            }
        }

        /// <summary>
        /// Selects the element first, then runs View.ModelView so the model view is opened and
        /// focused with that element already selected.
        /// </summary>
        private void DoDiagramSelectOnModelViewCommand(Diagram diagram)
        {
            IDE.ModelView.Select(diagram.SelectedElement);
            // Going through the command table reuses ViewCommandExecutingHandler's open-and-focus
            // steps instead of repeating them here.
            commands["View.ModelView"].Execute();
        }

        private void RegisterHelpCommands()
        {
            commands.Add("Help.About", new ToolStripItem[] {
                this.tsmiHelpAbout,
                });
            commands.CommandExecuting += new CommandCancelEventHandler(HelpCommandExecutingHandler);
        }

        private void HelpCommandExecutingHandler(CommandManager sender, CommandCancelEventArgs e)
        {
            if (!e.Command.Name.StartsWith("Help."))
                return;
            if (e.Command.Name == "Help.About")
            {
                // AboutForm.Default is a shared instance, shown modally, so the main window waits
                // until it closes.
                AboutForm.Default.ShowDialog();
            }
        }

        private void RegisterModelCommands()
        {
            commands.Add("Model.AddAssembly", new ToolStripItem[] {
                this.tsmiModelAddAssembly,
                this.tsbModelAddAssembly,
                });
            commands.Add("Model.Refresh", new ToolStripItem[] {
                this.tsmiModelRefresh,
                });
            commands.CommandExecuting += new CommandCancelEventHandler(ModelCommandExecutingHandler);
        }

        /// <summary>
        /// Without a model, every Model command is ignored, even before the prefix check. An empty
        /// name from the dialog means cancelled.
        /// </summary>
        private void ModelCommandExecutingHandler(CommandManager sender, CommandCancelEventArgs e)
        {
            if (IDE.Model == null)
                return;
            if (!e.Command.Name.StartsWith("Model."))
                return;
            if (e.Command.Name == "Model.AddAssembly")
            {
                string fileName = Dialogs.OpenComponentFileDialog(IDE.Model);
                if (!string.IsNullOrEmpty(fileName))
                    IDE.Model.AddNewAssembly(fileName);
            }
            else if (e.Command.Name == "Model.Refresh")
            {
                IDE.Model.Refresh();
            }
        }

        private void RegisterFileCommands()
        {
            // New, Open, Close, Save and Save As are not registered here. They use Click handlers
            // set in InitializeComponent, and UpdateCommands sets their Enabled state.
            commands.Add("File.PageSetup", new ToolStripItem[] {
                this.tsmiFilePageSetup,
                });
            commands.Add("File.Print", new ToolStripItem[] {
                this.tsmiFilePrint,
                });
            commands.Add("File.RecentFiles", new ToolStripItem[] {
                this.tsmiFileRecentFiles,
                });
            commands.Update += new CommandManagerEventHandler(FileCommandsUpdate);
            commands.CommandExecuting += new CommandCancelEventHandler(FileCommandExecutingHandler);
            // MenuActivate fires when the user activates the menu strip by mouse or keyboard,
            // before any drop-down opens, so the recent list is rebuilt by then.
            menuStrip1.MenuActivate += new EventHandler(PrepareFileMenuHandler);
        }

        /// <summary>
        /// Page Setup needs page settings from the focused target, and Print needs its CanPrint.
        /// Recent Files is enabled only when the list has entries.
        /// </summary>
        private void FileCommandsUpdate(object sender, EventArgs e)
        {
            IFileCommands fileCommands = IDE.FileCommands;
            bool haveCommands = fileCommands != null;
            // Page Setup needs a non-null PageSettings object, because DoFilePageSetupCommand
            // hands it straight to the dialog.
            commands["File.PageSetup"].Enabled = haveCommands && fileCommands.PageSettings != null;
            commands["File.Print"].Enabled = haveCommands && fileCommands.CanPrint;
            commands["File.RecentFiles"].Enabled = IDE.RecentFiles.Count > 0;
        }

        private void FileCommandExecutingHandler(CommandManager sender, CommandCancelEventArgs e)
        {
            if (!e.Command.Name.StartsWith("File."))
                return;
            // Print is called without a null check. It relies on FileCommandsUpdate having
            // disabled Print when there is no target.
            IFileCommands fileCommands = IDE.FileCommands;
            if (e.Command.Name == "File.PageSetup")
            {
                // Unlike Print, Page Setup rereads IDE.FileCommands and checks it for null itself.
                DoFilePageSetupCommand();
            }
            else if (e.Command.Name == "File.Print")
            {
                fileCommands.Print();
            }
        }

        /// <summary>
        /// The dialog edits the target's PageSettings object directly, so changes apply to it
        /// without copying back.
        /// </summary>
        private void DoFilePageSetupCommand()
        {
            IFileCommands fileCommands = IDE.FileCommands;
            if (fileCommands != null)
            {
                // The dialog edits the target's own PageSettings object, and a fresh object is
                // assigned before each showing, so no settings carry over from the previous
                // target.
                pageSetupDialog1.PageSettings = fileCommands.PageSettings;
                pageSetupDialog1.ShowDialog();
            }
        }

        /// <summary>
        /// Tag holds the full path set in PrepareFileMenuHandler. A path that no longer exists is
        /// removed from the recent list instead of being opened.
        /// </summary>
        private void OpenRecentProjectHandler(object sender, EventArgs e)
        {
            string fileName = (sender as ToolStripItem).Tag.ToString();
            if (!File.Exists(fileName))
            {
                Dialogs.RemoveFromRecentList(fileName);
                return;
            }
            OpenFile(fileName);
        }

        /// <summary>
        /// The list is rebuilt on every menu activation, so it always reflects the current recent
        /// files. Numbering starts at 1 with "&amp;", so the second entry reads "&amp;2 path" and
        /// Alt+2 opens it.
        /// </summary>
        private void PrepareFileMenuHandler(object sender, EventArgs e)
        {
            // Clearing first keeps entries from piling up, since this runs on every activation.
            tsmiFileRecentFiles.DropDownItems.Clear();
            int index = 1;
            ToolStripMenuItem item;
            foreach (string fileName in IDE.RecentFiles.GetFileNames())
            {
                item = new ToolStripMenuItem(string.Format("&{0} {1}", index, fileName));
                // The full path goes into Tag, separate from the numbered caption, so
                // OpenRecentProjectHandler gets the path without parsing the text.
                item.Tag = fileName;
                item.Click += new EventHandler(OpenRecentProjectHandler);
                tsmiFileRecentFiles.DropDownItems.Add(item);
                index += 1;
            }
        }

        private void RegisterWindowCommands()
        {
            // The items ending in 2 belong to cmsWindow, so the tool-window context menu and the
            // Window menu share one command each.
            commands.Add("Window.AutoHide", new ToolStripItem[] {
                this.tsmiWindowAutoHide,
                this.tsmiWindowAutoHide2,
                });
            commands.Add("Window.AutoHideAll", new ToolStripItem[] {
                this.tsmiWindowAutoHideAll,
                });
            commands.Add("Window.CloseAllDocuments", new ToolStripItem[] {
                this.tsmiWindowCloseAllDocuments,
                });
            commands.Add("Window.Dockable", new ToolStripItem[] {
                this.tsmiWindowDockable,
                this.tsmiWindowDockable2,
                });
            commands.Add("Window.Floating", new ToolStripItem[] {
                this.tsmiWindowFloating,
                this.tsmiWindowFloating2,
                });
            commands.Add("Window.Hide", new ToolStripItem[] {
                this.tsmiWindowHide,
                this.tsmiWindowHide2,
                });
            commands.Add("Window.ResetWindowLayout", new ToolStripItem[] {
                this.tsmiWindowResetWindowLayout,
                });
            // Update and CommandExecuting are separate events, so hooking them in this order
            // rather than the reverse makes no difference.
            commands.CommandExecuting += new CommandCancelEventHandler(WindowCommandExecutingHandler);
            commands.Update += new CommandManagerEventHandler(WindowCommandsUpdateHandler);
        }

        /// <summary>
        /// Every command except Auto Hide All, Close All Documents and Reset Window Layout acts on
        /// the active tool window. They rely on WindowCommandsUpdateHandler having disabled them
        /// when none is docked or floating.
        /// </summary>
        private void WindowCommandExecutingHandler(CommandManager sender, CommandCancelEventArgs e)
        {
            if (!e.Command.Name.StartsWith("Window."))
                return;
            // Auto Hide sets Collapsed on the active tool window, Hide closes it so only a View
            // command brings it back, and Close All Documents acts on tabbed documents rather than
            // tool windows.
            if (e.Command.Name == "Window.AutoHide")
                ActiveDockableWindow.Collapsed = true;
            else if (e.Command.Name == "Window.AutoHideAll")
                DoWindowAutoHideAllCommand();
            else if (e.Command.Name == "Window.CloseAllDocuments")
                IDE.DocumentManager.CloseAll();
            else if (e.Command.Name == "Window.Dockable")
                DoWindowDockableCommand();
            else if (e.Command.Name == "Window.Floating")
                DoWindowFloatingCommand();
            else if (e.Command.Name == "Window.Hide")
                activeDockableWindow.Close();
            else if (e.Command.Name == "Window.ResetWindowLayout")
                ResetWindowLayout();
        }

        private void DoWindowAutoHideAllCommand()
        {
            // Collapses every DockableWindow the manager returns, with no IsDocked check. Only the
            // update handler's scan narrows the test to docked, expanded windows.
            foreach (DockControl control in sandDockManager1.GetDockControls())
            {
                DockableWindow window = control as DockableWindow;
                if (window != null)
                    window.Collapsed = true;
            }
        }

        /// <summary>
        /// Allows docking on all four sides again, which undoes the Floating command.
        /// </summary>
        private void DoWindowDockableCommand()
        {
            // This only permits docking again; the window stays where it is until the user drags
            // it somewhere.
            activeDockableWindow.AllowDockBottom = true;
            activeDockableWindow.AllowDockLeft = true;
            activeDockableWindow.AllowDockRight = true;
            activeDockableWindow.AllowDockTop = true;
        }

        /// <summary>
        /// Opens the window floating, then forbids docking on every side so dragging cannot re-dock
        /// it. Dockable reverses this.
        /// </summary>
        private void DoWindowFloatingCommand()
        {
            // Afterwards IsFloating is true and every dock side is false.
            // WindowCommandsUpdateHandler then checks Floating and unchecks Dockable.
            ActiveDockableWindow.OpenFloating();
            ActiveDockableWindow.AllowDockBottom = false;
            ActiveDockableWindow.AllowDockLeft = false;
            ActiveDockableWindow.AllowDockRight = false;
            ActiveDockableWindow.AllowDockTop = false;
        }

        /// <summary>
        /// A window counts as dockable if any one side accepts it.
        /// </summary>
        private bool IsDockableWindow(DockableWindow window)
        {
            // For example, a window allowing only the left side returns true, while one left by
            // the Floating command with all four sides false returns false.
            return window.AllowDockBottom || window.AllowDockLeft || window.AllowDockTop || window.AllowDockRight;
        }

        /// <summary>
        /// Only a docked or floating active tool window enables the per-window commands. Auto Hide
        /// applies only while docked, and Floating and Dockable only while not collapsed. The
        /// Floating check mark means floating with every dock side disallowed.
        /// </summary>
        private void WindowCommandsUpdateHandler(CommandManager sender, EventArgs arguments)
        {
            // False for a tabbed document, because ActiveDockableWindow is then null, and false
            // for a tool window that is neither docked nor floating.
            bool isDockWindow = ActiveDockableWindow != null && (ActiveDockableWindow.IsDocked || 
                activeDockableWindow.IsFloating);
            // Close All Documents depends only on an active document existing, whatever tool
            // window has focus.
            commands["Window.CloseAllDocuments"].Enabled = IDE.DocumentManager.ActiveDocument != null;
            commands["Window.AutoHide"].Enabled = isDockWindow && !ActiveDockableWindow.IsFloating;
            commands["Window.Dockable"].Enabled = isDockWindow && !ActiveDockableWindow.Collapsed;
            commands["Window.Floating"].Enabled = isDockWindow && !ActiveDockableWindow.Collapsed;
            commands["Window.Hide"].Enabled = isDockWindow;
            // For example, a docked and collapsed window gives Auto Hide enabled and checked,
            // Dockable and Floating disabled, and Hide enabled.
            commands["Window.AutoHide"].Checked = isDockWindow && ActiveDockableWindow.Collapsed;
            // For example, an expanded docked window that allows any side shows Dockable checked
            // and Floating unchecked.
            commands["Window.Dockable"].Checked = isDockWindow && IsDockableWindow(ActiveDockableWindow) && !ActiveDockableWindow.Collapsed;
            // Checked only in the state DoWindowFloatingCommand leaves behind. A floating window
            // that still allows some side shows Dockable checked instead.
            commands["Window.Floating"].Checked = isDockWindow && ActiveDockableWindow.IsFloating && !IsDockableWindow(ActiveDockableWindow);
            bool hasDockableWindows = false;
            DockableWindow window;
            // Auto Hide All is offered only while at least one tool window is docked and expanded.
            // The scan stops at the first one found.
            foreach (DockControl control in sandDockManager1.GetDockControls())
            {
                window = control as DockableWindow;
                if (window != null && window.IsDocked && !window.Collapsed)
                {
                    hasDockableWindows = true;
                    break;
                }
            }
            // Set through Available rather than Enabled, so the item disappears from the menu when
            // no window qualifies.
            commands["Window.AutoHideAll"].Available = hasDockableWindows;
        }

        #region Windows Forms Designer generated code

        /// <summary>
        /// Holds the components created with it, such as cmsWindow. Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Set as MainMenuStrip. Initialize attaches DropDownOpeningHandler to its top-level items,
        /// and its MenuActivate event rebuilds the recent-files list.
        /// </summary>
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem tsmiFile;
        private System.Windows.Forms.ToolStripMenuItem tsmiFileNew;
        private System.Windows.Forms.ToolStripMenuItem tsmiFileOpen;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem tsmiFileClose;
        private System.Windows.Forms.ToolStripMenuItem tsmiFileSave;
        private System.Windows.Forms.ToolStripMenuItem tsmiFileSaveAs;
        private System.Windows.Forms.ToolStripMenuItem tsmiFilePageSetup;
        private System.Windows.Forms.ToolStripMenuItem tsmiFilePrint;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        /// <summary>
        /// InitializeComponent gives it no drop-down items. PrepareFileMenuHandler refills it from
        /// IDE.RecentFiles on each menu activation.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem tsmiFileRecentFiles;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem tsmiFileExit;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem tsmiHelp;
        private System.Windows.Forms.ToolStripMenuItem tsmiHelpContents;
        private System.Windows.Forms.ToolStripMenuItem tsmiHelpIndex;
        private System.Windows.Forms.ToolStripMenuItem tsmiHelpAbout;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem tsmiView;
        private System.Windows.Forms.ToolStripMenuItem tsmiViewModelView;
        private System.Windows.Forms.ToolStripMenuItem tsmiViewPropertiesWindow;
        private System.Windows.Forms.ToolStripMenuItem tsmiViewDiagramOverview;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem tsmiViewErrorList;
        private System.Windows.Forms.ToolStripMenuItem tsmiViewFindResults;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripButton tsbFileNew;
        private System.Windows.Forms.ToolStripButton tsbFileSave;
        private System.Windows.Forms.ToolStripButton tsbViewModelView;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripButton tsbViewPropertiesWindow;
        private System.Windows.Forms.ToolStripButton tsbViewDiagramOverview;
        private System.Windows.Forms.ToolStripButton tsbViewErrorList;
        /// <summary>
        /// Hosts every dock window. InitializeComponent wires its activation, active-document and
        /// context-menu events to the handlers above.
        /// </summary>
        private TD.SandDock.SandDockManager sandDockManager1;
        private TD.SandDock.DockableWindow dwPropertiesWindow;
        private TD.SandDock.DockableWindow dwModelView;
        private ModelDesigner.Tools.ModelView modelView1;
        private System.Windows.Forms.ToolStripMenuItem tsmiEdit;
        private System.Windows.Forms.ToolStripMenuItem tsmiEditDelete;
        private System.Windows.Forms.ToolStripButton tsbFileOpen;
        private ModelDesigner.Tools.PropertiesWindow propertiesWindow1;
        private System.Windows.Forms.ToolStripMenuItem tsmiEditUndo;
        private System.Windows.Forms.ToolStripMenuItem tsmiEditRedo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
        private System.Windows.Forms.ToolStripMenuItem tsmiEditSelectAll;
        private System.Windows.Forms.ToolStripButton tsbEditUndo;
        private System.Windows.Forms.ToolStripButton tsbEditRedo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator13;
        private System.Windows.Forms.ToolStripMenuItem tsmiEditFindElement;
        /// <summary>
        /// Its top panel holds menuStrip1, tsMain and tsDiagram, and the constructor turns that
        /// panel's AutoSize off.
        /// </summary>
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private TD.SandDock.DockableWindow dwErrorList;
        private ModelDesigner.Tools.ErrorList errorList1;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagram;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramAddClass;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramAddProperty;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator14;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramZoom;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramZoomIn;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramZoomOut;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramActualSize;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramFitToWindow;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramLayout;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramDoLayout;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator17;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramOptimizeSizes;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramRerouteLinks;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator16;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramSelectOnModelView;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator34;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramCollapse;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramExpand;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramOptimizeSize;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramRerouteLink;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramExportToImage;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator31;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramDeleteFromView;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramRename;
        private System.Windows.Forms.ToolStripMenuItem tsmiDiagramAddComment;
        /// <summary>
        /// One dialog reused for every Page Setup, with PageSettings swapped to the focused
        /// target's object before each showing.
        /// </summary>
        private System.Windows.Forms.PageSetupDialog pageSetupDialog1;
        /// <summary>
        /// The Window top-level menu. Like the other top-level menus, it gets
        /// DropDownOpeningHandler in Initialize.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem windowToolStripMenuItem;
        private TD.SandDock.DockableWindow dwFindElementResults;
        private ModelDesigner.Tools.FindElement findElement1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        /// <summary>
        /// Written only by SetAction, which either shows the given text with a trailing space or
        /// shows "Ready".
        /// </summary>
        private System.Windows.Forms.ToolStripStatusLabel tsslStatus;
        private System.Windows.Forms.ToolStripProgressBar tspbProgress;
        /// <summary>
        /// Shown and hidden by ErrorListUpdatedHandler, as are tsslWarnings and tsslHints. All
        /// three start hidden.
        /// </summary>
        private System.Windows.Forms.ToolStripStatusLabel tsslErrors;
        private System.Windows.Forms.ToolStripStatusLabel tsslWarnings;
        private System.Windows.Forms.ToolStripStatusLabel tsslHints;
        private TD.SandDock.DockableWindow dwDiagramOverview;
        /// <summary>
        /// Its Surface follows the active tabbed document through
        /// sandDockManager1_ActiveTabbedDocumentChanged.
        /// </summary>
        private GalraLio.Karvonite.Modeling.Diagrams.Presentation.DiagramOverview diagramOverview1;
        /// <summary>
        /// Its Visible state is driven by UpdateCommands from the Diagram menu's Available state,
        /// so it shows only while a diagram is current.
        /// </summary>
        private System.Windows.Forms.ToolStrip tsDiagram;
        private System.Windows.Forms.ToolStripButton tsbDiagramDoLayout;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator15;
        private System.Windows.Forms.ToolStripButton tsbDiagramZoomIn;
        private System.Windows.Forms.ToolStripButton tsbDiagramZoomOut;
        private System.Windows.Forms.ToolStripButton tsbDiagramActualSize;
        private System.Windows.Forms.ToolStripButton tsbDiagramFitToWindow;
        private System.Windows.Forms.ToolStripMenuItem tsmiWindowFloating;
        private System.Windows.Forms.ToolStripMenuItem tsmiWindowDockable;
        private System.Windows.Forms.ToolStripMenuItem tsmiWindowAutoHide;
        private System.Windows.Forms.ToolStripMenuItem tsmiWindowHide;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator18;
        private System.Windows.Forms.ToolStripMenuItem tsmiWindowAutoHideAll;
        private System.Windows.Forms.ToolStripMenuItem tsmiWindowCloseAllDocuments;
        private System.Windows.Forms.ToolStripMenuItem tsmiWindowResetWindowLayout;
        private System.Windows.Forms.ToolStripMenuItem tsmiModel;
        private System.Windows.Forms.ToolStripMenuItem tsmiModelAddAssembly;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem tsmiModelRefresh;
        /// <summary>
        /// Created with the components container, so it is disposed with it, and shown only for
        /// tool windows by sandDockManager1_ShowControlContextMenu.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip cmsWindow;
        private System.Windows.Forms.ToolStripMenuItem tsmiWindowFloating2;
        private System.Windows.Forms.ToolStripMenuItem tsmiWindowDockable2;
        private System.Windows.Forms.ToolStripMenuItem tsmiWindowAutoHide2;
        private System.Windows.Forms.ToolStripMenuItem tsmiWindowHide2;
        /// <summary>
        /// Shares Model.AddAssembly with tsmiModelAddAssembly, so the button and the menu item
        /// follow the same command.
        /// </summary>
        private System.Windows.Forms.ToolStripButton tsbModelAddAssembly;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        this.components = new System.ComponentModel.Container();
        this.dwModelView = new TD.SandDock.DockableWindow();
        this.modelView1 = new ModelDesigner.Tools.ModelView();
        this.sandDockManager1 = new TD.SandDock.SandDockManager();
        this.dwPropertiesWindow = new TD.SandDock.DockableWindow();
        this.propertiesWindow1 = new ModelDesigner.Tools.PropertiesWindow();
        this.dwDiagramOverview = new TD.SandDock.DockableWindow();
        this.diagramOverview1 = new GalraLio.Karvonite.Modeling.Diagrams.Presentation.DiagramOverview();
        this.dwErrorList = new TD.SandDock.DockableWindow();
        this.errorList1 = new ModelDesigner.Tools.ErrorList();
        this.dwFindElementResults = new TD.SandDock.DockableWindow();
        this.findElement1 = new ModelDesigner.Tools.FindElement();
        this.menuStrip1 = new System.Windows.Forms.MenuStrip();
        this.tsmiFile = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiFileNew = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiFileOpen = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmiFileClose = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmiFileSave = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiFileSaveAs = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmiFilePageSetup = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiFilePrint = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmiFileRecentFiles = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmiFileExit = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiEdit = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiEditUndo = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiEditRedo = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmiEditDelete = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmiEditSelectAll = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmiEditFindElement = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiView = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiViewModelView = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiViewPropertiesWindow = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiViewDiagramOverview = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmiViewErrorList = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiViewFindResults = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiModel = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiModelAddAssembly = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmiModelRefresh = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiDiagram = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiDiagramAddClass = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiDiagramAddComment = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiDiagramAddProperty = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmiDiagramZoom = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiDiagramZoomIn = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiDiagramZoomOut = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiDiagramActualSize = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiDiagramFitToWindow = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiDiagramLayout = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiDiagramDoLayout = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator17 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmiDiagramOptimizeSizes = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiDiagramRerouteLinks = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmiDiagramSelectOnModelView = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator34 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmiDiagramCollapse = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiDiagramExpand = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiDiagramOptimizeSize = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiDiagramRerouteLink = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiDiagramExportToImage = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator31 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmiDiagramDeleteFromView = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiDiagramRename = new System.Windows.Forms.ToolStripMenuItem();
        this.windowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiWindowFloating = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiWindowDockable = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiWindowAutoHide = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiWindowHide = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator18 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmiWindowAutoHideAll = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiWindowCloseAllDocuments = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiWindowResetWindowLayout = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiHelp = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiHelpContents = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiHelpIndex = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmiHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
        this.tsMain = new System.Windows.Forms.ToolStrip();
        this.tsbFileNew = new System.Windows.Forms.ToolStripButton();
        this.tsbFileOpen = new System.Windows.Forms.ToolStripButton();
        this.tsbModelAddAssembly = new System.Windows.Forms.ToolStripButton();
        this.tsbFileSave = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
        this.tsbEditUndo = new System.Windows.Forms.ToolStripButton();
        this.tsbEditRedo = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
        this.tsbViewModelView = new System.Windows.Forms.ToolStripButton();
        this.tsbViewPropertiesWindow = new System.Windows.Forms.ToolStripButton();
        this.tsbViewDiagramOverview = new System.Windows.Forms.ToolStripButton();
        this.tsbViewErrorList = new System.Windows.Forms.ToolStripButton();
        this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
        this.tsDiagram = new System.Windows.Forms.ToolStrip();
        this.tsbDiagramDoLayout = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
        this.tsbDiagramZoomIn = new System.Windows.Forms.ToolStripButton();
        this.tsbDiagramZoomOut = new System.Windows.Forms.ToolStripButton();
        this.tsbDiagramActualSize = new System.Windows.Forms.ToolStripButton();
        this.tsbDiagramFitToWindow = new System.Windows.Forms.ToolStripButton();
        this.pageSetupDialog1 = new System.Windows.Forms.PageSetupDialog();
        this.statusStrip1 = new System.Windows.Forms.StatusStrip();
        this.tsslStatus = new System.Windows.Forms.ToolStripStatusLabel();
        this.tspbProgress = new System.Windows.Forms.ToolStripProgressBar();
        this.tsslErrors = new System.Windows.Forms.ToolStripStatusLabel();
        this.tsslWarnings = new System.Windows.Forms.ToolStripStatusLabel();
        this.tsslHints = new System.Windows.Forms.ToolStripStatusLabel();
        this.cmsWindow = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.tsmiWindowFloating2 = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiWindowDockable2 = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiWindowAutoHide2 = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmiWindowHide2 = new System.Windows.Forms.ToolStripMenuItem();
        TD.SandDock.DockContainer dockContainer2 = new TD.SandDock.DockContainer();
        TD.SandDock.DockContainer dockContainer1 = new TD.SandDock.DockContainer();
        TD.SandDock.DockContainer dockContainer3 = new TD.SandDock.DockContainer();
        dockContainer2.SuspendLayout();
        this.dwModelView.SuspendLayout();
        dockContainer1.SuspendLayout();
        this.dwPropertiesWindow.SuspendLayout();
        this.dwDiagramOverview.SuspendLayout();
        dockContainer3.SuspendLayout();
        this.dwErrorList.SuspendLayout();
        this.dwFindElementResults.SuspendLayout();
        this.menuStrip1.SuspendLayout();
        this.tsMain.SuspendLayout();
        this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
        this.toolStripContainer1.SuspendLayout();
        this.tsDiagram.SuspendLayout();
        this.statusStrip1.SuspendLayout();
        this.cmsWindow.SuspendLayout();
        this.SuspendLayout();
        // 
        // dockContainer2
        // 
        dockContainer2.Controls.Add(this.dwModelView);
        dockContainer2.Dock = System.Windows.Forms.DockStyle.Right;
        dockContainer2.LayoutSystem = new TD.SandDock.SplitLayoutSystem(250, 307, System.Windows.Forms.Orientation.Horizontal, new TD.SandDock.LayoutSystemBase[] {
            new TD.SandDock.ControlLayoutSystem(250, 307, new TD.SandDock.DockControl[] {
                        this.dwModelView}, this.dwModelView)});
        dockContainer2.Location = new System.Drawing.Point(492, 49);
        dockContainer2.Manager = this.sandDockManager1;
        dockContainer2.Name = "dockContainer2";
        dockContainer2.Size = new System.Drawing.Size(254, 307);
        dockContainer2.TabIndex = 4;
        // 
        // dwModelView
        // 
        this.dwModelView.BorderStyle = TD.SandDock.Rendering.BorderStyle.Flat;
        this.dwModelView.Controls.Add(this.modelView1);
        this.dwModelView.Guid = new System.Guid("b0343ac0-a9bb-4ce7-8a14-2916d23ba85f");
        this.dwModelView.Location = new System.Drawing.Point(4, 18);
        this.dwModelView.Name = "dwModelView";
        this.dwModelView.Size = new System.Drawing.Size(250, 265);
        this.dwModelView.TabImage = ModelDesigner.Properties.Resources.ModelView;
        this.dwModelView.TabIndex = 0;
        this.dwModelView.Text = "Model View";
        // 
        // modelView1
        // 
        this.modelView1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.modelView1.Location = new System.Drawing.Point(1, 1);
        this.modelView1.Name = "modelView1";
        this.modelView1.Size = new System.Drawing.Size(248, 263);
        this.modelView1.TabIndex = 0;
        // 
        // sandDockManager1
        // 
        this.sandDockManager1.DockSystemContainer = this;
        this.sandDockManager1.OwnerForm = this;
        this.sandDockManager1.ActiveTabbedDocumentChanged += new EventHandler(sandDockManager1_ActiveTabbedDocumentChanged);
        this.sandDockManager1.DockControlActivated += new TD.SandDock.DockControlEventHandler(sandDockManager1_DockControlActivated);
        this.sandDockManager1.ShowControlContextMenu += new TD.SandDock.ShowControlContextMenuEventHandler(sandDockManager1_ShowControlContextMenu);
        // 
        // dockContainer1
        // 
        dockContainer1.Controls.Add(this.dwPropertiesWindow);
        dockContainer1.Controls.Add(this.dwDiagramOverview);
        dockContainer1.Dock = System.Windows.Forms.DockStyle.Left;
        dockContainer1.LayoutSystem = new TD.SandDock.SplitLayoutSystem(250, 307, System.Windows.Forms.Orientation.Horizontal, new TD.SandDock.LayoutSystemBase[] {
            new TD.SandDock.ControlLayoutSystem(250, 307, new TD.SandDock.DockControl[] {
                        this.dwPropertiesWindow,
                        this.dwDiagramOverview}, this.dwPropertiesWindow)});
        dockContainer1.Location = new System.Drawing.Point(0, 49);
        dockContainer1.Manager = this.sandDockManager1;
        dockContainer1.Name = "dockContainer1";
        dockContainer1.Size = new System.Drawing.Size(254, 307);
        dockContainer1.TabIndex = 3;
        // 
        // dwPropertiesWindow
        // 
        this.dwPropertiesWindow.BorderStyle = TD.SandDock.Rendering.BorderStyle.Flat;
        this.dwPropertiesWindow.Controls.Add(this.propertiesWindow1);
        this.dwPropertiesWindow.Guid = new System.Guid("e3c6b9fe-3fe1-4aad-b753-6bc559a44dd9");
        this.dwPropertiesWindow.Location = new System.Drawing.Point(0, 18);
        this.dwPropertiesWindow.Name = "dwPropertiesWindow";
        this.dwPropertiesWindow.Size = new System.Drawing.Size(250, 265);
        this.dwPropertiesWindow.TabImage = ModelDesigner.Properties.Resources.PropertiesWindow;
        this.dwPropertiesWindow.TabIndex = 0;
        this.dwPropertiesWindow.Text = "Properties";
        // 
        // propertiesWindow1
        // 
        this.propertiesWindow1.Client = null;
        this.propertiesWindow1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.propertiesWindow1.Location = new System.Drawing.Point(1, 1);
        this.propertiesWindow1.Name = "propertiesWindow1";
        this.propertiesWindow1.PropertySort = System.Windows.Forms.PropertySort.CategorizedAlphabetical;
        this.propertiesWindow1.ShowDescription = false;
        this.propertiesWindow1.Size = new System.Drawing.Size(248, 263);
        this.propertiesWindow1.TabIndex = 0;
        // 
        // dwDiagramOverview
        // 
        this.dwDiagramOverview.BorderStyle = TD.SandDock.Rendering.BorderStyle.Flat;
        this.dwDiagramOverview.Controls.Add(this.diagramOverview1);
        this.dwDiagramOverview.Guid = new System.Guid("4b96ead5-7e39-4cc9-99b0-00aebbc56b96");
        this.dwDiagramOverview.Location = new System.Drawing.Point(0, 18);
        this.dwDiagramOverview.Name = "dwDiagramOverview";
        this.dwDiagramOverview.Size = new System.Drawing.Size(250, 265);
        this.dwDiagramOverview.TabImage = ModelDesigner.Properties.Resources.DiagramOverview;
        this.dwDiagramOverview.TabIndex = 1;
        this.dwDiagramOverview.Text = "Diagram Overview";
        // 
        // diagramOverview1
        // 
        this.diagramOverview1.BackColor = System.Drawing.SystemColors.Window;
        this.diagramOverview1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.diagramOverview1.Location = new System.Drawing.Point(1, 1);
        this.diagramOverview1.Name = "diagramOverview1";
        this.diagramOverview1.Size = new System.Drawing.Size(248, 263);
        this.diagramOverview1.Surface = null;
        this.diagramOverview1.TabIndex = 0;
        // 
        // dockContainer3
        // 
        dockContainer3.Controls.Add(this.dwErrorList);
        dockContainer3.Controls.Add(this.dwFindElementResults);
        dockContainer3.Dock = System.Windows.Forms.DockStyle.Bottom;
        dockContainer3.LayoutSystem = new TD.SandDock.SplitLayoutSystem(746, 144, System.Windows.Forms.Orientation.Vertical, new TD.SandDock.LayoutSystemBase[] {
            new TD.SandDock.ControlLayoutSystem(746, 144, new TD.SandDock.DockControl[] {
                        this.dwErrorList,
                        this.dwFindElementResults}, this.dwErrorList)});
        dockContainer3.Location = new System.Drawing.Point(0, 356);
        dockContainer3.Manager = this.sandDockManager1;
        dockContainer3.Name = "dockContainer3";
        dockContainer3.Size = new System.Drawing.Size(746, 148);
        dockContainer3.TabIndex = 5;
        // 
        // dwErrorList
        // 
        this.dwErrorList.BorderStyle = TD.SandDock.Rendering.BorderStyle.Flat;
        this.dwErrorList.Controls.Add(this.errorList1);
        this.dwErrorList.Guid = new System.Guid("c3d65bec-822a-417c-974c-2ca75ee8f275");
        this.dwErrorList.Location = new System.Drawing.Point(0, 22);
        this.dwErrorList.Name = "dwErrorList";
        this.dwErrorList.Size = new System.Drawing.Size(746, 102);
        this.dwErrorList.TabImage = ModelDesigner.Properties.Resources.ErrorList;
        this.dwErrorList.TabIndex = 1;
        this.dwErrorList.Text = "Error List";
        // 
        // errorList1
        // 
        this.errorList1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.errorList1.Location = new System.Drawing.Point(1, 1);
        this.errorList1.Name = "errorList1";
        this.errorList1.Size = new System.Drawing.Size(744, 100);
        this.errorList1.TabIndex = 0;
        // 
        // dwFindElementResults
        // 
        this.dwFindElementResults.BorderStyle = TD.SandDock.Rendering.BorderStyle.Flat;
        this.dwFindElementResults.Controls.Add(this.findElement1);
        this.dwFindElementResults.Guid = new System.Guid("ef0c2999-d774-4308-88e2-7f40c87971ea");
        this.dwFindElementResults.Location = new System.Drawing.Point(0, 22);
        this.dwFindElementResults.Name = "dwFindElementResults";
        this.dwFindElementResults.Size = new System.Drawing.Size(746, 102);
        this.dwFindElementResults.TabImage = ModelDesigner.Properties.Resources.FindElement;
        this.dwFindElementResults.TabIndex = 1;
        this.dwFindElementResults.Text = "Find Element";
        // 
        // findElement1
        // 
        this.findElement1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.findElement1.Location = new System.Drawing.Point(1, 1);
        this.findElement1.Name = "findElement1";
        this.findElement1.Size = new System.Drawing.Size(744, 100);
        this.findElement1.TabIndex = 0;
        // 
        // menuStrip1
        // 
        this.menuStrip1.Dock = System.Windows.Forms.DockStyle.None;
        this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiFile,
            this.tsmiEdit,
            this.tsmiView,
            this.tsmiModel,
            this.tsmiDiagram,
            this.windowToolStripMenuItem,
            this.tsmiHelp});
        this.menuStrip1.Location = new System.Drawing.Point(0, 0);
        this.menuStrip1.Name = "menuStrip1";
        this.menuStrip1.Size = new System.Drawing.Size(746, 24);
        this.menuStrip1.TabIndex = 0;
        this.menuStrip1.Text = "menuStrip1";
        // 
        // tsmiFile
        // 
        this.tsmiFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiFileNew,
            this.tsmiFileOpen,
            this.toolStripSeparator1,
            this.tsmiFileClose,
            this.toolStripSeparator4,
            this.tsmiFileSave,
            this.tsmiFileSaveAs,
            this.toolStripSeparator5,
            this.tsmiFilePageSetup,
            this.tsmiFilePrint,
            this.toolStripSeparator2,
            this.tsmiFileRecentFiles,
            this.toolStripSeparator3,
            this.tsmiFileExit});
        this.tsmiFile.Name = "tsmiFile";
        this.tsmiFile.Size = new System.Drawing.Size(35, 20);
        this.tsmiFile.Text = "&File";
        // 
        // tsmiFileNew
        // 
        this.tsmiFileNew.Image = ModelDesigner.Properties.Resources.New;
        this.tsmiFileNew.Name = "tsmiFileNew";
        this.tsmiFileNew.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
        this.tsmiFileNew.Size = new System.Drawing.Size(163, 22);
        this.tsmiFileNew.Text = "&New";
        this.tsmiFileNew.Click += new EventHandler(tsmiFileNew_Click);
        // 
        // tsmiFileOpen
        // 
        this.tsmiFileOpen.Image = ModelDesigner.Properties.Resources.Open;
        this.tsmiFileOpen.Name = "tsmiFileOpen";
        this.tsmiFileOpen.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
        this.tsmiFileOpen.Size = new System.Drawing.Size(163, 22);
        this.tsmiFileOpen.Text = "&Open...";
        this.tsmiFileOpen.Click += new EventHandler(tsmiFileOpen_Click);
        // 
        // toolStripSeparator1
        // 
        this.toolStripSeparator1.Name = "toolStripSeparator1";
        this.toolStripSeparator1.Size = new System.Drawing.Size(160, 6);
        // 
        // tsmiFileClose
        // 
        this.tsmiFileClose.Name = "tsmiFileClose";
        this.tsmiFileClose.Size = new System.Drawing.Size(163, 22);
        this.tsmiFileClose.Text = "&Close";
        this.tsmiFileClose.Click += new EventHandler(tsmiFileClose_Click);
        // 
        // toolStripSeparator4
        // 
        this.toolStripSeparator4.Name = "toolStripSeparator4";
        this.toolStripSeparator4.Size = new System.Drawing.Size(160, 6);
        // 
        // tsmiFileSave
        // 
        this.tsmiFileSave.Image = ModelDesigner.Properties.Resources.Save;
        this.tsmiFileSave.Name = "tsmiFileSave";
        this.tsmiFileSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
        this.tsmiFileSave.Size = new System.Drawing.Size(163, 22);
        this.tsmiFileSave.Text = "&Save";
        this.tsmiFileSave.Click += new EventHandler(tsmiFileSave_Click);
        // 
        // tsmiFileSaveAs
        // 
        this.tsmiFileSaveAs.Name = "tsmiFileSaveAs";
        this.tsmiFileSaveAs.Size = new System.Drawing.Size(163, 22);
        this.tsmiFileSaveAs.Text = "Save &As...";
        this.tsmiFileSaveAs.Click += new EventHandler(tsmiFileSaveAs_Click);
        // 
        // toolStripSeparator5
        // 
        this.toolStripSeparator5.Name = "toolStripSeparator5";
        this.toolStripSeparator5.Size = new System.Drawing.Size(160, 6);
        // 
        // tsmiFilePageSetup
        // 
        this.tsmiFilePageSetup.Image = ModelDesigner.Properties.Resources.PrintSetupHS;
        this.tsmiFilePageSetup.Name = "tsmiFilePageSetup";
        this.tsmiFilePageSetup.Size = new System.Drawing.Size(163, 22);
        this.tsmiFilePageSetup.Text = "Page Set&up...";
        // 
        // tsmiFilePrint
        // 
        this.tsmiFilePrint.Image = ModelDesigner.Properties.Resources.Print;
        this.tsmiFilePrint.Name = "tsmiFilePrint";
        this.tsmiFilePrint.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
        this.tsmiFilePrint.Size = new System.Drawing.Size(163, 22);
        this.tsmiFilePrint.Text = "&Print...";
        // 
        // toolStripSeparator2
        // 
        this.toolStripSeparator2.Name = "toolStripSeparator2";
        this.toolStripSeparator2.Size = new System.Drawing.Size(160, 6);
        // 
        // tsmiFileRecentFiles
        // 
        this.tsmiFileRecentFiles.Name = "tsmiFileRecentFiles";
        this.tsmiFileRecentFiles.Size = new System.Drawing.Size(163, 22);
        this.tsmiFileRecentFiles.Text = "&Recent Files";
        // 
        // toolStripSeparator3
        // 
        this.toolStripSeparator3.Name = "toolStripSeparator3";
        this.toolStripSeparator3.Size = new System.Drawing.Size(160, 6);
        // 
        // tsmiFileExit
        // 
        this.tsmiFileExit.Name = "tsmiFileExit";
        this.tsmiFileExit.Size = new System.Drawing.Size(163, 22);
        this.tsmiFileExit.Text = "E&xit";
        this.tsmiFileExit.Click += new EventHandler(tsmiFileExit_Click);
        // 
        // tsmiEdit
        // 
        this.tsmiEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiEditUndo,
            this.tsmiEditRedo,
            this.toolStripSeparator10,
            this.tsmiEditDelete,
            this.toolStripSeparator11,
            this.tsmiEditSelectAll,
            this.toolStripSeparator13,
            this.tsmiEditFindElement});
        this.tsmiEdit.Name = "tsmiEdit";
        this.tsmiEdit.Size = new System.Drawing.Size(37, 20);
        this.tsmiEdit.Text = "Edit";
        // 
        // tsmiEditUndo
        // 
        this.tsmiEditUndo.Image = ModelDesigner.Properties.Resources.Undo;
        this.tsmiEditUndo.Name = "tsmiEditUndo";
        this.tsmiEditUndo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
        this.tsmiEditUndo.Size = new System.Drawing.Size(184, 22);
        this.tsmiEditUndo.Text = "&Undo";
        // 
        // tsmiEditRedo
        // 
        this.tsmiEditRedo.Image = ModelDesigner.Properties.Resources.Redo;
        this.tsmiEditRedo.Name = "tsmiEditRedo";
        this.tsmiEditRedo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
        this.tsmiEditRedo.Size = new System.Drawing.Size(184, 22);
        this.tsmiEditRedo.Text = "&Redo";
        // 
        // toolStripSeparator10
        // 
        this.toolStripSeparator10.Name = "toolStripSeparator10";
        this.toolStripSeparator10.Size = new System.Drawing.Size(181, 6);
        // 
        // tsmiEditDelete
        // 
        this.tsmiEditDelete.Image = ModelDesigner.Properties.Resources.Delete;
        this.tsmiEditDelete.Name = "tsmiEditDelete";
        this.tsmiEditDelete.ShortcutKeys = System.Windows.Forms.Keys.Delete;
        this.tsmiEditDelete.Size = new System.Drawing.Size(184, 22);
        this.tsmiEditDelete.Text = "Delete";
        // 
        // toolStripSeparator11
        // 
        this.toolStripSeparator11.Name = "toolStripSeparator11";
        this.toolStripSeparator11.Size = new System.Drawing.Size(181, 6);
        // 
        // tsmiEditSelectAll
        // 
        this.tsmiEditSelectAll.Name = "tsmiEditSelectAll";
        this.tsmiEditSelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
        this.tsmiEditSelectAll.Size = new System.Drawing.Size(184, 22);
        this.tsmiEditSelectAll.Text = "Select All";
        // 
        // toolStripSeparator13
        // 
        this.toolStripSeparator13.Name = "toolStripSeparator13";
        this.toolStripSeparator13.Size = new System.Drawing.Size(181, 6);
        // 
        // tsmiEditFindElement
        // 
        this.tsmiEditFindElement.Image = ModelDesigner.Properties.Resources.FindElement;
        this.tsmiEditFindElement.Name = "tsmiEditFindElement";
        this.tsmiEditFindElement.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
        this.tsmiEditFindElement.Size = new System.Drawing.Size(184, 22);
        this.tsmiEditFindElement.Text = "&Find Element";
        // 
        // tsmiView
        // 
        this.tsmiView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiViewModelView,
            this.tsmiViewPropertiesWindow,
            this.tsmiViewDiagramOverview,
            this.toolStripSeparator8,
            this.tsmiViewErrorList,
            this.tsmiViewFindResults});
        this.tsmiView.Name = "tsmiView";
        this.tsmiView.Size = new System.Drawing.Size(41, 20);
        this.tsmiView.Text = "View";
        // 
        // tsmiViewModelView
        // 
        this.tsmiViewModelView.Image = ModelDesigner.Properties.Resources.ModelView;
        this.tsmiViewModelView.Name = "tsmiViewModelView";
        this.tsmiViewModelView.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt) 
            | System.Windows.Forms.Keys.M)));
        this.tsmiViewModelView.Size = new System.Drawing.Size(236, 22);
        this.tsmiViewModelView.Text = "Model View";
        // 
        // tsmiViewPropertiesWindow
        // 
        this.tsmiViewPropertiesWindow.Image = ModelDesigner.Properties.Resources.PropertiesWindow;
        this.tsmiViewPropertiesWindow.Name = "tsmiViewPropertiesWindow";
        this.tsmiViewPropertiesWindow.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt) 
            | System.Windows.Forms.Keys.P)));
        this.tsmiViewPropertiesWindow.Size = new System.Drawing.Size(236, 22);
        this.tsmiViewPropertiesWindow.Text = "Properties Window";
        // 
        // tsmiViewDiagramOverview
        // 
        this.tsmiViewDiagramOverview.Image = ModelDesigner.Properties.Resources.DiagramOverview;
        this.tsmiViewDiagramOverview.Name = "tsmiViewDiagramOverview";
        this.tsmiViewDiagramOverview.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt) 
            | System.Windows.Forms.Keys.W)));
        this.tsmiViewDiagramOverview.Size = new System.Drawing.Size(236, 22);
        this.tsmiViewDiagramOverview.Text = "Diagram Overview";
        // 
        // toolStripSeparator8
        // 
        this.toolStripSeparator8.Name = "toolStripSeparator8";
        this.toolStripSeparator8.Size = new System.Drawing.Size(233, 6);
        // 
        // tsmiViewErrorList
        // 
        this.tsmiViewErrorList.Image = ModelDesigner.Properties.Resources.ErrorList;
        this.tsmiViewErrorList.Name = "tsmiViewErrorList";
        this.tsmiViewErrorList.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt) 
            | System.Windows.Forms.Keys.E)));
        this.tsmiViewErrorList.Size = new System.Drawing.Size(236, 22);
        this.tsmiViewErrorList.Text = "Error List";
        // 
        // tsmiViewFindResults
        // 
        this.tsmiViewFindResults.Image = ModelDesigner.Properties.Resources.FindElement;
        this.tsmiViewFindResults.Name = "tsmiViewFindResults";
        this.tsmiViewFindResults.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt) 
            | System.Windows.Forms.Keys.F)));
        this.tsmiViewFindResults.Size = new System.Drawing.Size(236, 22);
        this.tsmiViewFindResults.Text = "Find Results";
        // 
        // tsmiModel
        // 
        this.tsmiModel.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiModelAddAssembly,
            this.toolStripSeparator7,
            this.tsmiModelRefresh});
        this.tsmiModel.Name = "tsmiModel";
        this.tsmiModel.Size = new System.Drawing.Size(47, 20);
        this.tsmiModel.Text = "&Model";
        // 
        // tsmiModelAddAssembly
        // 
        this.tsmiModelAddAssembly.Image = ModelDesigner.Properties.Resources.AddAssembly;
        this.tsmiModelAddAssembly.Name = "tsmiModelAddAssembly";
        this.tsmiModelAddAssembly.Size = new System.Drawing.Size(164, 22);
        this.tsmiModelAddAssembly.Text = "Add Assembly...";
        // 
        // toolStripSeparator7
        // 
        this.toolStripSeparator7.Name = "toolStripSeparator7";
        this.toolStripSeparator7.Size = new System.Drawing.Size(161, 6);
        // 
        // tsmiModelRefresh
        // 
        this.tsmiModelRefresh.Image = ModelDesigner.Properties.Resources.Refresh;
        this.tsmiModelRefresh.Name = "tsmiModelRefresh";
        this.tsmiModelRefresh.ShortcutKeys = System.Windows.Forms.Keys.F5;
        this.tsmiModelRefresh.Size = new System.Drawing.Size(164, 22);
        this.tsmiModelRefresh.Text = "&Refresh";
        // 
        // tsmiDiagram
        // 
        this.tsmiDiagram.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiDiagramAddClass,
            this.tsmiDiagramAddComment,
            this.tsmiDiagramAddProperty,
            this.toolStripSeparator14,
            this.tsmiDiagramZoom,
            this.tsmiDiagramLayout,
            this.toolStripSeparator16,
            this.tsmiDiagramSelectOnModelView,
            this.toolStripSeparator34,
            this.tsmiDiagramCollapse,
            this.tsmiDiagramExpand,
            this.tsmiDiagramOptimizeSize,
            this.tsmiDiagramRerouteLink,
            this.tsmiDiagramExportToImage,
            this.toolStripSeparator31,
            this.tsmiDiagramDeleteFromView,
            this.tsmiDiagramRename});
        this.tsmiDiagram.Name = "tsmiDiagram";
        this.tsmiDiagram.Size = new System.Drawing.Size(58, 20);
        this.tsmiDiagram.Text = "Diagram";
        // 
        // tsmiDiagramAddClass
        // 
        this.tsmiDiagramAddClass.Image = ModelDesigner.Properties.Resources.Class;
        this.tsmiDiagramAddClass.Name = "tsmiDiagramAddClass";
        this.tsmiDiagramAddClass.Size = new System.Drawing.Size(185, 22);
        this.tsmiDiagramAddClass.Text = "Add Class";
        // 
        // tsmiDiagramAddComment
        // 
        this.tsmiDiagramAddComment.Image = ModelDesigner.Properties.Resources.Comment;
        this.tsmiDiagramAddComment.Name = "tsmiDiagramAddComment";
        this.tsmiDiagramAddComment.Size = new System.Drawing.Size(185, 22);
        this.tsmiDiagramAddComment.Text = "Add Comment";
        // 
        // tsmiDiagramAddProperty
        // 
        this.tsmiDiagramAddProperty.Image = ModelDesigner.Properties.Resources.Property;
        this.tsmiDiagramAddProperty.Name = "tsmiDiagramAddProperty";
        this.tsmiDiagramAddProperty.Size = new System.Drawing.Size(185, 22);
        this.tsmiDiagramAddProperty.Text = "Add Property";
        // 
        // toolStripSeparator14
        // 
        this.toolStripSeparator14.Name = "toolStripSeparator14";
        this.toolStripSeparator14.Size = new System.Drawing.Size(182, 6);
        // 
        // tsmiDiagramZoom
        // 
        this.tsmiDiagramZoom.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiDiagramZoomIn,
            this.tsmiDiagramZoomOut,
            this.tsmiDiagramActualSize,
            this.tsmiDiagramFitToWindow});
        this.tsmiDiagramZoom.Name = "tsmiDiagramZoom";
        this.tsmiDiagramZoom.Size = new System.Drawing.Size(185, 22);
        this.tsmiDiagramZoom.Text = "Zoom";
        // 
        // tsmiDiagramZoomIn
        // 
        this.tsmiDiagramZoomIn.Image = ModelDesigner.Properties.Resources.ZoomIn;
        this.tsmiDiagramZoomIn.Name = "tsmiDiagramZoomIn";
        this.tsmiDiagramZoomIn.Size = new System.Drawing.Size(151, 22);
        this.tsmiDiagramZoomIn.Text = "Zoom In";
        // 
        // tsmiDiagramZoomOut
        // 
        this.tsmiDiagramZoomOut.Image = ModelDesigner.Properties.Resources.zoomOut;
        this.tsmiDiagramZoomOut.Name = "tsmiDiagramZoomOut";
        this.tsmiDiagramZoomOut.Size = new System.Drawing.Size(151, 22);
        this.tsmiDiagramZoomOut.Text = "Zoom Out";
        // 
        // tsmiDiagramActualSize
        // 
        this.tsmiDiagramActualSize.Image = ModelDesigner.Properties.Resources.ActualSize;
        this.tsmiDiagramActualSize.Name = "tsmiDiagramActualSize";
        this.tsmiDiagramActualSize.Size = new System.Drawing.Size(151, 22);
        this.tsmiDiagramActualSize.Text = "Actual Size";
        // 
        // tsmiDiagramFitToWindow
        // 
        this.tsmiDiagramFitToWindow.Image = ModelDesigner.Properties.Resources.ZoomToFit;
        this.tsmiDiagramFitToWindow.Name = "tsmiDiagramFitToWindow";
        this.tsmiDiagramFitToWindow.Size = new System.Drawing.Size(151, 22);
        this.tsmiDiagramFitToWindow.Text = "Fit to Window";
        // 
        // tsmiDiagramLayout
        // 
        this.tsmiDiagramLayout.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiDiagramDoLayout,
            this.toolStripSeparator17,
            this.tsmiDiagramOptimizeSizes,
            this.tsmiDiagramRerouteLinks});
        this.tsmiDiagramLayout.Name = "tsmiDiagramLayout";
        this.tsmiDiagramLayout.Size = new System.Drawing.Size(185, 22);
        this.tsmiDiagramLayout.Text = "Layout";
        // 
        // tsmiDiagramDoLayout
        // 
        this.tsmiDiagramDoLayout.Image = ModelDesigner.Properties.Resources.LayoutDiagram;
        this.tsmiDiagramDoLayout.Name = "tsmiDiagramDoLayout";
        this.tsmiDiagramDoLayout.Size = new System.Drawing.Size(153, 22);
        this.tsmiDiagramDoLayout.Text = "Do Layout";
        // 
        // toolStripSeparator17
        // 
        this.toolStripSeparator17.Name = "toolStripSeparator17";
        this.toolStripSeparator17.Size = new System.Drawing.Size(150, 6);
        // 
        // tsmiDiagramOptimizeSizes
        // 
        this.tsmiDiagramOptimizeSizes.Name = "tsmiDiagramOptimizeSizes";
        this.tsmiDiagramOptimizeSizes.Size = new System.Drawing.Size(153, 22);
        this.tsmiDiagramOptimizeSizes.Text = "Optimize Sizes";
        // 
        // tsmiDiagramRerouteLinks
        // 
        this.tsmiDiagramRerouteLinks.Name = "tsmiDiagramRerouteLinks";
        this.tsmiDiagramRerouteLinks.Size = new System.Drawing.Size(153, 22);
        this.tsmiDiagramRerouteLinks.Text = "Reroute Links";
        // 
        // toolStripSeparator16
        // 
        this.toolStripSeparator16.Name = "toolStripSeparator16";
        this.toolStripSeparator16.Size = new System.Drawing.Size(182, 6);
        // 
        // tsmiDiagramSelectOnModelView
        // 
        this.tsmiDiagramSelectOnModelView.Image = ModelDesigner.Properties.Resources.ModelView;
        this.tsmiDiagramSelectOnModelView.Name = "tsmiDiagramSelectOnModelView";
        this.tsmiDiagramSelectOnModelView.Size = new System.Drawing.Size(185, 22);
        this.tsmiDiagramSelectOnModelView.Text = "Select on Model View";
        // 
        // toolStripSeparator34
        // 
        this.toolStripSeparator34.Name = "toolStripSeparator34";
        this.toolStripSeparator34.Size = new System.Drawing.Size(182, 6);
        // 
        // tsmiDiagramCollapse
        // 
        this.tsmiDiagramCollapse.Name = "tsmiDiagramCollapse";
        this.tsmiDiagramCollapse.Size = new System.Drawing.Size(185, 22);
        this.tsmiDiagramCollapse.Text = "Collapse";
        // 
        // tsmiDiagramExpand
        // 
        this.tsmiDiagramExpand.Name = "tsmiDiagramExpand";
        this.tsmiDiagramExpand.Size = new System.Drawing.Size(185, 22);
        this.tsmiDiagramExpand.Text = "Expand";
        // 
        // tsmiDiagramOptimizeSize
        // 
        this.tsmiDiagramOptimizeSize.Image = ModelDesigner.Properties.Resources.OptimizeSize;
        this.tsmiDiagramOptimizeSize.Name = "tsmiDiagramOptimizeSize";
        this.tsmiDiagramOptimizeSize.Size = new System.Drawing.Size(185, 22);
        this.tsmiDiagramOptimizeSize.Text = "Optimize Size";
        // 
        // tsmiDiagramRerouteLink
        // 
        this.tsmiDiagramRerouteLink.Image = ModelDesigner.Properties.Resources.RerouteLink;
        this.tsmiDiagramRerouteLink.Name = "tsmiDiagramRerouteLink";
        this.tsmiDiagramRerouteLink.Size = new System.Drawing.Size(185, 22);
        this.tsmiDiagramRerouteLink.Text = "Reroute Link";
        // 
        // tsmiDiagramExportToImage
        // 
        this.tsmiDiagramExportToImage.Image = ModelDesigner.Properties.Resources.ExportToImage;
        this.tsmiDiagramExportToImage.Name = "tsmiDiagramExportToImage";
        this.tsmiDiagramExportToImage.Size = new System.Drawing.Size(185, 22);
        this.tsmiDiagramExportToImage.Text = "Export to Image...";
        // 
        // toolStripSeparator31
        // 
        this.toolStripSeparator31.Name = "toolStripSeparator31";
        this.toolStripSeparator31.Size = new System.Drawing.Size(182, 6);
        // 
        // tsmiDiagramDeleteFromView
        // 
        this.tsmiDiagramDeleteFromView.Image = ModelDesigner.Properties.Resources.DeleteFromView;
        this.tsmiDiagramDeleteFromView.Name = "tsmiDiagramDeleteFromView";
        this.tsmiDiagramDeleteFromView.Size = new System.Drawing.Size(185, 22);
        this.tsmiDiagramDeleteFromView.Text = "Delete from View";
        // 
        // tsmiDiagramRename
        // 
        this.tsmiDiagramRename.Image = ModelDesigner.Properties.Resources.Rename;
        this.tsmiDiagramRename.Name = "tsmiDiagramRename";
        this.tsmiDiagramRename.Size = new System.Drawing.Size(185, 22);
        this.tsmiDiagramRename.Text = "Rename";
        // 
        // windowToolStripMenuItem
        // 
        this.windowToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiWindowFloating,
            this.tsmiWindowDockable,
            this.tsmiWindowAutoHide,
            this.tsmiWindowHide,
            this.toolStripSeparator18,
            this.tsmiWindowAutoHideAll,
            this.tsmiWindowCloseAllDocuments,
            this.tsmiWindowResetWindowLayout});
        this.windowToolStripMenuItem.Name = "windowToolStripMenuItem";
        this.windowToolStripMenuItem.Size = new System.Drawing.Size(57, 20);
        this.windowToolStripMenuItem.Text = "Window";
        // 
        // tsmiWindowFloating
        // 
        this.tsmiWindowFloating.Name = "tsmiWindowFloating";
        this.tsmiWindowFloating.Size = new System.Drawing.Size(190, 22);
        this.tsmiWindowFloating.Text = "&Floating";
        // 
        // tsmiWindowDockable
        // 
        this.tsmiWindowDockable.Name = "tsmiWindowDockable";
        this.tsmiWindowDockable.Size = new System.Drawing.Size(190, 22);
        this.tsmiWindowDockable.Text = "Doc&kable";
        // 
        // tsmiWindowAutoHide
        // 
        this.tsmiWindowAutoHide.Name = "tsmiWindowAutoHide";
        this.tsmiWindowAutoHide.Size = new System.Drawing.Size(190, 22);
        this.tsmiWindowAutoHide.Text = "&Auto Hide";
        // 
        // tsmiWindowHide
        // 
        this.tsmiWindowHide.Name = "tsmiWindowHide";
        this.tsmiWindowHide.Size = new System.Drawing.Size(190, 22);
        this.tsmiWindowHide.Text = "&Hide";
        // 
        // toolStripSeparator18
        // 
        this.toolStripSeparator18.Name = "toolStripSeparator18";
        this.toolStripSeparator18.Size = new System.Drawing.Size(187, 6);
        // 
        // tsmiWindowAutoHideAll
        // 
        this.tsmiWindowAutoHideAll.Name = "tsmiWindowAutoHideAll";
        this.tsmiWindowAutoHideAll.Size = new System.Drawing.Size(190, 22);
        this.tsmiWindowAutoHideAll.Text = "A&uto Hide All";
        // 
        // tsmiWindowCloseAllDocuments
        // 
        this.tsmiWindowCloseAllDocuments.Image = ModelDesigner.Properties.Resources.CloseAllDocuments;
        this.tsmiWindowCloseAllDocuments.Name = "tsmiWindowCloseAllDocuments";
        this.tsmiWindowCloseAllDocuments.Size = new System.Drawing.Size(190, 22);
        this.tsmiWindowCloseAllDocuments.Text = "C&lose All Documents";
        // 
        // tsmiWindowResetWindowLayout
        // 
        this.tsmiWindowResetWindowLayout.Name = "tsmiWindowResetWindowLayout";
        this.tsmiWindowResetWindowLayout.Size = new System.Drawing.Size(190, 22);
        this.tsmiWindowResetWindowLayout.Text = "&Reset Window Layout";
        // 
        // tsmiHelp
        // 
        this.tsmiHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiHelpContents,
            this.tsmiHelpIndex,
            this.toolStripSeparator6,
            this.tsmiHelpAbout});
        this.tsmiHelp.Name = "tsmiHelp";
        this.tsmiHelp.Size = new System.Drawing.Size(40, 20);
        this.tsmiHelp.Text = "&Help";
        // 
        // tsmiHelpContents
        // 
        this.tsmiHelpContents.Image = ModelDesigner.Properties.Resources.Help;
        this.tsmiHelpContents.Name = "tsmiHelpContents";
        this.tsmiHelpContents.ShortcutKeys = System.Windows.Forms.Keys.F1;
        this.tsmiHelpContents.Size = new System.Drawing.Size(148, 22);
        this.tsmiHelpContents.Text = "&Contents";
        // 
        // tsmiHelpIndex
        // 
        this.tsmiHelpIndex.Image = ModelDesigner.Properties.Resources.HelpIndex;
        this.tsmiHelpIndex.Name = "tsmiHelpIndex";
        this.tsmiHelpIndex.Size = new System.Drawing.Size(148, 22);
        this.tsmiHelpIndex.Text = "&Index";
        // 
        // toolStripSeparator6
        // 
        this.toolStripSeparator6.Name = "toolStripSeparator6";
        this.toolStripSeparator6.Size = new System.Drawing.Size(145, 6);
        // 
        // tsmiHelpAbout
        // 
        this.tsmiHelpAbout.Name = "tsmiHelpAbout";
        this.tsmiHelpAbout.Size = new System.Drawing.Size(148, 22);
        this.tsmiHelpAbout.Text = "&About...";
        // 
        // tsMain
        // 
        this.tsMain.Dock = System.Windows.Forms.DockStyle.None;
        this.tsMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbFileNew,
            this.tsbFileOpen,
            this.tsbModelAddAssembly,
            this.tsbFileSave,
            this.toolStripSeparator9,
            this.tsbEditUndo,
            this.tsbEditRedo,
            this.toolStripSeparator12,
            this.tsbViewModelView,
            this.tsbViewPropertiesWindow,
            this.tsbViewDiagramOverview,
            this.tsbViewErrorList});
        this.tsMain.Location = new System.Drawing.Point(3, 24);
        this.tsMain.Name = "tsMain";
        this.tsMain.Size = new System.Drawing.Size(245, 25);
        this.tsMain.TabIndex = 2;
        this.tsMain.Text = "toolStrip1";
        // 
        // tsbFileNew
        // 
        this.tsbFileNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.tsbFileNew.Image = ModelDesigner.Properties.Resources.New;
        this.tsbFileNew.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tsbFileNew.Name = "tsbFileNew";
        this.tsbFileNew.Size = new System.Drawing.Size(23, 22);
        this.tsbFileNew.Text = "New";
        this.tsbFileNew.ToolTipText = "New (Ctrl+N)";
        this.tsbFileNew.Click += new EventHandler(tsmiFileNew_Click);
        // 
        // tsbFileOpen
        // 
        this.tsbFileOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.tsbFileOpen.Image = ModelDesigner.Properties.Resources.Open;
        this.tsbFileOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tsbFileOpen.Name = "tsbFileOpen";
        this.tsbFileOpen.Size = new System.Drawing.Size(23, 22);
        this.tsbFileOpen.Text = "Open";
        this.tsbFileOpen.ToolTipText = "Open (Ctrl+O)";
        this.tsbFileOpen.Click += new EventHandler(tsmiFileOpen_Click);
        // 
        // tsbModelAddAssembly
        // 
        this.tsbModelAddAssembly.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.tsbModelAddAssembly.Image = ModelDesigner.Properties.Resources.AddAssembly;
        this.tsbModelAddAssembly.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tsbModelAddAssembly.Name = "tsbModelAddAssembly";
        this.tsbModelAddAssembly.Size = new System.Drawing.Size(23, 22);
        this.tsbModelAddAssembly.Text = "Add Assembly";
        // 
        // tsbFileSave
        // 
        this.tsbFileSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.tsbFileSave.Image = ModelDesigner.Properties.Resources.Save;
        this.tsbFileSave.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tsbFileSave.Name = "tsbFileSave";
        this.tsbFileSave.Size = new System.Drawing.Size(23, 22);
        this.tsbFileSave.Text = "Save";
        this.tsbFileSave.ToolTipText = "Save (Ctrl+S)";
        this.tsbFileSave.Click += new EventHandler(tsmiFileSave_Click);
        // 
        // toolStripSeparator9
        // 
        this.toolStripSeparator9.Name = "toolStripSeparator9";
        this.toolStripSeparator9.Size = new System.Drawing.Size(6, 25);
        // 
        // tsbEditUndo
        // 
        this.tsbEditUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.tsbEditUndo.Image = ModelDesigner.Properties.Resources.Undo;
        this.tsbEditUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tsbEditUndo.Name = "tsbEditUndo";
        this.tsbEditUndo.Size = new System.Drawing.Size(23, 22);
        this.tsbEditUndo.Text = "Undo";
        // 
        // tsbEditRedo
        // 
        this.tsbEditRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.tsbEditRedo.Image = ModelDesigner.Properties.Resources.Redo;
        this.tsbEditRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tsbEditRedo.Name = "tsbEditRedo";
        this.tsbEditRedo.Size = new System.Drawing.Size(23, 22);
        this.tsbEditRedo.Text = "Redo";
        this.tsbEditRedo.ToolTipText = "Redo (Ctrl+Y)";
        // 
        // toolStripSeparator12
        // 
        this.toolStripSeparator12.Name = "toolStripSeparator12";
        this.toolStripSeparator12.Size = new System.Drawing.Size(6, 25);
        // 
        // tsbViewModelView
        // 
        this.tsbViewModelView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.tsbViewModelView.Image = ModelDesigner.Properties.Resources.ModelView;
        this.tsbViewModelView.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tsbViewModelView.Name = "tsbViewModelView";
        this.tsbViewModelView.Size = new System.Drawing.Size(23, 22);
        this.tsbViewModelView.Text = "Model View";
        this.tsbViewModelView.ToolTipText = "Model View (Ctrl+Alt+M)";
        // 
        // tsbViewPropertiesWindow
        // 
        this.tsbViewPropertiesWindow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.tsbViewPropertiesWindow.Image = ModelDesigner.Properties.Resources.PropertiesWindow;
        this.tsbViewPropertiesWindow.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tsbViewPropertiesWindow.Name = "tsbViewPropertiesWindow";
        this.tsbViewPropertiesWindow.Size = new System.Drawing.Size(23, 22);
        this.tsbViewPropertiesWindow.Text = "Properties Window";
        this.tsbViewPropertiesWindow.ToolTipText = "Properties Window (Ctrl+Alt+P)";
        // 
        // tsbViewDiagramOverview
        // 
        this.tsbViewDiagramOverview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.tsbViewDiagramOverview.Image = ModelDesigner.Properties.Resources.DiagramOverview;
        this.tsbViewDiagramOverview.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tsbViewDiagramOverview.Name = "tsbViewDiagramOverview";
        this.tsbViewDiagramOverview.Size = new System.Drawing.Size(23, 22);
        this.tsbViewDiagramOverview.Text = "Diagram Overview";
        this.tsbViewDiagramOverview.ToolTipText = "Diagram Overview (Ctrl+Alt+W)";
        // 
        // tsbViewErrorList
        // 
        this.tsbViewErrorList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.tsbViewErrorList.Image = ModelDesigner.Properties.Resources.ErrorList;
        this.tsbViewErrorList.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tsbViewErrorList.Name = "tsbViewErrorList";
        this.tsbViewErrorList.Size = new System.Drawing.Size(23, 22);
        this.tsbViewErrorList.Text = "Error List";
        this.tsbViewErrorList.ToolTipText = "Error List (Ctrl+Alt+E)";
        // 
        // toolStripContainer1
        // 
        this.toolStripContainer1.BottomToolStripPanelVisible = false;
        // 
        // toolStripContainer1.ContentPanel
        // 
        this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(746, 0);
        this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Top;
        this.toolStripContainer1.LeftToolStripPanelVisible = false;
        this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
        this.toolStripContainer1.Name = "toolStripContainer1";
        this.toolStripContainer1.RightToolStripPanelVisible = false;
        this.toolStripContainer1.Size = new System.Drawing.Size(746, 49);
        this.toolStripContainer1.TabIndex = 1;
        this.toolStripContainer1.Text = "toolStripContainer1";
        // 
        // toolStripContainer1.TopToolStripPanel
        // 
        this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.menuStrip1);
        this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.tsMain);
        this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.tsDiagram);
        // 
        // tsDiagram
        // 
        this.tsDiagram.Dock = System.Windows.Forms.DockStyle.None;
        this.tsDiagram.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        this.tsDiagram.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbDiagramDoLayout,
            this.toolStripSeparator15,
            this.tsbDiagramZoomIn,
            this.tsbDiagramZoomOut,
            this.tsbDiagramActualSize,
            this.tsbDiagramFitToWindow});
        this.tsDiagram.Location = new System.Drawing.Point(26, 49);
        this.tsDiagram.Name = "tsDiagram";
        this.tsDiagram.Size = new System.Drawing.Size(124, 25);
        this.tsDiagram.TabIndex = 3;
        // 
        // tsbDiagramDoLayout
        // 
        this.tsbDiagramDoLayout.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.tsbDiagramDoLayout.Image = ModelDesigner.Properties.Resources.LayoutDiagram;
        this.tsbDiagramDoLayout.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tsbDiagramDoLayout.Name = "tsbDiagramDoLayout";
        this.tsbDiagramDoLayout.Size = new System.Drawing.Size(23, 22);
        this.tsbDiagramDoLayout.Text = "Layout Diagram";
        // 
        // toolStripSeparator15
        // 
        this.toolStripSeparator15.Name = "toolStripSeparator15";
        this.toolStripSeparator15.Size = new System.Drawing.Size(6, 25);
        // 
        // tsbDiagramZoomIn
        // 
        this.tsbDiagramZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.tsbDiagramZoomIn.Image = ModelDesigner.Properties.Resources.ZoomIn;
        this.tsbDiagramZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tsbDiagramZoomIn.Name = "tsbDiagramZoomIn";
        this.tsbDiagramZoomIn.Size = new System.Drawing.Size(23, 22);
        this.tsbDiagramZoomIn.Text = "Zoom In";
        // 
        // tsbDiagramZoomOut
        // 
        this.tsbDiagramZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.tsbDiagramZoomOut.Image = ModelDesigner.Properties.Resources.zoomOut;
        this.tsbDiagramZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tsbDiagramZoomOut.Name = "tsbDiagramZoomOut";
        this.tsbDiagramZoomOut.Size = new System.Drawing.Size(23, 22);
        this.tsbDiagramZoomOut.Text = "Zoom Out";
        // 
        // tsbDiagramActualSize
        // 
        this.tsbDiagramActualSize.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.tsbDiagramActualSize.Image = ModelDesigner.Properties.Resources.ActualSize;
        this.tsbDiagramActualSize.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tsbDiagramActualSize.Name = "tsbDiagramActualSize";
        this.tsbDiagramActualSize.Size = new System.Drawing.Size(23, 22);
        this.tsbDiagramActualSize.Text = "Actual Size";
        // 
        // tsbDiagramFitToWindow
        // 
        this.tsbDiagramFitToWindow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.tsbDiagramFitToWindow.Image = ModelDesigner.Properties.Resources.ZoomToFit;
        this.tsbDiagramFitToWindow.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tsbDiagramFitToWindow.Name = "tsbDiagramFitToWindow";
        this.tsbDiagramFitToWindow.Size = new System.Drawing.Size(23, 22);
        this.tsbDiagramFitToWindow.Text = "Fit To Window";
        // 
        // statusStrip1
        // 
        this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslStatus,
            this.tspbProgress,
            this.tsslErrors,
            this.tsslWarnings,
            this.tsslHints});
        this.statusStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
        this.statusStrip1.Location = new System.Drawing.Point(0, 504);
        this.statusStrip1.Name = "statusStrip1";
        this.statusStrip1.ShowItemToolTips = true;
        this.statusStrip1.Size = new System.Drawing.Size(746, 22);
        this.statusStrip1.Stretch = false;
        this.statusStrip1.TabIndex = 7;
        this.statusStrip1.Text = "statusStrip1";
        // 
        // tsslStatus
        // 
        this.tsslStatus.BackColor = System.Drawing.SystemColors.Control;
        this.tsslStatus.Margin = new System.Windows.Forms.Padding(5, 1, 0, 1);
        this.tsslStatus.Name = "tsslStatus";
        this.tsslStatus.Size = new System.Drawing.Size(0, 20);
        // 
        // tspbProgress
        // 
        this.tspbProgress.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
        this.tspbProgress.AutoSize = false;
        this.tspbProgress.Name = "tspbProgress";
        this.tspbProgress.Size = new System.Drawing.Size(100, 17);
        this.tspbProgress.Value = 50;
        this.tspbProgress.Visible = false;
        // 
        // tsslErrors
        // 
        this.tsslErrors.BackColor = System.Drawing.SystemColors.Control;
        this.tsslErrors.Image = ModelDesigner.Properties.Resources.ModelError;
        this.tsslErrors.Name = "tsslErrors";
        this.tsslErrors.Size = new System.Drawing.Size(16, 17);
        this.tsslErrors.Visible = false;
        // 
        // tsslWarnings
        // 
        this.tsslWarnings.BackColor = System.Drawing.SystemColors.Control;
        this.tsslWarnings.Image = ModelDesigner.Properties.Resources.ModelWarning;
        this.tsslWarnings.Name = "tsslWarnings";
        this.tsslWarnings.Size = new System.Drawing.Size(16, 17);
        this.tsslWarnings.Visible = false;
        // 
        // tsslHints
        // 
        this.tsslHints.BackColor = System.Drawing.SystemColors.Control;
        this.tsslHints.Image = ModelDesigner.Properties.Resources.ModelHint;
        this.tsslHints.Name = "tsslHints";
        this.tsslHints.Size = new System.Drawing.Size(16, 17);
        this.tsslHints.Visible = false;
        // 
        // cmsWindow
        // 
        this.cmsWindow.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiWindowFloating2,
            this.tsmiWindowDockable2,
            this.tsmiWindowAutoHide2,
            this.tsmiWindowHide2});
        this.cmsWindow.Name = "contextMenuStrip1";
        this.cmsWindow.Size = new System.Drawing.Size(133, 92);
        // 
        // tsmiWindowFloating2
        // 
        this.tsmiWindowFloating2.Name = "tsmiWindowFloating2";
        this.tsmiWindowFloating2.Size = new System.Drawing.Size(132, 22);
        this.tsmiWindowFloating2.Text = "Floating";
        // 
        // tsmiWindowDockable2
        // 
        this.tsmiWindowDockable2.Name = "tsmiWindowDockable2";
        this.tsmiWindowDockable2.Size = new System.Drawing.Size(132, 22);
        this.tsmiWindowDockable2.Text = "Dockable";
        // 
        // tsmiWindowAutoHide2
        // 
        this.tsmiWindowAutoHide2.Name = "tsmiWindowAutoHide2";
        this.tsmiWindowAutoHide2.Size = new System.Drawing.Size(132, 22);
        this.tsmiWindowAutoHide2.Text = "Auto Hide";
        // 
        // tsmiWindowHide2
        // 
        this.tsmiWindowHide2.Name = "tsmiWindowHide2";
        this.tsmiWindowHide2.Size = new System.Drawing.Size(132, 22);
        this.tsmiWindowHide2.Text = "Hide";
        // 
        // formIDE
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.SystemColors.AppWorkspace;
        this.ClientSize = new System.Drawing.Size(746, 526);
        this.Controls.Add(dockContainer2);
        this.Controls.Add(dockContainer1);
        this.Controls.Add(dockContainer3);
        this.Controls.Add(this.toolStripContainer1);
        this.Controls.Add(this.statusStrip1);
        this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.MainMenuStrip = this.menuStrip1;
        this.Name = "formIDE";
        this.Text = "Karvonite Model Designer";
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.formIDE_FormClosing);
        this.Load += new EventHandler(this.formIDE_Load);
        dockContainer2.ResumeLayout(false);
        this.dwModelView.ResumeLayout(false);
        dockContainer1.ResumeLayout(false);
        this.dwPropertiesWindow.ResumeLayout(false);
        this.dwDiagramOverview.ResumeLayout(false);
        dockContainer3.ResumeLayout(false);
        this.dwErrorList.ResumeLayout(false);
        this.dwFindElementResults.ResumeLayout(false);
        this.menuStrip1.ResumeLayout(false);
        this.menuStrip1.PerformLayout();
        this.tsMain.ResumeLayout(false);
        this.tsMain.PerformLayout();
        this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
        this.toolStripContainer1.TopToolStripPanel.PerformLayout();
        this.toolStripContainer1.ResumeLayout(false);
        this.toolStripContainer1.PerformLayout();
        this.tsDiagram.ResumeLayout(false);
        this.tsDiagram.PerformLayout();
        this.statusStrip1.ResumeLayout(false);
        this.statusStrip1.PerformLayout();
        this.cmsWindow.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();

        }
        #endregion
    }
}
