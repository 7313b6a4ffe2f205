/*
 * Hosts a ModelingSurface that edits one diagram of the shared IDE model, and acts as that
 * diagram's client for the Properties window. The constructor builds the context menu, ties each
 * menu item to a named IDE command and creates the surface; SetDiagram then binds a diagram and
 * subscribes to model events that refresh the title. Selection flows both ways: surface selection
 * changes make this document the Properties window client, while SelectObject pushes the window's
 * choice back into the diagram. The selecting and deleting flags stop those two paths from echoing
 * into each other. Model elements dragged onto empty space become node shapes at the drop point,
 * and multi-shape edits such as delete, collapse and expand are grouped into single undo scopes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using GalraLio.Karvonite.Modeling;
using GalraLio.Karvonite.Modeling.Diagrams;
using GalraLio.Karvonite.Modeling.Diagrams.BasicShapes;
using GalraLio.Karvonite.Modeling.Diagrams.Presentation;
using GalraLio.Environment;
using ModelDesigner.Presentation;

namespace ModelDesigner.Documents
{
	/// <summary>
	/// Defines the document that edits a diagram on a ModelingSurface.
	/// </summary>
    public class DiagramDocument : IDEDocument, IPropertiesWindowClient
	{
		#region Private Members

		/// <summary>
		/// Tested against QueryContinueDragEventArgs.KeyState, where the WinForms key-state flag 32
		/// marks the ALT key.
		/// </summary>
		const int AltKeyState = 32;

		/// <summary>
		/// Static, so every diagram document prints with the same PageSettings object, and any
		/// change made through it is seen by all of them.
		/// </summary>
		static PageSettings pageSettings;
		/// <summary>
		/// True only while DeleteCore removes elements, so each removal's SelectionChanged does not
		/// call OnSelect; DeleteCore calls it once at the end instead.
		/// </summary>
		bool deleting;
		/// <summary>
		/// Set from the drag data on DragEnter, read by DragOver to pick the effect and by DragDrop
		/// to add the shape, and cleared on drop or leave.
		/// </summary>
		ModelElement dragElement;
        /// <summary>
        /// Static, so it holds the position of whichever document's context menu opened last, in
        /// that document's client coordinates.
        /// </summary>
        static Point lastPopupPoint;
		/// <summary>
		/// True while SelectObject changes the selection for the Properties window, so the
		/// resulting SelectionChanged does not reassign the client.
		/// </summary>
		bool selecting;
		ModelingSurface surface;

		#endregion //Private Members

		#region Designer Members

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenuStrip cmsSurface;
		private System.Windows.Forms.ToolStripMenuItem tsmiAddClass;
		private System.Windows.Forms.ToolStripMenuItem tsmiAddComment;
		private System.Windows.Forms.ToolStripMenuItem tsmiAddProperty;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator14;
		private System.Windows.Forms.ToolStripMenuItem tsmiZoom;
		private System.Windows.Forms.ToolStripMenuItem tsmiZoomIn;
		private System.Windows.Forms.ToolStripMenuItem tsmiZoomOut;
		private System.Windows.Forms.ToolStripMenuItem tsmiActualSize;
		private System.Windows.Forms.ToolStripMenuItem tsmiFitToWindow;
		private System.Windows.Forms.ToolStripMenuItem tsmiLayout;
		private System.Windows.Forms.ToolStripMenuItem tsmiDoLayout;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator17;
		private System.Windows.Forms.ToolStripMenuItem tsmiOptimizeSizes;
		private System.Windows.Forms.ToolStripMenuItem tsmiRerouteLinks;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator16;
		private System.Windows.Forms.ToolStripMenuItem tsmiSelectOnModelView;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator34;
		private System.Windows.Forms.ToolStripMenuItem tsmiCollapse;
		private System.Windows.Forms.ToolStripMenuItem tsmiExpand;
		private System.Windows.Forms.ToolStripMenuItem tsmiOptimizeSize;
		private System.Windows.Forms.ToolStripMenuItem tsmiRerouteLink;
		private System.Windows.Forms.ToolStripMenuItem tsmiExportToImage;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator31;
		private System.Windows.Forms.ToolStripMenuItem tsmiDeleteFromView;
		private System.Windows.Forms.ToolStripMenuItem tsmiRename;
		private System.Windows.Forms.ToolStripMenuItem tsmiDelete;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem tsmiPropertiesWindow;
		private System.Windows.Forms.ToolStripMenuItem tsmiSelectAll;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;

		#endregion //Designer Members

		#region Constructor

		static DiagramDocument()
		{
			// setup default page settings
			pageSettings = new PageSettings();
			// Margins are in hundredths of an inch, so 25 is a quarter inch on each side. They are
			// set, not read: under Mono reading Margins throws when no printer is installed.
			pageSettings.Margins = new Margins(25, 25, 25, 25);
		}

		/// <summary>
		/// Initializes a new instance of the DiagramDocument class.
		/// </summary>
		public DiagramDocument()
		{
			// Must run first: RegisterCommands and CreateModelingSurface use the menu items and
			// cmsSurface created here.
			InitializeComponent();

			if (!DesignMode)
			{
				RegisterCommands();
				CreateModelingSurface();

				// Removed again in Dispose; after an undo it rebinds the surface to the diagram or
				// closes the document.
				IDE.Model.Undone += ModelUndoneHandler;
			}
		}

		#endregion //Constructor

		#region IPropertiesWindowClient Members

		/// <summary>
		/// Returns the kind for the specified object.
		/// </summary>
		/// <param name="item">Object to be checked for kind.</param>
		/// <returns>Kind of object specified by the item parameter.</returns>
		string IPropertiesWindowClient.GetObjectKind(object item)
		{
			// A ModelElement reports its own Kind; a Diagram reports the DisplayNameAttribute on
			// its runtime type; anything else, or a diagram type without the attribute, gives an
			// empty string.
			if (item is ModelElement)
				return (item as ModelElement).Kind;
			else if (item is Diagram)
			{
				System.ComponentModel.DisplayNameAttribute attribute =
					(DisplayNameAttribute)Attribute.GetCustomAttribute(
					item.GetType(),
					typeof(DisplayNameAttribute));

				if (attribute != null)
					return attribute.DisplayName;
				else
					return "";
			}
			else
				return "";
		}

		/// <summary>
		/// Returns the non-qualified name for the specified object.
		/// </summary>
		/// <param name="item">Object to be checked for name.</param>
		/// <returns>Name of object specified by the item parameter.</returns>
		string IPropertiesWindowClient.GetObjectName(object item)
		{
			if (item is ModelElement)
				return (item as ModelElement).DisplayName;
			else if (item is Diagram)
				return "Diagram Surface";
			else
				return "";
		}

		/// <summary>
		/// Returns the list of objects for this document.
		/// </summary>
		/// <returns>List of objects for this document in array format.</returns>
		object[] IPropertiesWindowClient.GetObjectList()
		{
			// Order is the diagram, then each shape's element, then the selected element if no
			// shape already supplied it, so the selection is always listed.
			List<object> list = new List<object>();

			// add diagram
			list.Add(Diagram);

			// add shapes
			foreach (Shape shape in Diagram.AllShapes)
				list.Add(shape.Element);

			// add selected element (if not contained)
			if (Diagram.SelectedElement != null &&
				!list.Contains(Diagram.SelectedElement))
				list.Add(Diagram.SelectedElement);

			// return objects as array
			object[] objects = new object[list.Count];
			for (int i = 0; i < list.Count; i++)
				objects[i] = list[i];
			return objects;
		}

		/// <summary>
		/// Returns the array of selected objects for the Properties Window.
		/// </summary>
		/// <returns>Array of selected objects.</returns>
		object[] IPropertiesWindowClient.GetSelectedObjects()
		{
			// With nothing selected the diagram itself is shown, which matches how SelectObject
			// handles a non-element item.
			if (Diagram.SelectedElements.Count > 0)
				return Diagram.GetSelectedElements();
			else
				return new object[] { Diagram };
		}

		/// <summary>
		/// Selects the specified object in this document.
		/// </summary>
		/// <param name="item">Object to be selected in this document.</param>
		void IPropertiesWindowClient.SelectObject(object item)
		{
			// Set before ClearSelection so its SelectionChanged events are ignored, and reset in
			// finally even if selecting throws. A non-ModelElement item such as the diagram leaves
			// the selection empty.
			selecting = true;

			try
			{
				ModelElement element = item as ModelElement;
				Diagram.ClearSelection();
				if (element != null)
					Diagram.SelectElement(element);
			}
			finally
			{
				selecting = false;
			}
		}

		#endregion //IPropertiesWindowClient Members

		#region Private Methods

		void CreateModelingSurface()
		{
			// create ModelingSurface
			surface = new ModelingSurface();
			// The surface owns the context menu, so right-clicks anywhere on the diagram open
			// cmsSurface.
			surface.ContextMenuStrip = cmsSurface;
			surface.AllowDrop = true;
			surface.Dock = DockStyle.Fill;
			surface.DragEnter += ModelingSurfaceDragEnterHandler;
			surface.DragDrop += ModelingSurfaceDragDropHandler;
			// Clears the element so a later DragOver does not act on an element that has already
			// left.
			surface.DragLeave += delegate { dragElement = null; };
			surface.DragOver += ModelingSurfaceDragOverHandler;
			surface.QueryContinueDrag += ModelingSurfaceQueryContinueDragHandler;
			surface.SelectionChanged += ModelingSurfaceSelectionChangedHandler;
			Controls.Add(surface);
			// Puts the Fill-docked surface first in the z-order, so it fills only the space left
			// by any other docked controls.
			surface.BringToFront();
		}

		void ModelUndoneHandler(object sender, EventArgs e)
		{
			// DocumentGuid still reads the diagram currently on the surface. If the undo removed
			// that diagram from the model, the document closes; otherwise the surface is given the
			// diagram the model now holds.
			Diagram diagram = IDE.Model.FindDiagram(DocumentGuid);

			if (diagram != null)
				surface.Diagram = diagram;
			else
				IDE.DocumentManager.Close(this);

			// Refreshes the Properties window and commands only when this document has focus, so
			// undo does not steal the client from another window.
			if (Focused || surface.Focused)
				OnSelect();
		}

		void ModelingSurfaceDragDropHandler(object sender, DragEventArgs e)
		{
			// adjust X and Y for scrolling
			Point point = surface.PointToClient(new Point(e.X, e.Y));
			// Screen coordinates become surface client coordinates, then diagram coordinates that
			// include the scroll offset.
			point = surface.GetAbsolutePoint(point);

			// add NodeShape to surface
			NodeShape shape = surface.Diagram.Add(dragElement) as NodeShape;
			// Only a NodeShape is moved to the drop point; any other result of Add keeps the
			// position Add gave it.
			if (shape != null)
			{
				shape.Left = point.X;
				shape.Top = point.Y;
			}

			// end drag drop
			dragElement = null;
		}

		void ModelingSurfaceDragEnterHandler(object sender, DragEventArgs e)
		{
			// Data that is not a ModelElement gives null, which DragOver then refuses.
			dragElement = e.Data.GetData(typeof(ModelElement)) as ModelElement;
		}

		/// <summary>
		/// A drop is allowed only over empty space, for an element that has a ShapeType and is not
		/// already on this diagram; otherwise the effect is None and no drop is delivered.
		/// </summary>
		void ModelingSurfaceDragOverHandler(object sender, DragEventArgs e)
		{
			// determine drag/drop effect
			if (surface.GetShapeAt(surface.PointToClient(new Point(e.X, e.Y))) == null)
				if (dragElement != null &&
					dragElement.ShapeType != null &&
					!surface.Diagram.ContainsShape(dragElement))
					e.Effect = DragDropEffects.Link;
				else
					e.Effect = DragDropEffects.None;
			else
				e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Raised while the surface is the drag source; the drag is cancelled on every check in
		/// which the Alt bit is clear.
		/// </summary>
		void ModelingSurfaceQueryContinueDragHandler(object sender, QueryContinueDragEventArgs e)
		{
			// if ALT is not pressed, cancel DragDrop
			if ((e.KeyState & AltKeyState) == 0)
				e.Action = DragAction.Cancel;
		}

		void ModelingSurfaceSelectionChangedHandler(object sender, EventArgs e)
		{
			// Only user-driven changes on the focused surface are reported; programmatic ones from
			// SelectObject or DeleteCore are skipped.
			if (!selecting && !deleting && surface.Focused)
				OnSelect();
		}

		void OnSelect()
		{
			IDE.PropertiesWindow.Client = this;
			// Re-evaluates command states, since what can be deleted, collapsed or expanded
			// depends on the new selection.
			IDE.Commands.UpdateCommands();
		}

		void RegisterCommands()
		{
			CommandManager cm = IDE.Commands;
			// Each menu item becomes a client of the IDE command with that name, so the command
			// manager drives it; only Rename also has a Click handler of its own.
			cm["Edit.Delete"].AddClient(tsmiDelete);
			cm["Edit.SelectAll"].AddClient(tsmiSelectAll);
			cm["View.PropertiesWindow"].AddClient(tsmiPropertiesWindow);
			cm["Diagram.AddClass"].AddClient(tsmiAddClass);
			cm["Diagram.AddComment"].AddClient(tsmiAddComment);
			cm["Diagram.AddProperty"].AddClient(tsmiAddProperty);
			cm["Diagram.Collapse"].AddClient(tsmiCollapse);
			cm["Diagram.DeleteFromView"].AddClient(tsmiDeleteFromView);
			cm["Diagram.Expand"].AddClient(tsmiExpand);
			cm["Diagram.ExportToImage"].AddClient(tsmiExportToImage);
			cm["Diagram.Layout"].AddClient(tsmiLayout);
			cm["Diagram.Layout.DoLayout"].AddClient(tsmiDoLayout);
			cm["Diagram.Layout.OptimizeSizes"].AddClient(tsmiOptimizeSizes);
			cm["Diagram.Layout.RerouteLinks"].AddClient(tsmiRerouteLinks);
			cm["Diagram.OptimizeSize"].AddClient(tsmiOptimizeSize);
			cm["Diagram.Rename"].AddClient(tsmiRename);
			cm["Diagram.RerouteLink"].AddClient(tsmiRerouteLink);
			cm["Diagram.SelectOnModelView"].AddClient(tsmiSelectOnModelView);
			cm["Diagram.Zoom"].AddClient(tsmiZoom);
			cm["Diagram.Zoom.ActualSize"].AddClient(tsmiActualSize);
			cm["Diagram.Zoom.FitToWindow"].AddClient(tsmiFitToWindow);
			cm["Diagram.Zoom.ZoomIn"].AddClient(tsmiZoomIn);
			cm["Diagram.Zoom.ZoomOut"].AddClient(tsmiZoomOut);
		}

		#endregion //Private Methods

		#region Protected Methods

		/// <summary>
		/// Indicates whether delete operation is enabled.
		/// </summary>
		protected override bool CanDeleteCore
		{
			get 
			{ 
				// Only the primary SelectedElement is checked for being a relationship, and
				// deletion is blocked while an in-place edit is open.
				return Diagram.SelectedElements.Count > 0 &&
					!(Diagram.SelectedElement is IRelationship) &&
					!surface.IsEditing; 
			}
		}

		/// <summary>
		/// Indicates whether Print is enabled.
		/// </summary>
		protected override bool CanPrintCore
		{
			get { return true; }
		}

		/// <summary>
		/// Indicates whether select all operation is enabled.
		/// </summary>
		protected override bool CanSelectAllCore
		{
			// True as soon as the diagram has at least one shape.
			get { return Diagram.GetShapes().Length > 0; }
		}

		/// <summary>
		/// Deletes selected elements from surface.
		/// </summary>
		protected override void DeleteCore()
		{
			// if no selection, ignore
			if (Diagram.SelectedElements.Count == 0)
				return;

			// confirm deletion, naming the element when only one is selected
			ModelElement[] elements = Diagram.GetSelectedElements();
			// With several elements selected, element is null, so the dialog and undo text stay
			// generic: three selected gives "Delete 3 Elements", while one named Order gives
			// "Delete 'Order'".
			ModelElement element = elements.Length == 1 ? elements[0] : null;
			if (Dialogs.ConfirmElementDeletion(element))
			{
				// what is the description?
				string description;
				if (element != null)
					description = string.Format("Delete '{0}'", element.DisplayName);
				else
					description = string.Format("Delete {0} Elements", elements.Length);

				deleting = true;
				// All deletions fall into one undo scope, so a single undo restores every element;
				// finally closes the scope and clears the flag even if a Delete throws.
				IDE.Model.UndoEngine.BeginUndoScope(description);

				try
				{
					// delete each item
					foreach (ModelElement selected in elements)
						selected.Delete();
				}
				finally
				{
					IDE.Model.UndoEngine.EndUndoScope();
					deleting = false;
				}

				// Called once here because the deleting flag suppressed OnSelect during the loop.
				OnSelect();
			}
		}

		/// <summary>
		/// Gets the default page settings for document page printing.
		/// </summary>
		protected override PageSettings PageSettingsCore
		{
			get { return pageSettings; }
		}

		/// <summary>
		/// Prints the current document.
		/// </summary>
		protected override void PrintCore()
		{
			using (PrintDiagramForm printForm = new PrintDiagramForm())
			{
				printForm.PageSettings = ((IFileCommands)this).PageSettings;
				printForm.ShowDialog();
			}
		}

		/// <summary>
		/// Selects all elements on the surface.
		/// </summary>
		protected override void SelectAllCore()
		{
			Diagram.SelectAll();
		}

		/// <summary>
		/// Releases the resources used by this document.
		/// </summary>
		/// <param name="disposing">True to release managed resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			// The model outlives its documents, so its handlers are removed here.
			if (disposing && Model != null)
			{
				Model.Undone -= ModelUndoneHandler;
				Model.Changed -= ModelChangedHandler;
				Model.Saved -= ModelChangedHandler;
				Model.Undone -= ModelChangedHandler;
			}
			base.Dispose(disposing);
		}

		#endregion //Protected Methods

		#region Internal Properties

		internal void BeginEdit(ModelElement element)
		{
			surface.BeginEdit(element);
		}

		internal void CollapseSelectedShapes()
		{
			// see if all shapes are collapsed - if so, there is no work to do
			bool collapse = false;
			// Stops at the first expanded NodeShape; if none is expanded, no undo scope is opened,
			// so no empty undo entry is recorded.
			foreach (NodeShape shape in Diagram.SelectedShapes.OfType<NodeShape>())
				if (shape.IsExpanded)
				{
					collapse = true;
					break;
				}

			if (!collapse)
				return;

			// collapse all selected shapes
			IDE.Model.UndoEngine.BeginUndoScope("Collapse Shape" + 
				(Diagram.SelectedShapes.Count == 1 ? "" : "s"));

			try
			{
				foreach (NodeShape shape in Diagram.SelectedShapes.OfType<NodeShape>())
					shape.Collapse();
			}
			finally
			{
				IDE.Model.UndoEngine.EndUndoScope();
			}
		}

		/// <summary>
		/// Gets the Diagram implemented by the ModelingSurface.
		/// </summary>
		internal Diagram Diagram
		{
			// Null until CreateModelingSurface has run.
			get { return surface != null ? surface.Diagram : null; }
		}

		internal override Image DocumentImage
		{
			get { return ModelDesigner.Properties.Resources.ClassDiagram; }
		}

		/// <summary>
		/// Gets a GUID identifying this document (the GUID of its diagram).
		/// </summary>
		internal override Guid DocumentGuid
		{
			// Follows the bound diagram; ModelUndoneHandler uses it to find the diagram again in
			// the model after an undo.
			get { return Diagram.Guid; }
		}

		/// <summary>
		/// Gets the title of this document.
		/// </summary>
		internal override string DocumentTitle
		{
			// The title is the name of the diagram's owner, not of the diagram.
			get { return Diagram.Owner.Name; }
		}

		/// <summary>
		/// Gets the type of this document.
		/// </summary>
		internal override string DocumentType
		{
			get { return "Diagram"; }
		}

		internal void ExpandSelectedShapes()
		{
			// see if all shapes are expanded - if so, there is no work to do
			bool expand = false;
			// Mirrors CollapseSelectedShapes: no undo scope unless at least one selected NodeShape
			// is collapsed.
			foreach (NodeShape shape in Diagram.SelectedShapes.OfType<NodeShape>())
				if (!shape.IsExpanded)
				{
					expand = true;
					break;
				}

			if (!expand)
				return;

			// expand all selected shapes
			IDE.Model.UndoEngine.BeginUndoScope("Expand Shape" +
				(Diagram.SelectedShapes.Count == 1 ? "" : "s"));

			try
			{
				foreach (NodeShape shape in Diagram.SelectedShapes.OfType<NodeShape>())
					shape.Expand();
			}
			finally
			{
				IDE.Model.UndoEngine.EndUndoScope();
			}
		}

		internal void FitToWindow()
		{
			surface.FitToWindow();
		}

		/// <summary>
		/// Gets the last point of the context menu Point property.
		/// </summary>
		internal static Point LastPopupPoint
		{
			get { return lastPopupPoint; }
		}

		/// <summary>
		/// Determines whether there are unsaved changes.
		/// </summary>
		internal override bool Modified
		{
			get { return Diagram.Modified; }
		}

        internal void SelectElement(ModelElement element)
        {
            if (element == null)
                return;

            // Null is ignored above; after selecting, the surface scrolls so the selection is in
            // view.
            Diagram.SelectElement(element);
            surface.EnsureVisibleSelection();
        }

        /// <summary>
		/// Sets the current diagram edited by this document.
		/// </summary>
		/// <param name="diagram">Diagram to be edited by this document.</param>
		internal void SetDiagram(Diagram diagram)
		{
			// Each call adds three more handlers, removed only when the document is disposed, so
			// this should be called once per document.
			surface.Diagram = diagram;
			IDE.Model.Changed += ModelChangedHandler;
			IDE.Model.Saved += ModelChangedHandler;
			IDE.Model.Undone += ModelChangedHandler;
		}

		private void ModelChangedHandler(object sender, EventArgs e)
		{
			// Runs on every model change, save and undo, so the title follows the model's state.
			UpdateTitle();
		}

		#endregion //Internal Properties

		#region Event Handlers

		private void cmsSurface_Opening(object sender, CancelEventArgs e)
		{
			// Runs on every opening, so separators are rechecked against the items visible at that
			// moment.
			CommandManager.HideDummySeparators(cmsSurface.Items);
		}

		private void cmsSurface_Opened(object sender, EventArgs e)
		{
			// cmsSurface.Location is the menu's screen position; it is stored relative to this
			// control.
			lastPopupPoint = this.PointToClient(cmsSurface.Location);
		}

		private void tsmiRename_Click(object sender, EventArgs e)
		{
			surface.BeginEdit();
		}

		private void DiagramDocument_Enter(object sender, EventArgs e)
		{
			// Only sets the Properties window client; unlike OnSelect it does not refresh command
			// states.
			IDE.PropertiesWindow.Client = this;
		}
		#endregion //Event Handlers

		#region Component Designer generated code

		/// <summary>
		/// Lays out the context menu and its Zoom and Layout submenus; apart from Rename, items get
		/// their behaviour from RegisterCommands, not from Click handlers here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.cmsSurface = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiZoom = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiLayout = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator17 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiOptimizeSizes = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiRerouteLinks = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripSeparator34 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiCollapse = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiExpand = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiSelectAll = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator31 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiAddClass = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAddComment = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAddProperty = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiZoomIn = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiZoomOut = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiActualSize = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiFitToWindow = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiDoLayout = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiSelectOnModelView = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiOptimizeSize = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiRerouteLink = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiExportToImage = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiDeleteFromView = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiRename = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiPropertiesWindow = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.cmsSurface.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmsSurface
			// 
			this.cmsSurface.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.tsmiAddClass,
				this.tsmiAddComment,
				this.tsmiAddProperty,
				this.toolStripSeparator14,
				this.tsmiZoom,
				this.tsmiLayout,
				this.toolStripSeparator16,
				this.tsmiSelectOnModelView,
				this.toolStripSeparator34,
				this.tsmiCollapse,
				this.tsmiExpand,
				this.tsmiOptimizeSize,
				this.tsmiRerouteLink,
				this.tsmiExportToImage,
				this.toolStripSeparator3,
				this.tsmiSelectAll,
				this.toolStripSeparator31,
				this.tsmiDelete,
				this.tsmiDeleteFromView,
				this.tsmiRename,
				this.toolStripSeparator1,
				this.tsmiPropertiesWindow});
			this.cmsSurface.Name = "cmsSurface";
			this.cmsSurface.Size = new System.Drawing.Size(186, 392);
			this.cmsSurface.Opened += new System.EventHandler(this.cmsSurface_Opened);
			this.cmsSurface.Opening += new System.ComponentModel.CancelEventHandler(this.cmsSurface_Opening);
			// 
			// toolStripSeparator14
			// 
			this.toolStripSeparator14.Name = "toolStripSeparator14";
			this.toolStripSeparator14.Size = new System.Drawing.Size(182, 6);
			// 
			// tsmiZoom
			// 
			this.tsmiZoom.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.tsmiZoomIn,
				this.tsmiZoomOut,
				this.tsmiActualSize,
				this.tsmiFitToWindow});
			this.tsmiZoom.Name = "tsmiZoom";
			this.tsmiZoom.Size = new System.Drawing.Size(185, 22);
			this.tsmiZoom.Text = "Zoom";
			// 
			// tsmiLayout
			// 
			this.tsmiLayout.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.tsmiDoLayout,
				this.toolStripSeparator17,
				this.tsmiOptimizeSizes,
				this.tsmiRerouteLinks});
			this.tsmiLayout.Name = "tsmiLayout";
			this.tsmiLayout.Size = new System.Drawing.Size(185, 22);
			this.tsmiLayout.Text = "Layout";
			// 
			// toolStripSeparator17
			// 
			this.toolStripSeparator17.Name = "toolStripSeparator17";
			this.toolStripSeparator17.Size = new System.Drawing.Size(150, 6);
			// 
			// tsmiOptimizeSizes
			// 
			this.tsmiOptimizeSizes.Name = "tsmiOptimizeSizes";
			this.tsmiOptimizeSizes.Size = new System.Drawing.Size(153, 22);
			this.tsmiOptimizeSizes.Text = "Optimize Sizes";
			// 
			// tsmiRerouteLinks
			// 
			this.tsmiRerouteLinks.Name = "tsmiRerouteLinks";
			this.tsmiRerouteLinks.Size = new System.Drawing.Size(153, 22);
			this.tsmiRerouteLinks.Text = "Reroute Links";
			// 
			// toolStripSeparator16
			// 
			this.toolStripSeparator16.Name = "toolStripSeparator16";
			this.toolStripSeparator16.Size = new System.Drawing.Size(182, 6);
			// 
			// toolStripSeparator34
			// 
			this.toolStripSeparator34.Name = "toolStripSeparator34";
			this.toolStripSeparator34.Size = new System.Drawing.Size(182, 6);
			// 
			// tsmiCollapse
			// 
			this.tsmiCollapse.Name = "tsmiCollapse";
			this.tsmiCollapse.Size = new System.Drawing.Size(185, 22);
			this.tsmiCollapse.Text = "Collapse";
			// 
			// tsmiExpand
			// 
			this.tsmiExpand.Name = "tsmiExpand";
			this.tsmiExpand.Size = new System.Drawing.Size(185, 22);
			this.tsmiExpand.Text = "Expand";
			// 
			// tsmiSelectAll
			// 
			this.tsmiSelectAll.Name = "tsmiSelectAll";
			this.tsmiSelectAll.Size = new System.Drawing.Size(185, 22);
			this.tsmiSelectAll.Text = "Select All";
			// 
			// toolStripSeparator31
			// 
			this.toolStripSeparator31.Name = "toolStripSeparator31";
			this.toolStripSeparator31.Size = new System.Drawing.Size(182, 6);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(182, 6);
			// 
			// tsmiAddClass
			// 
			this.tsmiAddClass.Image = ModelDesigner.Properties.Resources.Class;
			this.tsmiAddClass.Name = "tsmiAddClass";
			this.tsmiAddClass.Size = new System.Drawing.Size(185, 22);
			this.tsmiAddClass.Text = "Add Class";
			// 
			// tsmiAddComment
			// 
			this.tsmiAddComment.Image = ModelDesigner.Properties.Resources.Comment;
			this.tsmiAddComment.Name = "tsmiAddComment";
			this.tsmiAddComment.Size = new System.Drawing.Size(185, 22);
			this.tsmiAddComment.Text = "Add Comment";
			// 
			// tsmiAddProperty
			// 
			this.tsmiAddProperty.Image = ModelDesigner.Properties.Resources.Property;
			this.tsmiAddProperty.Name = "tsmiAddProperty";
			this.tsmiAddProperty.Size = new System.Drawing.Size(185, 22);
			this.tsmiAddProperty.Text = "Add Property";
			// 
			// tsmiZoomIn
			// 
			this.tsmiZoomIn.Image = ModelDesigner.Properties.Resources.ZoomIn;
			this.tsmiZoomIn.Name = "tsmiZoomIn";
			this.tsmiZoomIn.Size = new System.Drawing.Size(151, 22);
			this.tsmiZoomIn.Text = "Zoom In";
			// 
			// tsmiZoomOut
			// 
			this.tsmiZoomOut.Image = ModelDesigner.Properties.Resources.zoomOut;
			this.tsmiZoomOut.Name = "tsmiZoomOut";
			this.tsmiZoomOut.Size = new System.Drawing.Size(151, 22);
			this.tsmiZoomOut.Text = "Zoom Out";
			// 
			// tsmiActualSize
			// 
			this.tsmiActualSize.Image = ModelDesigner.Properties.Resources.ActualSize;
			this.tsmiActualSize.Name = "tsmiActualSize";
			this.tsmiActualSize.Size = new System.Drawing.Size(151, 22);
			this.tsmiActualSize.Text = "Actual Size";
			// 
			// tsmiFitToWindow
			// 
			this.tsmiFitToWindow.Image = ModelDesigner.Properties.Resources.ZoomToFit;
			this.tsmiFitToWindow.Name = "tsmiFitToWindow";
			this.tsmiFitToWindow.Size = new System.Drawing.Size(151, 22);
			this.tsmiFitToWindow.Text = "Fit to Window";
			// 
			// tsmiDoLayout
			// 
			this.tsmiDoLayout.Image = ModelDesigner.Properties.Resources.LayoutDiagram;
			this.tsmiDoLayout.Name = "tsmiDoLayout";
			this.tsmiDoLayout.Size = new System.Drawing.Size(153, 22);
			this.tsmiDoLayout.Text = "Do Layout";
			// 
			// tsmiSelectOnModelView
			// 
			this.tsmiSelectOnModelView.Image = ModelDesigner.Properties.Resources.ModelView;
			this.tsmiSelectOnModelView.Name = "tsmiSelectOnModelView";
			this.tsmiSelectOnModelView.Size = new System.Drawing.Size(185, 22);
			this.tsmiSelectOnModelView.Text = "Select on Model View";
			// 
			// tsmiOptimizeSize
			// 
			this.tsmiOptimizeSize.Image = ModelDesigner.Properties.Resources.OptimizeSize;
			this.tsmiOptimizeSize.Name = "tsmiOptimizeSize";
			this.tsmiOptimizeSize.Size = new System.Drawing.Size(185, 22);
			this.tsmiOptimizeSize.Text = "Optimize Size";
			// 
			// tsmiRerouteLink
			// 
			this.tsmiRerouteLink.Image = ModelDesigner.Properties.Resources.RerouteLink;
			this.tsmiRerouteLink.Name = "tsmiRerouteLink";
			this.tsmiRerouteLink.Size = new System.Drawing.Size(185, 22);
			this.tsmiRerouteLink.Text = "Reroute Link";
			// 
			// tsmiExportToImage
			// 
			this.tsmiExportToImage.Image = ModelDesigner.Properties.Resources.ExportToImage;
			this.tsmiExportToImage.Name = "tsmiExportToImage";
			this.tsmiExportToImage.Size = new System.Drawing.Size(185, 22);
			this.tsmiExportToImage.Text = "Export to Image...";
			// 
			// tsmiDelete
			// 
			this.tsmiDelete.Image = ModelDesigner.Properties.Resources.Delete;
			this.tsmiDelete.Name = "tsmiDelete";
			this.tsmiDelete.Size = new System.Drawing.Size(185, 22);
			this.tsmiDelete.Text = "Delete";
			// 
			// tsmiDeleteFromView
			// 
			this.tsmiDeleteFromView.Image = ModelDesigner.Properties.Resources.DeleteFromView;
			this.tsmiDeleteFromView.Name = "tsmiDeleteFromView";
			this.tsmiDeleteFromView.Size = new System.Drawing.Size(185, 22);
			this.tsmiDeleteFromView.Text = "Delete from View";
			// 
			// tsmiRename
			// 
			this.tsmiRename.Image = ModelDesigner.Properties.Resources.Rename;
			this.tsmiRename.Name = "tsmiRename";
			this.tsmiRename.Size = new System.Drawing.Size(185, 22);
			this.tsmiRename.Text = "Rename";
			this.tsmiRename.Click += new System.EventHandler(this.tsmiRename_Click);
			// 
			// tsmiPropertiesWindow
			// 
			this.tsmiPropertiesWindow.Image = ModelDesigner.Properties.Resources.PropertiesWindow;
			this.tsmiPropertiesWindow.Name = "tsmiPropertiesWindow";
			this.tsmiPropertiesWindow.Size = new System.Drawing.Size(185, 22);
			this.tsmiPropertiesWindow.Text = "Properties Window";
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(182, 6);
			// 
			// DiagramDocument
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Name = "DiagramDocument";
			this.Size = new System.Drawing.Size(563, 370);
			this.Enter += new System.EventHandler(this.DiagramDocument_Enter);
			this.cmsSurface.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion //Component Designer generated code
	}
}
