/*
 * Keeps the shapes that show a model element's contents, the current selection of shapes and of
 * items inside shapes, and draws, prints, exports and saves them. Model events add and remove
 * shapes, and the list order of shapes decides hit testing, as the last shape is found first.
 * Changes are batched: BeginUpdate and EndUpdate nest through a counter, and only the outermost
 * EndUpdate runs Update, which builds missing link shapes and raises Updated, and then raises
 * SelectionChanged. Drawing must be bracketed by BeginDraw and EndDraw, which set up a scaled
 * graphics container and then restore it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows.Forms;
using System.Xml;
using GalraLio.Karvonite.Modeling.Diagrams.BasicShapes;

namespace GalraLio.Karvonite.Modeling.Diagrams
{
	/// <summary>
	/// Represents a diagram.
	/// </summary>
	[DisplayName("Diagram")]
	public abstract class Diagram
	{
		#region Private Fields

		/// <summary>
		/// Display options shared by every diagram; this class only stores them.
		/// </summary>
		private static bool hideGradients;
		private static bool hideShadows;
		private static bool hideToolTips;
		/// <summary>
		/// Kind recorded by the outermost BeginUpdate; the outermost EndUpdate passes it to Update,
		/// and kinds given to nested BeginUpdate calls are not used.
		/// </summary>
		private UpdateKind beginUpdateKind;
		/// <summary>
		/// Read-only views of the two selection lists, built on first read and dropped by
		/// EnsureSelectionChanged.
		/// </summary>
		private ReadOnlyModelElementCollection<ModelElement> cachedSelectedElements;
		private ReadOnlyCollection<Shape> cachedSelectedShapes;
		/// <summary>
		/// True between BeginDraw and EndDraw; gates Graphics, Scale and Draw, and makes OnChanged
		/// return without marking the diagram modified.
		/// </summary>
		private bool drawing = false;
		private Guid guid;
		/// <summary>
		/// The target, the container opened on it and its transform before scaling are kept so
		/// EndDraw can restore the caller's state.
		/// </summary>
		private Graphics graphics;
		private GraphicsContainer graphicsContainer;
		private int height;
		private ModelElement highlightedElement;
		/// <summary>
		/// Set for the length of Update, so BeginUpdate and EndUpdate calls made during it leave
		/// the counter alone and cannot start another Update.
		/// </summary>
		private bool ignoreUpdateCounter;
		/// <summary>
		/// True while the reading constructor runs; OnChanged does nothing meanwhile, so loading
		/// does not mark the diagram modified.
		/// </summary>
		private bool initializing;
		/// <summary>
		/// True while RemoveNegativeCoordinates shifts shapes; Update and OnChanged return early
		/// meanwhile.
		/// </summary>
		private bool isRemovingNegativeCoords;
		private Matrix matrix;
		private ModelElement owner;
		private bool modified;
		/// <summary>
		/// When true, selecting a mergable shape adds it to the selection instead of replacing it.
		/// </summary>
		private bool multiSelect;
		private DrawMode outputStyle;
		/// <summary>
		/// Created in Init with the grid size and reset at the start of every drawing.
		/// </summary>
		private PathFinder pathFinder;
		/// <summary>
		/// Set by EnsureSelectionChanged and cleared by the first BeginUpdate of a batch; the
		/// outermost EndUpdate raises SelectionChanged when it is set.
		/// </summary>
		private bool raiseSelectionChanged;
		/// <summary>
		/// Selected items inside a shape can be selected without that shape, so elements and shapes
		/// are tracked apart; SelectShape puts a shape's element in both lists.
		/// </summary>
		private List<ModelElement> selectedElements = new List<ModelElement>();
		private List<Shape> selectedShapes = new List<Shape>();
		/// <summary>
		/// List order is stacking order: GetShapeAt searches from the end, and SelectShape moves a
		/// node to the end.
		/// </summary>
		private List<Shape> shapes = new List<Shape>();
		// The scale of the last drawing; until the diagram is drawn, GetImage() uses actual size.
		private float scale = 1f;
		private bool showGrid = false;
		/// <summary>
		/// Depth of nested BeginUpdate calls.
		/// </summary>
		private int updateCounter;
		private int width;
		/// <summary>
		/// Zoom percent, kept between MinimumZoom and MaximumZoom; zoomScale holds the same value
		/// as a factor, so 150 gives 1.5.
		/// </summary>
		private int zoom = 100;
		private float zoomScale = 1.0f;
		private static string defaultFontName = "Tahoma";
		private static bool enableErrorInsight = true;

		// Grid settings
		private static Color gridBackgroundColor = Color.White;
		/// <summary>
		/// Paint sets for the grid colours, rebuilt by the colour setters and shared by all
		/// diagrams.
		/// </summary>
		private static PaintSet gridBackgroundSet = new PaintSet(Color.White);
		private static Color gridForegroundColor = Color.Gray;
		private static PaintSet gridForegroundSet = new PaintSet(Color.Gray);

		#endregion

		#region Protected Constructors
		/// <summary>
		/// Creates an empty diagram with a new Guid and subscribes to the model's events through
		/// Init.
		/// </summary>
		protected Diagram(ModelElement owner)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}
			this.owner = owner;
			guid = Guid.NewGuid();
			Init();
		}

		/// <summary>
		/// Builds a diagram from a saved Diagram element. The whole read runs inside one batch, so
		/// link creation and Update wait until every shape has been read.
		/// </summary>
		protected Diagram(ModelElement owner, XmlNode node)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}
			if (node == null)
			{
				throw new ArgumentNullException("node");
			}
			this.owner = owner;
			BeginUpdate();
			try
			{
				initializing = true;
				Read(owner.Model, node);
			}
			finally
			{
				// EndUpdate runs Update while initializing is still true, so any OnChanged reached
				// during that update returns early.
				EndUpdate();
				initializing = false;
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Adds a shape unless it, or another shape for the same element, is already present.
		/// Adding a node opens a Full batch so links touching the new node are created when the
		/// batch ends, unless an outer batch is already open, whose kind then applies.
		/// </summary>
		private void Add(Shape shape)
		{
			if (shape == null)
			{
				throw new ArgumentNullException("shape");
			}
			if (shapes.Contains(shape) || ContainsShape(shape.Element))
			{
				return;
			}
			BeginUpdate((shape is NodeShape) ? UpdateKind.Full : UpdateKind.Refresh);
			try
			{
				shapes.Add(shape);
				if (shape is NodeShape)
				{
					// When this Add opened a counted batch, the counter is above zero and this
					// returns at once; links are built when the outermost EndUpdate runs Update.
					UpdateLinks();
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		private void CheckDrawingMode()
		{
			if (!drawing)
			{
				throw new InvalidOperationException("Not in drawing mode.");
			}
		}

		/// <summary>
		/// Instantiates the element's ShapeType by reflection through a constructor taking this
		/// diagram and the element, public or not. Relationships must yield a LinkShape and other
		/// elements a NodeShape; any other type gives null, as does an element with no ShapeType.
		/// </summary>
		private Shape CreateShape(ModelElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			Type shapeType = element.ShapeType;
			if (shapeType == null)
			{
				return null;
			}
			Object[] args;
			if (element is IRelationship)
			{
				args = new Object[] { this, element };
				return Activator.CreateInstance(shapeType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null) as LinkShape;
			}
			else
			{
				args = new Object[] { this, element };
				return Activator.CreateInstance(shapeType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null) as NodeShape;
			}
		}

		/// <summary>
		/// A relationship is added when both of its ends have shapes; otherwise, like any other
		/// element, it is added only when its parent is the owner.
		/// </summary>
		private void ElementAddedHandler(object sender, ModelElementEventArgs e)
		{
			if (e.Element.ShapeType == null)
			{
				return;
			}
			IRelationship relation = e.Element as IRelationship;
			if (relation != null && CanCreateLink(relation))
			{
				Add(e.Element);
			}
			else if (e.Element.Parent == owner)
			{
				Add(e.Element);
			}
		}

		/// <summary>
		/// Drops the cached read-only views so the next read wraps the current lists, and marks
		/// SelectionChanged to be raised by the outermost EndUpdate.
		/// </summary>
		private void EnsureSelectionChanged()
		{
			cachedSelectedElements = null;
			cachedSelectedShapes = null;
			raiseSelectionChanged = true;
		}

		/// <summary>
		/// Places a new node of the element's default size.
		/// </summary>
		private Rectangle FindEmptyArea(ModelElement element)
		{
			return FindEmptyArea(NodeShape.GetDefaultSize(element.ShapeType));
		}

		private Rectangle FindEmptyArea(Size size)
		{
			return FindEmptyArea(size.Width, size.Height);
		}

		/// <summary>
		/// Scans rows from the top-left corner in grid steps, moving right until the box hits no
		/// shape or its right edge reaches the row width, then starting the next row one grid cell
		/// lower. The row width is the diagram width but at least 600. A box 100 wide in a crowded
		/// row is tried at left 0, 12, 24 up to 492; the step to 504 puts its right edge at 604,
		/// past 600, so it goes back to left 0 one row down.
		/// </summary>
		private Rectangle FindEmptyArea(int width, int height)
		{
			int range = Math.Max(this.Width, 600);
			Rectangle bounds = new Rectangle(0, 0, width, height);
			bool ok = false;
			while (!ok)
			{
				if (!IntersectsWithShape(bounds))
				{
					ok = true;
				}
				else
				{
					bounds.Offset(GridSize, 0);
					if (bounds.Right < range)
					{
						// Skips the row change below, so the shifted box is tested next.
						continue;
					}
				}
				if (!ok)
				{
					bounds.Offset(-bounds.Left, 0);
					bounds.Offset(0, GridSize);
				}
			}
			// A box found away from an edge is moved one more grid cell right or down, leaving a
			// gap to the shapes it was pushed past; a box found at 36,0 is returned at 48,0.
			if (bounds.Left > 0)
			{
				bounds.Offset(GridSize, 0);
			}
			if (bounds.Top > 0)
			{
				bounds.Offset(0, GridSize);
			}
			return bounds;
		}

		/// <summary>
		/// Subscribes to the model: bulk changes, loads and refreshes run a full update, which also
		/// creates missing links; removed elements lose their shape; an element moved under the
		/// owner gains one.
		/// </summary>
		private void Init()
		{
			pathFinder = new PathFinder(this, GridSize);
			Model.Changed += delegate
			{
				Update(UpdateKind.Full);
			};
			Model.Loaded += delegate
			{
				Update(UpdateKind.Full);
			};
			Model.Refreshed += delegate
			{
				Update(UpdateKind.Full);
			};
			Model.ElementAdded += new EventHandler<ModelElementEventArgs>(ElementAddedHandler);
			Model.ElementRemoved += delegate(object sender, ModelElementEventArgs e)
			{
				Remove(e.Element);
			};
			Model.ElementParentChanged += delegate(object sender, ModelElementEventArgs e)
			{
				// An element already shown keeps its shape, because Add(Shape) skips the new one.
				if (e.Element.Parent == Owner && e.Element.ShapeType != null)
				{
					Add(e.Element);
				}
			};
		}

		/// <summary>
		/// Tests node and link shapes alike.
		/// </summary>
		private bool IntersectsWithShape(Rectangle bounds)
		{
			foreach (Shape shape in shapes)
			{
				if (shape.IntersectsWith(bounds))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Prints the whole diagram, scaled by GetPrintImage, on a single page.
		/// </summary>
		private void PrintPageHandler(object sender, PrintPageEventArgs e)
		{
			using (Bitmap image = GetPrintImage(e.PageSettings))
			{
				e.Graphics.DrawImage(image, 0, 0);
			}
			e.HasMorePages = false;
		}

		/// <summary>
		/// Init runs first so the read diagram follows the model's events. The owner is then taken
		/// from the saved OwnerId, not from the one given to the constructor. Every attribute read
		/// here must be present, since a missing one makes the Value access throw
		/// NullReferenceException.
		/// </summary>
		private void Read(Model model, XmlNode node)
		{
			if (node.Name != "Diagram")
			{
				throw new InvalidOperationException("Cannot read diagram.");
			}
			Init();
			int ownerId = XmlConvert.ToInt32(node.Attributes["OwnerId"].Value);
			owner = model.FindElement(ownerId);
			if (owner == null)
			{
				throw new InvalidOperationException("Owner element not found.");
			}
			guid = XmlConvert.ToGuid(node.Attributes["Guid"].Value);
			modified = XmlConvert.ToBoolean(node.Attributes["Modified"].Value);
			ShowGrid = XmlConvert.ToBoolean(node.Attributes["ShowGrid"].Value);
			// Goes through the Zoom setter, so a saved value outside 10 to 400 is clamped.
			Zoom = XmlConvert.ToInt32(node.Attributes["Zoom"].Value);
			string[] selectedElementIds;
			string value = node.Attributes["SelectedElements"].Value;
			// Write stores an empty string when nothing is selected.
			if (value.Length > 0)
			{
				selectedElementIds = value.Split(',');
			}
			else
			{
				selectedElementIds = null;
			}
			// Derived classes read their own data here, before the shapes, matching where Write
			// calls OnWrite.
			OnRead(node);
			ReadShapes(node["Shapes"]);
			// Selection is restored after the shapes exist, since SelectElement needs a shape to
			// find. MultiSelect is forced on so each id adds to the selection, and is put back
			// afterwards; ids that no longer match an element are skipped, and a non-numeric id
			// makes int.Parse throw.
			if (selectedElementIds != null)
			{
				bool multiSelect = MultiSelect;
				try
				{
					MultiSelect = true;
					foreach (string id in selectedElementIds)
					{
						ModelElement element = Model.FindElement(int.Parse(id));
						if (element != null)
						{
							SelectElement(element);
						}
					}
				}
				finally
				{
					MultiSelect = multiSelect;
				}
			}
		}

		/// <summary>
		/// Existing shapes and selection are dropped first. Nodes are written before links, so a
		/// link's node shapes exist when its entry is read; the link shape is created here, as
		/// UpdateLinks does nothing while the reading constructor holds its batch open.
		/// </summary>
		private void ReadShapes(XmlNode node)
		{
			if (node.Name != "Shapes")
			{
				throw new InvalidOperationException("Invalid node");
			}
			ClearSelection();
			shapes.Clear();
			foreach (XmlNode shapeNode in node.ChildNodes)
			{
				// If FindElement yields null, the non-relationship branch passes null to
				// CreateShape, which throws ArgumentNullException.
				int elementId = XmlConvert.ToInt32(shapeNode.Attributes["ElementId"].Value);
				ModelElement element = Model.FindElement(elementId);
				Shape shape;
				if (element is IRelationship)
				{
					shape = FindShape(element);
					// A relationship whose end shapes were not read is dropped together with its
					// saved entry.
					if (shape == null && CanCreateLink((IRelationship)element))
					{
						shape = CreateShape(element);
					}
				}
				else
				{
					shape = CreateShape(element);
				}
				if (shape != null)
				{
					// The shape reads its saved state before it is added.
					shape.Read(Model, shapeNode);
					// Add skips a shape that is already in the list.
					Add(shape);
				}
			}
		}

		/// <summary>
		/// Finds the smallest X and Y over node locations and link points, starting from 0 so
		/// positive values never count, and shifts every shape by their magnitude. A node at -24,36
		/// and a link point at 10,-12 give a shift of 24,12; with nothing negative the shift is
		/// 0,0.
		/// </summary>
		private void RemoveNegativeCoordinates()
		{
			// While set, any Update or OnChanged reached during the shift does nothing.
			isRemovingNegativeCoords = true;
			try
			{
				int minX = 0;
				int minY = 0;
				foreach (NodeShape shape in GetNodeShapes())
				{
					if (shape.Location.X < minX)
					{
						minX = shape.Location.X;
					}
					if (shape.Location.Y < minY)
					{
						minY = shape.Location.Y;
					}
				}
				foreach (LinkShape shape in GetLinkShapes())
				{
					foreach (Point p in shape.Points)
					{
						if (p.X < minX)
						{
							minX = p.X;
						}
						if (p.Y < minY)
						{
							minY = p.Y;
						}
					}
				}
				minX = Math.Abs(minX);
				minY = Math.Abs(minY);
				foreach (Shape shape in shapes)
				{
					shape.Offset(minX, minY);
				}
			}
			finally
			{
				isRemovingNegativeCoords = false;
			}
		}

		/// <summary>
		/// Removes every link attached to the node; the links are gathered first and removed
		/// afterwards.
		/// </summary>
		private void RemoveOrphanLinks(NodeShape shape)
		{
			List<LinkShape> links = new List<LinkShape>();
			foreach (LinkShape link in GetLinkShapes())
			{
				if (link.SourceNode == shape || link.TargetNode == shape)
				{
					links.Add(link);
				}
			}
			foreach (LinkShape link in links)
			{
				Remove(link);
			}
		}

		/// <summary>
		/// Lazily walks the live selection list, so the selection must not change while a caller
		/// enumerates it; List&lt;T&gt; would throw.
		/// </summary>
		private IEnumerable<NodeShape> SelectedNodeShapes
		{
			get
			{
				foreach (Shape shape in selectedShapes)
				{
					NodeShape nodeShape = shape as NodeShape;
					if (nodeShape != null)
					{
						yield return nodeShape;
					}
				}
				yield break;
			}
		}

		/// <summary>
		/// Nodes are written before links, the order ReadShapes needs.
		/// </summary>
		private void WriteShapes(XmlWriter writer)
		{
			writer.WriteStartElement("Shapes");
			foreach (NodeShape shape in GetNodeShapes())
			{
				shape.Write(writer);
			}
			foreach (LinkShape shape in GetLinkShapes())
			{
				shape.Write(writer);
			}
			writer.WriteEndElement();
		}

		#endregion

		#region Protected Properties

		/// <summary>
		/// Null outside BeginDraw and EndDraw.
		/// </summary>
		protected Graphics Graphics
		{
			get
			{
				if (!drawing)
				{
					return null;
				}
				return graphics;
			}
		}

		#endregion


		#region Protected Methods

		/// <summary>
		/// Links are drawn first so nodes cover them, then unselected nodes, then every selected
		/// shape on top; a selected link is therefore drawn twice.
		/// </summary>
		protected virtual void OnDraw()
		{
			foreach (LinkShape link in GetLinkShapes())
			{
				link.Draw(graphics, scale);
			}
			foreach (NodeShape shape in GetNodeShapes())
			{
				if (!shape.IsSelected)
				{
					shape.Draw(graphics, scale);
				}
			}
			foreach (Shape shape in selectedShapes)
			{
				shape.Draw(graphics, scale);
			}
		}

		/// <summary>
		/// Empty hook for automatic layout; Layout calls it and then marks the diagram modified.
		/// </summary>
		protected virtual void OnLayout(int horzSpace, int vertSpace)
		{
		}

		protected virtual void OnRead(XmlNode node)
		{
		}

		/// <summary>
		/// Raised from Update after the shapes are invalidated.
		/// </summary>
		protected virtual void OnUpdated()
		{
			EventHandler handler = Updated;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnWrite(XmlWriter writer)
		{
		}

		/// <summary>
		/// Zero outside BeginDraw and EndDraw.
		/// </summary>
		protected float Scale
		{
			get
			{
				if (!drawing)
				{
					return 0f;
				}
				return scale;
			}
		}
		#endregion

		/// <summary>
		/// Does nothing while a counted batch is open. Otherwise it removes link shapes whose
		/// relationship has lost its target, then creates shapes for relationships owned by shown
		/// nodes whose ends are both shown. When called from Update, ignoreUpdateCounter keeps the
		/// Add and Remove calls from opening batches or running Update again.
		/// </summary>
		protected virtual void UpdateLinks()
		{
			if (updateCounter > 0)
			{
				return;
			}
			List<ModelElement> elementsToAdd = new List<ModelElement>();
			foreach (LinkShape shape in GetLinkShapes())
			{
				if ((shape.Element as IRelationship).Target == null)
				{
					Remove(shape);
				}
			}
			foreach (NodeShape shape in GetNodeShapes())
			{
				foreach (ModelElement element in shape.Element.Elements.GetItems(typeof(IRelationship)))
				{
					IRelationship relation = element as IRelationship;
					if (!ContainsShape(element) && CanCreateLink(relation))
					{
						elementsToAdd.Add(element);
					}
				}
			}
			foreach (ModelElement element in elementsToAdd)
			{
				Shape shape = CreateShape(element);
				if (shape != null)
				{
					Add(shape);
				}
			}
		}
		/// <summary>
		/// After this, the next OnChanged notifies the model again.
		/// </summary>
		internal void AcceptChanges()
		{
			modified = false;
		}

		internal void BeginDraw(Graphics graphics, float scale)
		{
			BeginDraw(graphics, scale, DrawMode.Surface);
		}

		/// <summary>
		/// Starts drawing at the given scale; a call made while already drawing is ignored and
		/// keeps the first target and scale. The caller's state is saved in a container and its
		/// transform, then units are set to pixels and scaled, so EndDraw can put everything back.
		/// </summary>
		internal void BeginDraw(Graphics graphics, float scale, DrawMode outputStyle)
		{
			if (drawing)
			{
				return;
			}
			if (graphics == null)
			{
				throw new ArgumentNullException("graphics");
			}
			if (!Enum.IsDefined(typeof(DrawMode), outputStyle))
			{
				throw new ArgumentOutOfRangeException("outputStyle");
			}
			this.graphics = graphics;
			this.scale = scale;
			this.outputStyle = outputStyle;
			// Mono's GDI+ scales a container's clip with the scale set below, so at a scale under
			// 1 the drawing was cut short; without a clip only the target's own bounds apply.
			graphics.ResetClip();
			graphicsContainer = graphics.BeginContainer();
			matrix = graphics.Transform;
			graphics.PageUnit = GraphicsUnit.Pixel;
			graphics.ScaleTransform(scale, scale);
			// UpdateSize runs on each drawing, so shapes moved past the top or left are shifted
			// back and the size is measured before they are drawn.
			drawing = true;
			UpdateSize();
			pathFinder.Reset();
		}

		internal void BeginUpdate()
		{
			BeginUpdate(UpdateKind.Refresh);
		}

		/// <summary>
		/// Only the outermost call records the kind and clears a pending SelectionChanged; while
		/// ignoreUpdateCounter is set the counter is left alone.
		/// </summary>
		internal void BeginUpdate(UpdateKind kind)
		{
			if (!ignoreUpdateCounter)
			{
				updateCounter++;
			}
			if (updateCounter == 1)
			{
				raiseSelectionChanged = false;
				beginUpdateKind = kind;
			}
		}

		/// <summary>
		/// True when both ends of the relationship have shapes. Target is checked for null before
		/// its lookup, since ContainsShape throws on null.
		/// </summary>
		internal bool CanCreateLink(IRelationship relation)
		{
			return ContainsShape(relation.Source) && relation.Target != null && ContainsShape(relation.Target);
		}

		internal static string DefaultFontName
		{
			get
			{
				return defaultFontName;
			}
		}

		/// <summary>
		/// Toggles the clicked shape or the clicked item inside it. A non-mergable shape replaces
		/// the selection. Clicking the shape itself drops a selection made only of items; clicking
		/// an item drops a selection whose first element has another type or parent, so selected
		/// items stay siblings of one kind.
		/// </summary>
		private void DoMultiSelect(int x, int y)
		{
			BeginUpdate();
			try
			{
				Shape shape = GetShapeAt(x, y);
				if (shape == null)
				{
					return;
				}
				if (!shape.IsMergable)
				{
					ClearSelection();
				}
				ModelElement element = shape.GetElementAt(x, y);
				// A selected shortcut showing the same element is deselected; the loop stops after
				// removing, as changing the list would break the enumeration.
				foreach (Shape selectedShape in selectedShapes)
				{
					if (selectedShape.Element == element && selectedShape.IsShortcut)
					{
						selectedShapes.Remove(selectedShape);
						selectedElements.Remove(element);
						EnsureSelectionChanged();
						break;
					}
				}
				if (shape.Element == element)
				{
					// Items and whole shapes are not mixed: a selection of items alone is cleared
					// before the shape toggles.
					if (selectedElements.Count > 0 && selectedShapes.Count == 0)
					{
						ClearSelection();
					}
					if (shape.IsSelected)
					{
						UnselectShape(shape);
					}
					else
					{
						SelectShape(shape);
					}
				}
				else
				{
					if (selectedElements.Count > 0)
					{
						if (selectedElements[0].GetType() != element.GetType() || selectedElements[0].Parent != element.Parent)
						{
							ClearSelection();
						}
					}
					if (selectedElements.Contains(element))
					{
						selectedElements.Remove(element);
					}
					else
					{
						selectedElements.Add(element);
					}
					EnsureSelectionChanged();
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Empty space clears the selection; a click on an already selected item, with no shape
		/// selected, leaves it. An item inside a shape replaces the selection with that item; a
		/// shape not yet selected goes through SelectShape, which clears the rest here, and a shape
		/// already selected stays as it is.
		/// </summary>
		private void DoSingleSelect(int x, int y)
		{
			BeginUpdate();
			try
			{
				Shape shape = GetShapeAt(x, y);
				if (shape == null)
				{
					ClearSelection();
				}
				else if (SelectedShape != null || !IsSelected(shape.GetElementAt(x, y)))
				{
					ModelElement element = shape.GetElementAt(x, y);
					if (element != shape.Element)
					{
						ClearSelection();
						foreach (Shape selectedShape in selectedShapes)
						{
							if (selectedShape.Element == element && selectedShape.IsShortcut)
							{
								ClearSelection();
								break;
							}
						}
						if (!selectedElements.Contains(element))
						{
							selectedElements.Add(element);
							EnsureSelectionChanged();
						}
					}
					else if (!shape.IsSelected)
					{
						SelectShape(shape);
					}
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Invalidates every shape so it redraws from current data, then draws; BeginDraw must have
		/// been called.
		/// </summary>
		internal void Draw()
		{
			CheckDrawingMode();
			Invalidate();
			OnDraw();
		}

		/// <summary>
		/// Restores the transform saved by BeginDraw and closes the container; does nothing when
		/// not drawing.
		/// </summary>
		internal void EndDraw()
		{
			if (drawing)
			{
				graphics.Transform = matrix;
				graphics.EndContainer(graphicsContainer);
				drawing = false;
			}
		}

		/// <summary>
		/// Calls beyond the matching BeginUpdate are ignored. The outermost call runs Update with
		/// the recorded kind before raising SelectionChanged, so handlers see the updated diagram.
		/// </summary>
		internal void EndUpdate()
		{
			if (!ignoreUpdateCounter && updateCounter > 0)
			{
				updateCounter--;
				if (updateCounter == 0)
				{
					Update(beginUpdateKind);
					if (raiseSelectionChanged)
					{
						EventHandler handler = SelectionChanged;
						if (handler != null)
						{
							handler(this, EventArgs.Empty);
						}
						raiseSelectionChanged = false;
					}
				}
			}
		}

		/// <summary>
		/// Rounds to the nearest multiple of GridSize, with remainders 6 to 11 going up: 17 gives
		/// 12 and 18 gives 24. decimal.Remainder keeps the sign of the value, so a negative
		/// remainder is never above 5 and the value moves toward zero: -7 gives 0 and -17 gives
		/// -12.
		/// </summary>
		internal static int GetAlignedCoordinate(int value)
		{
			decimal remainder = decimal.Remainder(value, GridSize);
			if (remainder == 0)
			{
				return value;
			}
			if (remainder > 5)
			{
				return Convert.ToInt32(value + (GridSize - remainder));
			}
			return Convert.ToInt32(value - remainder);
		}

		internal static Point GetAlignedPoint(Point point)
		{
			return new Point(GetAlignedCoordinate(point.X), GetAlignedCoordinate(point.Y));
		}

		internal static PaintSet GridBackgroundSet
		{
			get
			{
				return gridBackgroundSet;
			}
		}

		internal static PaintSet GridForegroundSet
		{
			get
			{
				return gridForegroundSet;
			}
		}

		internal static int GridSize
		{
			get
			{
				return 12;
			}
		}

		/// <summary>
		/// Calls Invalidate on every node shape, then on every link shape.
		/// </summary>
		internal virtual void Invalidate()
		{
			foreach (NodeShape shape in GetNodeShapes())
			{
				shape.Invalidate();
			}
			foreach (LinkShape shape in GetLinkShapes())
			{
				shape.Invalidate();
			}
		}

		internal bool IsRemovingNegativeCoords
		{
			get
			{
				return isRemovingNegativeCoords;
			}
		}

		/// <summary>
		/// Marks the diagram modified and notifies the model only when it is not already modified.
		/// Changes during drawing, reading, shifting of negative coordinates and model
		/// initialization are not counted.
		/// </summary>
		internal void OnChanged()
		{
			if (drawing || initializing || IsRemovingNegativeCoords || Model.Initializing)
			{
				return;
			}
			if (!Modified)
			{
				modified = true;
				Model.OnChanged();
			}
		}

		internal virtual void OnParentElementChanged(ModelElement element, ModelElement oldParent, ModelElement newParent)
		{
			Update(UpdateKind.Full);
		}

		internal DrawMode OutputStyle
		{
			get
			{
				return outputStyle;
			}
		}

		internal PathFinder PathFinder
		{
			get
			{
				return pathFinder;
			}
		}

		internal event EventHandler Updated;

		/// <summary>
		/// Shifts shapes out of negative space, then takes the largest right and bottom edges of
		/// the node shapes; link points are not counted, and an empty diagram measures 0 by 0.
		/// </summary>
		internal void UpdateSize()
		{
			RemoveNegativeCoordinates();
			height = 0;
			width = 0;
			foreach (NodeShape shape in GetNodeShapes())
			{
				if (shape.Bounds.Right > width)
				{
					width = shape.Bounds.Right;
				}
				if (shape.Bounds.Bottom > height)
				{
					height = shape.Bounds.Bottom;
				}
			}
		}

		/// <summary>
		/// Skipped entirely while negative coordinates are shifted. A Full update first creates or
		/// removes link shapes; every update invalidates the shapes and raises Updated.
		/// </summary>
		internal void Update(UpdateKind kind)
		{
			// Nested BeginUpdate and EndUpdate calls made by UpdateLinks or Updated handlers leave
			// the counter alone for the length of the update.
			ignoreUpdateCounter = true;
			try
			{
				if (!IsRemovingNegativeCoords)
				{
					if (kind == UpdateKind.Full)
					{
						UpdateLinks();
					}
					Invalidate();
					OnUpdated();
				}
			}
			finally
			{
				ignoreUpdateCounter = false;
			}
		}

		/// <summary>
		/// Writes the attributes Read expects, then derived-class data, then nodes and links.
		/// Selected element ids are joined with commas, and an empty selection gives an empty
		/// string.
		/// </summary>
		internal void Write(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			writer.WriteStartElement("Diagram");
			writer.WriteAttributeString("MajorVersion", "2");
			writer.WriteAttributeString("MinorVersion", "0");
			writer.WriteAttributeString("Guid", XmlConvert.ToString(Guid));
			writer.WriteAttributeString("Modified", XmlConvert.ToString(Modified));
			writer.WriteAttributeString("OwnerId", XmlConvert.ToString(Owner.Id));
			writer.WriteAttributeString("Type", GetType().Name);
			writer.WriteAttributeString("ShowGrid", XmlConvert.ToString(ShowGrid));
			writer.WriteAttributeString("Zoom", XmlConvert.ToString(Zoom));
			string[] selectedElementIds = new string[SelectedElements.Count];
			int i = 0;
			foreach (ModelElement element in SelectedElements)
			{
				selectedElementIds[i] = element.Id.ToString();
				i++;
			}
			writer.WriteAttributeString("SelectedElements", string.Join(",", selectedElementIds));
			OnWrite(writer);
			WriteShapes(writer);
			writer.WriteEndElement();
		}

		public Shape Add(ModelElement element)
		{
			return Add(element, Point.Empty);
		}

		/// <summary>
		/// Creates and adds a shape for the element. A node at Point.Empty gets a free area from
		/// FindEmptyArea, so passing 0,0 explicitly does the same; any other point gets the default
		/// size there. If the element already has a shape, the new shape is returned without being
		/// added.
		/// </summary>
		public Shape Add(ModelElement element, Point point)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.ShapeType == null)
			{
				throw new InvalidOperationException(string.Format("The '{0}' has no shape representation.", new object[] { element.GetType().FullName }));
			}
			Shape shape = CreateShape(element);
			NodeShape nodeShape = shape as NodeShape;
			if (nodeShape != null)
			{
				if (point.IsEmpty)
				{
					nodeShape.SetBounds(FindEmptyArea(element));
				}
				else
				{
					Size size = NodeShape.GetDefaultSize(nodeShape.GetType());
					nodeShape.SetBounds(new Rectangle(point, size));
				}
			}
			// CreateShape returns null for a shape type of the wrong kind, which Add rejects with
			// ArgumentNullException.
			Add(shape);
			return shape;
		}

		/// <summary>
		/// Lazily walks the live shape list; changing the diagram's shapes during enumeration makes
		/// List&lt;T&gt; throw, whereas GetShapes returns a copy.
		/// </summary>
		[Browsable(false)]
		public IEnumerable<Shape> AllShapes
		{
			get
			{
				foreach (Shape shape in shapes)
				{
					yield return shape;
				}
				yield break;
			}
		}

		[Browsable(false)]
		public bool CanZoomIn
		{
			get
			{
				return zoom < MaximumZoom;
			}
		}

		[Browsable(false)]
		public bool CanZoomOut
		{
			get
			{
				return zoom > MinimumZoom;
			}
		}

		/// <summary>
		/// Clears both lists; SelectionChanged is raised at the end of the batch even if nothing
		/// was selected.
		/// </summary>
		public void ClearSelection()
		{
			BeginUpdate();
			try
			{
				selectedElements.Clear();
				selectedShapes.Clear();
				EnsureSelectionChanged();
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Matches only a shape whose own element is the given one, not items inside shapes.
		/// </summary>
		public bool ContainsShape(ModelElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return FindShape(element) != null;
		}

		public static bool EnableErrorInsight
		{
			get
			{
				return Diagram.enableErrorInsight;
			}
			set
			{
				Diagram.enableErrorInsight = value;
			}
		}

		/// <summary>
		/// Every node shape is asked to bring the element into view.
		/// </summary>
		public void EnsureVisible(ModelElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			foreach (NodeShape shape in GetNodeShapes())
			{
				shape.EnsureVisible(element);
			}
		}

		public void ExpandSelectedShapes()
		{
			foreach (NodeShape shape in SelectedNodeShapes)
			{
				shape.Expand();
			}
		}

		public void ExportToImage(string fileName, ImageFormat format)
		{
			ExportToImage(fileName, format, 100);
		}

		/// <summary>
		/// The zoom is a percent: 100 exports at actual size, 50 at half.
		/// </summary>
		public void ExportToImage(string fileName, ImageFormat format, int zoom)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}
			if (format == null)
			{
				throw new ArgumentNullException("format");
			}
			using (Bitmap bitmap = GetImage(zoom / 100f))
			{
				bitmap.Save(fileName, format);
			}
		}

		public Shape FindShape(ModelElement element)
		{
			return FindShape(element, false);
		}

		/// <summary>
		/// Returns the first shape in list order whose element matches or, with searchContent, that
		/// contains the element, so an earlier shape containing it wins over a later one showing it
		/// directly.
		/// </summary>
		public Shape FindShape(ModelElement element, bool searchContent)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			foreach (Shape shape in shapes)
			{
				if (shape.Element == element)
				{
					return shape;
				}
				else if (searchContent && shape.ContainsElement(element))
				{
					return shape;
				}
			}
			return null;
		}

		/// <summary>
		/// Counts collapsed node shapes, optionally only selected ones; link shapes never count.
		/// </summary>
		public int GetCollapsedShapeCount(bool selectedOnly)
		{
			int count = 0;
			foreach (NodeShape shape in GetNodeShapes())
			{
				if (selectedOnly && !shape.IsSelected)
				{
					continue;
				}
				if (!shape.IsExpanded)
				{
					count++;
				}
			}
			return count;
		}

		public ModelElement GetElementAt(Point point)
		{
			return GetElementAt(point.X, point.Y);
		}

		/// <summary>
		/// The topmost shape at the point answers with its element or the item inside it there.
		/// </summary>
		public ModelElement GetElementAt(int x, int y)
		{
			Shape shape = GetShapeAt(x, y);
			if (shape == null)
			{
				return null;
			}
			return shape.GetElementAt(x, y);
		}

		public int GetExpandedShapeCount(bool selectedOnly)
		{
			int count = 0;
			foreach (NodeShape shape in GetNodeShapes())
			{
				if (selectedOnly && !shape.IsSelected)
				{
					continue;
				}
				if (shape.IsExpanded)
				{
					count++;
				}
			}
			return count;
		}

		public Bitmap GetImage()
		{
			return GetImage(scale);
		}

		/// <summary>
		/// Image size is the diagram extent plus one grid cell, times the scale: 480 by 240 at
		/// scale 0.5 gives 246 by 126. The background is filled white before drawing in Export
		/// mode. BeginDraw stores this scale, so a later GetImage() without one reuses it.
		/// </summary>
		public Bitmap GetImage(float scale)
		{
			// The size is brought up to date first, as a diagram never shown has not measured it.
			UpdateSize();
			Rectangle bounds = new Rectangle(0, 0, Convert.ToInt32((Width + GridSize) * scale), Convert.ToInt32((Height + GridSize) * scale));
			var bitmap = new Bitmap(bounds.Width, bounds.Height);
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				graphics.FillRectangle(Brushes.White, bounds);
				BeginDraw(graphics, scale, DrawMode.Export);
				Draw();
				EndDraw();
			}
			return bitmap;
		}

		/// <summary>
		/// Returns a new array in list order, so callers may add or remove shapes while looping
		/// over it.
		/// </summary>
		public LinkShape[] GetLinkShapes()
		{
			List<LinkShape> result = new List<LinkShape>();
			foreach (Shape shape in shapes)
			{
				LinkShape linkShape = shape as LinkShape;
				if (linkShape != null)
				{
					result.Add(linkShape);
				}
			}
			return result.ToArray();
		}

		public NodeShape[] GetNodeShapes()
		{
			List<NodeShape> result = new List<NodeShape>();
			foreach (Shape shape in shapes)
			{
				NodeShape nodeShape = shape as NodeShape;
				if (nodeShape != null)
				{
					result.Add(nodeShape);
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// When the diagram fits on the page, it is printed at its actual size (scale 1); a larger
		/// one is shrunk to the printable width or height. The longer side decides which dimension
		/// is used.
		/// </summary>
		public Bitmap GetPrintImage(PageSettings pageSettings)
		{
			float scale;
			// Mono never fills PrintableArea, even with a valid printer; the page's Bounds it fills.
			RectangleF page = pageSettings.PrintableArea.IsEmpty ? pageSettings.Bounds : pageSettings.PrintableArea;
			// With Width 1200, Height 800 and a page 850 wide with margins of 100 each, 650 is
			// left and the scale is 650/1200, about 0.54. Width and Height are the last measured;
			// GetImage measures again after the scale is chosen.
			if (Width > Height)
			{
				float printWidth = page.Width - pageSettings.Margins.Left - pageSettings.Margins.Right;
				if (printWidth < Width)
				{
					scale = printWidth / Width;
				}
				else
				{
					scale = 1;
				}
			}
			else
			{
				float printHeight = page.Height - pageSettings.Margins.Top - pageSettings.Margins.Bottom;
				if (printHeight < Height)
				{
					scale = printHeight / Height;
				}
				else
				{
					scale = 1;
				}
			}
			return GetImage(scale);
		}

		/// <summary>
		/// Copy of the selected elements, in selection order.
		/// </summary>
		public ModelElement[] GetSelectedElements()
		{
			return selectedElements.ToArray();
		}

		public Shape GetSelectedShape(ModelElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			foreach (Shape shape in selectedShapes)
			{
				if (shape.Element == element)
				{
					return shape;
				}
			}
			return null;
		}

		[Browsable(false)]
		public Shape[] GetSelectedShapes()
		{
			return selectedShapes.ToArray();
		}

		public Shape GetShapeAt(Point point)
		{
			return GetShapeAt(point.X, point.Y);
		}

		public Shape GetShapeAt(int x, int y)
		{
			return GetShapeAt(x, y, false);
		}

		public Shape GetShapeAt(int x, int y, bool checkResizeHandles)
		{
			return GetShapeAt(x, y, checkResizeHandles, null);
		}

		public Shape GetShapeAt(Point point, Type shapeType)
		{
			return GetShapeAt(point.X, point.Y, false, shapeType);
		}

		public Shape GetShapeAt(int x, int y, Type shapeType)
		{
			return GetShapeAt(x, y, false, shapeType);
		}

		/// <summary>
		/// Searches from the end of the list, so the shape on top is found first. A shapeType
		/// matches that type and its subclasses; resize handles count only when asked.
		/// </summary>
		public Shape GetShapeAt(int x, int y, bool checkResizeHandles, Type shapeType)
		{
			for (int i = shapes.Count - 1; i >= 0; i--)
			{
				if (shapeType == null || shapeType.IsAssignableFrom(shapes[i].GetType()))
				{
					if (shapes[i].HitTest(x, y) || (checkResizeHandles && shapes[i].HitTestResizeHandle(x, y)))
					{
						return shapes[i];
					}
				}
			}
			return null;
		}

		public Shape[] GetShapes()
		{
			return shapes.ToArray();
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "0#", Justification = "The print objects are created by the user control.")]
		public PrintDocument GetPrintDocument(string documentName)
		{
			if (documentName == null)
			{
				throw new ArgumentNullException("documentName");
			}
			// The document prints one page through PrintPageHandler; the caller owns it.
			PrintDocument document = new PrintDocument();
			document.DocumentName = documentName;
			document.PrintPage += new PrintPageEventHandler(PrintPageHandler);
			return document;
		}

		/// <summary>
		/// Shared by all diagrams. A new colour disposes the old paint set and builds another;
		/// setting the same colour does nothing.
		/// </summary>
		public static Color GridBackgroundColor
		{
			get
			{
				return gridBackgroundColor;
			}
			set
			{
				if (value != GridBackgroundColor)
				{
					gridBackgroundSet.Dispose();
					gridBackgroundColor = value;
					gridBackgroundSet = new PaintSet(value);
				}
			}
		}

		public static Color GridForegroundColor
		{
			get
			{
				return gridForegroundColor;
			}
			set
			{
				if (value != GridForegroundColor)
				{
					gridForegroundSet.Dispose();
					gridForegroundColor = value;
					gridForegroundSet = new PaintSet(value);
				}
			}
		}

		[Browsable(false)]
		public Guid Guid
		{
			get
			{
				return guid;
			}
		}

		[Browsable(false)]
		public bool HasShapes
		{
			get
			{
				return shapes.Count > 0;
			}
		}

		[Browsable(false)]
		public int Height
		{
			get
			{
				return height;
			}
		}

		public static bool HideGradients
		{
			get
			{
				return hideGradients;
			}
			set
			{
				hideGradients = value;
			}
		}

		public static bool HideShadows
		{
			get
			{
				return hideShadows;
			}
			set
			{
				hideShadows = value;
			}
		}

		public static bool HideToolTips
		{
			get
			{
				return hideToolTips;
			}
			set
			{
				hideToolTips = value;
			}
		}

		[Browsable(false)]
		public ModelElement HighlightedElement
		{
			get
			{
				return highlightedElement;
			}
			set
			{
				highlightedElement = value;
			}
		}

		public bool IsSelected(Shape shape)
		{
			return selectedShapes.Contains(shape);
		}

		public bool IsSelected(ModelElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return selectedElements.Contains(element);
		}

		/// <summary>
		/// A node shape whose element has a parent other than the owner; link shapes never count.
		/// </summary>
		public bool IsShortcut(Shape shape)
		{
			if (shape == null)
			{
				throw new ArgumentNullException("shape");
			}
			NodeShape nodeShape = shape as NodeShape;
			return nodeShape != null && nodeShape.Element.Parent != Owner;
		}

		/// <summary>
		/// With shapes selected, Escape clears them and other keys go to MoveSelectedShapes. With
		/// only items selected, Home, End, Up and Down move to the first, last, next or previous
		/// item of the compartmentized shape holding the last selected item; other keys, Escape
		/// included, do nothing.
		/// </summary>
		internal void KeyUp(KeyEventArgs e)
		{
			if (selectedShapes.Count == 0 && selectedElements.Count == 0)
			{
				return;
			}
			if (selectedShapes.Count > 0)
			{
				if (e.KeyCode == Keys.Escape)
				{
					ClearSelection();
				}
				else
				{
					MoveSelectedShapes(e.KeyCode);
				}
				return;
			}
			if (e.KeyCode != Keys.Home && e.KeyCode != Keys.End && e.KeyCode != Keys.Up && e.KeyCode != Keys.Down)
			{
				return;
			}
			BeginUpdate();
			try
			{
				ModelElement element = selectedElements[selectedElements.Count - 1];
				// The selection is cleared before the shape is looked up, so if the item is not
				// inside a compartmentized shape, or that shape has no items, nothing stays
				// selected.
				ClearSelection();
				var nodeShape = FindShape(element, true) as CompartmentizedNodeShape;
				if (nodeShape == null)
				{
					return;
				}
				CompartmentItem[] items = nodeShape.Container.GetAllItems();
				if (items.Length == 0)
				{
					return;
				}
				if (e.KeyCode == Keys.Home)
				{
					element = items[0].Element;
				}
				else if (e.KeyCode == Keys.End)
				{
					element = items[items.Length - 1].Element;
				}
				else if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
				{
					// Up on the first item or Down on the last keeps the same item, which is
					// selected again.
					int i = 0;
					foreach (CompartmentItem item in items)
					{
						if (item.Element == element)
						{
							if (e.KeyCode == Keys.Down && i < items.Length - 1)
							{
								element = items[i + 1].Element;
							}
							else if (e.KeyCode == Keys.Up && i > 0)
							{
								element = items[i - 1].Element;
							}
							break;
						}
						i++;
					}
				}
				SelectElement(element);
			}
			finally
			{
				EndUpdate();
			}
		}

		public void Layout() {
			// Default spacing is six grid cells, 72 in each direction.
			Layout(GridSize * 6, GridSize * 6);
		}

		public void Layout(int horzSpace, int vertSpace)
		{
			OnLayout(horzSpace, vertSpace);
			OnChanged();
		}

		public static int Margin
		{
			get
			{
				return GridSize;
			}
		}

		[Browsable(false)]
		public int MaximumZoom
		{
			get
			{
				return 400;
			}
		}

		[Browsable(false)]
		public int MinimumZoom
		{
			get
			{
				return 10;
			}
		}

		[Browsable(false)]
		public Model Model
		{
			get
			{
				return owner.Model;
			}
		}

		[Browsable(false)]
		public bool Modified
		{
			get
			{
				return modified;
			}
		}

		internal void MouseDown(int x, int y)
		{
			// One batch covers the whole click, so SelectionChanged is raised once after it.
			BeginUpdate();
			try
			{
				if (MultiSelect)
				{
					DoMultiSelect(x, y);
				}
				else
				{
					DoSingleSelect(x, y);
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Each key press moves selected nodes one grid cell, as one undo step; keys other than
		/// the arrows do nothing.
		/// </summary>
		private void MoveSelectedShapes(Keys keyCode)
		{
			if (SelectedShapes.Count == 0)
			{
				return;
			}
			// Left and Right set the horizontal step and Up and Down the vertical; the shift is
			// one grid cell, so Left moves by -12,0.
			int horz;
			if (keyCode == Keys.Left)
			{
				horz = -1;
			}
			else if (keyCode == Keys.Right)
			{
				horz = 1;
			}
			else
			{
				horz = 0;
			}
			int vert;
			if (keyCode == Keys.Up)
			{
				vert = -1;
			}
			else if (keyCode == Keys.Down)
			{
				vert = 1;
			}
			else
			{
				vert = 0;
			}
			if (horz == 0 && vert == 0)
			{
				return;
			}
			// One undo step, named as a move with the mouse is.
			Model.UndoEngine.BeginUndoScope(SelectedShapes.Count != 1
				? string.Format("Move {0} Shapes", SelectedShapes.Count)
				: string.Format("Move '{0}'", SelectedShape.Element.Name));
			BeginUpdate();
			try
			{
				// Only node shapes move; a selection of links alone opens and closes an empty undo
				// step.
				foreach (NodeShape shape in SelectedNodeShapes)
				{
					shape.Offset(GridSize * horz, GridSize * vert);
				}
			}
			finally
			{
				EndUpdate();
				// Closed in the finally, after EndUpdate, so the scope closes even if an offset
				// throws.
				Model.UndoEngine.EndUndoScope();
			}
		}

		[Browsable(false)]
		internal bool MultiSelect
		{
			get
			{
				return multiSelect;
			}
			set
			{
				multiSelect = value;
			}
		}

		public void OptimizeSizes()
		{
			foreach (Shape shape in AllShapes)
			{
				shape.OptimizeSize();
			}
		}

		[Browsable(false)]
		public ModelElement Owner
		{
			get
			{
				return owner;
			}
		}

		/// <summary>
		/// Does nothing when the element has no shape.
		/// </summary>
		public void Remove(ModelElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			Shape shape = FindShape(element);
			if (shape != null)
			{
				Remove(shape);
			}
		}

		public void RemoveElement(ModelElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			BeginUpdate();
			try
			{
				Shape shape = FindShape(element);
				if (shape != null)
				{
					Remove(shape);
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Removing a node first removes its links. The shape and its element leave both selection
		/// lists, and SelectionChanged is raised at the batch's end even when neither was selected.
		/// </summary>
		public void Remove(Shape shape)
		{
			if (shape == null)
			{
				throw new ArgumentNullException("shape");
			}
			BeginUpdate();
			try
			{
				if (shape is NodeShape)
				{
					RemoveOrphanLinks(shape as NodeShape);
				}
				shapes.Remove(shape);
				selectedShapes.Remove(shape);
				selectedElements.Remove(shape.Element);
				EnsureSelectionChanged();
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// All links reroute in one batch, so one Update follows.
		/// </summary>
		public void RerouteLinks()
		{
			BeginUpdate();
			try
			{
				foreach (LinkShape shape in GetLinkShapes())
				{
					shape.Reroute();
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Selects every mergable shape, with multi-select forced on so each adds to the rest;
		/// SelectShape moves each node to the end of the list. The caller's MultiSelect is restored
		/// before the batch ends.
		/// </summary>
		public void SelectAll()
		{
			bool multiSelect = MultiSelect;
			BeginUpdate();
			try
			{
				ClearSelection();
				this.multiSelect = true;
				foreach (Shape shape in GetShapes())
				{
					if (shape.IsMergable)
					{
						SelectShape(shape);
					}
				}
			}
			finally
			{
				MultiSelect = multiSelect;
				EndUpdate();
			}
		}

		/// <summary>
		/// Toggles every mergable shape that intersects the rectangle; without multi-select the old
		/// selection is cleared first, so the toggle selects.
		/// </summary>
		public void SelectAt(Rectangle bounds)
		{
			bool multiSelect = MultiSelect;
			BeginUpdate();
			try
			{
				bounds = NodeShape.NormalizeSize(bounds);
				if (!MultiSelect)
				{
					ClearSelection();
				}
				MultiSelect = true;
				foreach (Shape shape in GetShapes())
				{
					if (shape.IsMergable && shape.IntersectsWith(bounds))
					{
						if (shape.IsSelected)
						{
							shape.Unselect();
						}
						else
						{
							shape.Select();
						}
					}
				}
			}
			finally
			{
				MultiSelect = multiSelect;
				EndUpdate();
			}
		}

		public void SelectElement(ModelElement element)
		{
			SelectElement(element, false);
		}

		/// <summary>
		/// Non-relationship elements are also looked for inside shapes, so an item finds the shape
		/// holding it; relationships must have their own shape. An element with no shape is
		/// ignored. The shape's own element is selected through SelectShape; an item is added to
		/// the selected elements alone. With ignoreShortcuts, a shortcut shape is dropped from the
		/// selected shapes while its element stays selected.
		/// </summary>
		public void SelectElement(ModelElement element, bool ignoreShortcuts)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			Shape shape = FindShape(element, !(element is IRelationship));
			if (shape != null)
			{
				BeginUpdate();
				try
				{
					if (!MultiSelect || !shape.IsMergable)
					{
						ClearSelection();
					}
					if (shape.Element == element)
					{
						SelectShape(shape);
					}
					else if (!selectedElements.Contains(element))
					{
						selectedElements.Add(element);
						EnsureSelectionChanged();
					}
					if (shape.Element == element && shape.IsShortcut)
					{
						if (ignoreShortcuts)
						{
							selectedShapes.Remove(shape);
							EnsureSelectionChanged();
						}
					}
				}
				finally
				{
					EndUpdate();
				}
			}
		}

		/// <summary>
		/// The first selected element, or null.
		/// </summary>
		[Browsable(false)]
		public ModelElement SelectedElement
		{
			get
			{
				if (selectedElements.Count == 0)
				{
					return null;
				}
				return selectedElements[0];
			}
		}

		[Browsable(false)]
		public ReadOnlyModelElementCollection<ModelElement> SelectedElements
		{
			get
			{
				if (cachedSelectedElements == null)
				{
					cachedSelectedElements = new ReadOnlyModelElementCollection<ModelElement>(selectedElements);
				}
				return cachedSelectedElements;
			}
		}

		[Browsable(false)]
		public Shape SelectedShape
		{
			get
			{
				if (selectedShapes.Count == 0)
				{
					return null;
				}
				return selectedShapes[0];
			}
		}

		[Browsable(false)]
		public ReadOnlyCollection<Shape> SelectedShapes
		{
			get
			{
				if (cachedSelectedShapes == null)
				{
					cachedSelectedShapes = new ReadOnlyCollection<Shape>(selectedShapes);
				}
				return cachedSelectedShapes;
			}
		}

		/// <summary>
		/// Does nothing for a shape not in this diagram. Without multi-select, or for a
		/// non-mergable shape, the selection is cleared first. A selected node moves to the end of
		/// the list so GetShapeAt finds it first; for a link its two end nodes move instead.
		/// </summary>
		public void SelectShape(Shape shape)
		{
			if (!shapes.Contains(shape))
			{
				return;
			}
			BeginUpdate();
			try
			{
				if (!MultiSelect || !shape.IsMergable)
				{
					ClearSelection();
				}
				if (!selectedShapes.Contains(shape))
				{
					selectedShapes.Add(shape);
					cachedSelectedShapes = null;
				}
				LinkShape linkShape = shape as LinkShape;
				if (linkShape == null)
				{
					shapes.Remove(shape);
					shapes.Add(shape);
				}
				else
				{
					Shape sourceShape = FindShape((linkShape.Element as IRelationship).Source);
					Shape targetShape = FindShape((linkShape.Element as IRelationship).Target);
					if (sourceShape != null)
					{
						shapes.Remove(sourceShape);
						shapes.Add(sourceShape);
					}
					if (targetShape != null)
					{
						shapes.Remove(targetShape);
						shapes.Add(targetShape);
					}
				}
				if (!selectedElements.Contains(shape.Element))
				{
					selectedElements.Add(shape.Element);
					EnsureSelectionChanged();
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		[Browsable(false)]
		public event EventHandler SelectionChanged;

		[Description("If this option is true, a design grid is visible in the background behind diagrams.")]
		[DefaultValue(false)]
		public bool ShowGrid
		{
			get
			{
				return showGrid;
			}
			// Set inside a batch, so the change ends in an Update.
			set
			{
				if (value != ShowGrid)
				{
					BeginUpdate();
					try
					{
						showGrid = value;
					}
					finally
					{
						EndUpdate();
					}
				}
			}
		}

		public void UnselectShape(Shape shape)
		{
			BeginUpdate();
			try
			{
				if (shape.IsSelected)
				{
					selectedShapes.Remove(shape);
					selectedElements.Remove(shape.Element);
					EnsureSelectionChanged();
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		[Browsable(false)]
		public int Width
		{
			get
			{
				return width;
			}
		}

		[Browsable(false)]
		public int Zoom
		{
			get
			{
				return zoom;
			}
			// Values are clamped to 10 to 400: 450 becomes 400 and 5 becomes 10. The change runs
			// in a batch, so an Update follows.
			set
			{
				if (value != Zoom)
				{
					BeginUpdate();
					try
					{
						if (value < MinimumZoom)
						{
							zoom = MinimumZoom;
						}
						else if (value > MaximumZoom)
						{
							zoom = MaximumZoom;
						}
						else
						{
							zoom = value;
						}
						zoomScale = (float)zoom / 100;
					}
					finally
					{
						EndUpdate();
					}
				}
			}
		}

		/// <summary>
		/// Adds ZoomStep; from 395 the result 405 is clamped to 400.
		/// </summary>
		public void ZoomIn()
		{
			if (CanZoomIn)
			{
				Zoom += ZoomStep;
			}
		}

		/// <summary>
		/// From 15 the result 5 is clamped to 10.
		/// </summary>
		public void ZoomOut()
		{
			if (CanZoomOut)
			{
				Zoom -= ZoomStep;
			}
		}

		[Browsable(false)]
		public float ZoomScale
		{
			get
			{
				return zoomScale;
			}
		}

		public static int ZoomStep
		{
			get
			{
				return 10;
			}
		}
	}
}
