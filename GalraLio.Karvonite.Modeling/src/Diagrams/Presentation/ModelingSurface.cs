/*
 * A Windows Forms control that shows a Diagram with scrolling and zoom, and turns mouse and
 * keyboard input into diagram changes. It handles selection, moving and resizing node shapes,
 * reshaping links through bend points, collapse and expand, and in-place text editing in a hidden
 * TextBox. Mouse input runs as a small state machine. A press in Idle picks the next State. Each
 * move goes to a per-state handler that builds a preview (drag descriptors or a rubber band),
 * which OnPaint draws. The release commits the preview inside an undo scope and returns to Idle.
 * Client points become diagram coordinates by removing the scroll offset and dividing by the zoom
 * scale, and painting applies the reverse.
 */
#region using directives

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Text;
using System.Windows.Forms;

using GalraLio.Karvonite.ModelDesigner;
using GalraLio.Karvonite.Modeling.Diagrams.BasicShapes;
using GalraLio.Karvonite.Modeling.Properties;

#endregion

namespace GalraLio.Karvonite.Modeling.Diagrams.Presentation
{
    /// <summary>
    /// Represents a <see cref="ModelingSurface"/> control, which is used to model
    /// a <see cref="Diagram"/>.
    /// </summary>
    public class ModelingSurface : UserControl
    {
        /// <summary>
        /// InitializeComponent creates the child text box. The box then stays hidden until an edit
        /// begins. AutoSize is turned off so the height that BeginEditImpl gives it holds for any
        /// font size.
        /// </summary>
        public ModelingSurface()
        {
            this.InitializeComponent();

            // AutoScroll makes the AutoScrollMinSize set by UpdateGridSize produce scroll bars.
            // The resulting AutoScrollPosition is used in every coordinate conversion and in
            // OnPaint.
            this.AutoScroll = true;
            this.tbEdit.Visible = false;
            this.tbEdit.AutoSize = false;

            // This is only the starting colour: OnPaint assigns BackColor from
            // Diagram.GridBackgroundSet on every paint.
            this.BackColor = Diagram.GridBackgroundColor;

            // Reduce flicker
            this.SetStyle(ControlStyles.UserPaint
                          | ControlStyles.ResizeRedraw
                          | ControlStyles.AllPaintingInWmPaint
                          | ControlStyles.OptimizedDoubleBuffer, true);
        }

        #region State

        private SolidBrush drawBrush = new SolidBrush(Color.FromArgb(70, Color.LightGray));

        /// <summary>
        /// The shape under the pointer while a child element is being dragged. Its element becomes
        /// the drop target when it can take the dragged element.
        /// </summary>
        private Shape highlightedShape;
        /// <summary>
        /// The handle under the pointer, found by IdleStateMouseMove for a single selected
        /// resizable shape. If it is set when the button goes down, IdleStateMouseDown starts
        /// resizing instead of selecting or dragging.
        /// </summary>
        private ResizeHandle resizeHandle;
        private State state;
        private bool controlKeyDown;
        private bool altKeyDown;

        /// <summary>
        /// Set when a click toggled a collapse or expand symbol, so the double click made of that
        /// click does not raise ShapeDoubleClick. The double-click handler clears it when it would
        /// otherwise have raised the event.
        /// </summary>
        private bool ignoreShapeDoubleClick;
        /// <summary>
        /// Last pointer position in diagram coordinates. MouseMove takes its deltas from it, and
        /// the double-click handler hit-tests at it.
        /// </summary>
        private int lastX;
        private int lastY;
        /// <summary>
        /// Press position in client coordinates. It is the origin for the system drag threshold and
        /// for the five-pixel move that closes the tool tip.
        /// </summary>
        private Point mouseDownLocation;
        /// <summary>
        /// Added into every move delta in MouseMove. SetState sets both remainders back to zero on
        /// each state change.
        /// </summary>
        private int remainderX;
        private int remainderY;
        /// <summary>
        /// Preview rectangles for the current gesture. In Dragging there is one entry per selected
        /// node shape, in SelectedShapes order; in Resizing and Selecting there is a single entry.
        /// It stays null until the first move that counts, so a click with no drag commits nothing.
        /// </summary>
        private DragDescriptor[] dragDescriptor;
        /// <summary>
        /// The single selected element when a press lands on a node shape whose own element is a
        /// different one. That element is then dragged on its own, and on release it is moved under
        /// the highlighted element.
        /// </summary>
        private ModelElement dragElement;
        /// <summary>
        /// Becomes true once the pointer leaves the SystemInformation.DragSize box around the press
        /// point. SetState clears it.
        /// </summary>
        private bool dragStarted;
        /// <summary>
        /// Editable set of a link's points used while reshaping that link. It is drawn as a drag
        /// line and applied on release.
        /// </summary>
        private RubberBand rubberBand;
        /// <summary>
        /// Index of the rubber-band point that moves follow, or -1 when no point is being dragged.
        /// </summary>
        private int dragPointIndex = -1;
        /// <summary>
        /// Minimum size captured from the node shape when a resize starts, and passed to
        /// NodeShape.Resize on every move.
        /// </summary>
        private Size minSize;

        private Diagram diagram;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Scaled extent of the scrollable content, computed by UpdateGridSize. DrawGrid divides it
        /// back by the zoom to know how far to draw dots.
        /// </summary>
        private Size gridSize;
        private TextBox tbEdit;
        /// <summary>
        /// Edit state: the descriptor holds the original text that EndEdit compares against.
        /// editBounds are the unscaled text bounds used to draw the frame. The flag records whether
        /// the edited element is not the shape's own element.
        /// </summary>
        private EditDescriptor editDescriptor;
        private Rectangle editBounds;
        private bool isEditingCompartmentItem;

        private ToolTip toolTip;
        /// <summary>
        /// Copy of the errors of the element under the pointer when the tool tip was built, used to
        /// compose its text.
        /// </summary>
        private Collection<ModelElementError> errors = new Collection<ModelElementError>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets the absolute size of the current diagram within the modeling surface.
        /// </summary>
        public Size AbsoluteSize
        {
            // This is the AutoScrollMinSize that UpdateGridSize assigns: the zoomed diagram size
            // plus one grid cell, but never smaller than the client size times the zoom scale.
            get
            {
                return this.AutoScrollMinSize;
            }
        }

        private bool AltKeyDown
        {
            get { return altKeyDown; }

            set { altKeyDown = value; }
        }

        /// <summary>
        /// x and y are diagram coordinates. The method checks the same targets as
        /// ResolveNodeShapeClickAction, in the same order: the node's own symbol, then the outer
        /// compartment, then each compartment. It only reports a hit and toggles nothing;
        /// IdleStateMouseMove uses it to show the hand cursor.
        /// </summary>
        private bool CanCollapseExpandAt(int x, int y)
        {
            NodeShape shape = this.Diagram.GetShapeAt(x, y) as NodeShape;
            if (shape == null)
            {
                return false;
            }

            if (shape.HitTestCollapseExpandSymbol(x, y))
            {
                return true;
            }

            CompartmentizedNodeShape compartmentizedShape = shape as CompartmentizedNodeShape;
            if (compartmentizedShape == null)
            {
                return false;
            }

            if (compartmentizedShape.OuterCompartment != null)
            {
                if (compartmentizedShape.OuterCompartment.HitTestCollapseExpandSymbol(x, y))
                {
                    return true;
                }
            }

            foreach (Compartment compartment in compartmentizedShape.Container.Compartments)
            {
                if (compartment.HitTestCollapseExpandSymbol(x, y))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The setter copies the flag into Diagram.MultiSelect. This lets the diagram's own
        /// MouseDown handling see whether Control is held. Reset setting it to false also switches
        /// multi-select off on the diagram.
        /// </summary>
        private bool ControlKeyDown
        {
            get { return controlKeyDown; }

            set
            {
                controlKeyDown = value;

                if (this.Diagram != null)
                {
                    this.Diagram.MultiSelect = value;
                }
            }
        }

        /// <summary>
        /// Disposing and nulling the tool tip lets the next SyncToolTip build a fresh one for
        /// whatever element is under the pointer, because a tool tip is only created while this
        /// field is null.
        /// </summary>
        private void ClearToolTip()
        {
            if (toolTip != null)
            {
                toolTip.Dispose();
                toolTip = null;
            }
        }

        /// <summary>
        /// The tool tip appears after one second and stays up to thirty seconds. Tag carries the
        /// element whose errors DrawTooltipHandler paints. The Popup handler cancels the tip while
        /// the surface's context menu is showing.
        /// </summary>
        private ToolTip CreateToolTip(ModelElement element)
        {
            ToolTip toolTip = new ToolTip();
            toolTip.InitialDelay = 1000;
            toolTip.AutoPopDelay = 30000;
            toolTip.Tag = element;
            toolTip.Draw += new DrawToolTipEventHandler(this.DrawTooltipHandler);
            toolTip.OwnerDraw = true;
            toolTip.Popup += delegate(object sender, PopupEventArgs e) { e.Cancel = this.ContextMenuStrip != null && this.ContextMenuStrip.Visible; };
            return toolTip;
        }

        /// <summary>
        /// Gets or sets the <see cref="Diagram"/> whose models will be edited within this
        /// <see cref="ModelingSurface"/>.
        /// </summary>
        [Browsable(false)]
        public Diagram Diagram
        {
            get { return diagram; }

            // Assigning the same instance returns at once, so handlers are never subscribed twice.
            // The order matters: unsubscribe from the old diagram, then Reset, then swap, then
            // subscribe. After that, Sync computes the scroll size and Refresh repaints at once.
            set
            {
                if (value == diagram)
                {
                    return;
                }

                if (this.Diagram != null)
                {
                    this.Diagram.SelectionChanged -= this.DiagramSelectionChangedHandler;
                    this.Diagram.Updated -= this.DiagramUpdatedHandler;
                }

                // Reset runs while the field still holds the old diagram. So it clears
                // HighlightedElement and MultiSelect on the diagram being replaced, not on the new
                // one.
                this.Reset();

                diagram = value;

                if (diagram != null)
                {
                    this.Diagram.SelectionChanged += this.DiagramSelectionChangedHandler;
                    this.Diagram.Updated += this.DiagramUpdatedHandler;
                }

                this.Sync();
                this.Refresh();
            }
        }

        /// <summary>
        /// Handles the diagram SelectionChanged event.
        /// </summary>
        /// <param name="sender">The object that invoked the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void DiagramSelectionChangedHandler(object sender, EventArgs e)
        {
            // The diagram's event is re-raised with the surface as sender and empty arguments.
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handles the diagram Updated event.
        /// </summary>
        /// <param name="sender">The object that invoked the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void DiagramUpdatedHandler(object sender, EventArgs e)
        {
            // Sync runs before Updated is raised, so listeners already see the new scroll size and
            // a pending repaint.
            this.Sync();

            if (this.Updated != null)
            {
                this.Updated(this, EventArgs.Empty);
            }
        }
        #endregion

        /// <summary>
        /// Draws grid on specified graphics.
        /// </summary>
        /// <param name="graphics">The <see cref="Graphics"/> object on which to
        /// render grid.</param>
        private void DrawGrid(Graphics graphics)
        {
            // The transform and a graphics container are saved first and both restored in finally,
            // so the zoom scaling applied here does not leak into the diagram drawing that follows
            // in OnPaint.
            Matrix matrix = graphics.Transform;
            GraphicsContainer container = graphics.BeginContainer();
            try
            {
                graphics.ScaleTransform(this.Diagram.ZoomScale, this.Diagram.ZoomScale);

                // gridSize is already zoomed, so dividing by the scale gives the extent in diagram
                // units. Example: a width of 1200 at ZoomScale 2 gives 600 units.
                int width = Convert.ToInt32(gridSize.Width * (1f / Math.Abs(this.Diagram.ZoomScale)));
                int height = Convert.ToInt32(gridSize.Height * (1f / Math.Abs(this.Diagram.ZoomScale)));

                // When zoomed out, the extent is divided by the percentage as well. At ZoomScale
                // 0.5 a width of 1200 becomes 2400 from the line above, then 2400 * 100 / 50 =
                // 4800 units.
                if (this.Diagram.ZoomScale < 1f)
                {
                    int percent = Convert.ToInt32(Math.Abs(this.Diagram.ZoomScale * 100f));
                    width = width * 100 / percent;
                    height = height * 100 / percent;
                }

                // One 1-by-1 dot is drawn at every multiple of Diagram.GridSize in diagram units.
                // The scale transform places and sizes the dots for the current zoom.
                for (int y = 0; y < height; y += Diagram.GridSize)
                {
                    for (int x = 0; x < width; x += Diagram.GridSize)
                    {
                        graphics.FillRectangle(
                                    Diagram.GridForegroundSet.Brush,
                                    x,
                                    y,
                                    1,
                                    1);
                    }
                }
            }
            finally
            {
                graphics.EndContainer(container);
                graphics.Transform = matrix;
            }
        }

        /// <summary>
        /// The handler paints a light vertical gradient and the border, then one row per error: a
        /// 16-pixel icon at x 2 and the message text at x 16. It draws from element.Errors, not
        /// from the tool tip's own text.
        /// </summary>
        private void DrawTooltipHandler(object sender, DrawToolTipEventArgs e)
        {
            ModelElement element = (sender as ToolTip).Tag as ModelElement;

            if (element == null)
            {
                return;
            }

            using (LinearGradientBrush brush = new LinearGradientBrush(e.Bounds, Color.FromArgb(250, 250, 250), Color.WhiteSmoke, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }

            e.DrawBorder();

            // The first row starts half a line height down, using a measured sample string for the
            // height. Each later row moves down by the measured height of the previous message.
            Size size = e.Graphics.MeasureString("Say", e.Font).ToSize();
            Int32 offset = size.Height / 2;
            Int32 left = 2;

            foreach (ModelElementError error in element.Errors)
            {
                string text = this.GetErrorMessage(error);
                size = e.Graphics.MeasureString(text, e.Font).ToSize();
                e.Graphics.DrawImage(this.GetErrorImage(error), left, offset - 1, 16, 16);
                e.Graphics.DrawString(text, e.Font, System.Drawing.SystemBrushes.ControlText, new PointF(left + 14, offset));
                offset += size.Height;
            }
        }

        /// <summary>
        /// Ensures the visible selection is visible to the user.
        /// </summary>
        public void EnsureVisibleSelection()
        {
            // The method returns with no diagram or an empty selection. If the selection is not
            // itself a shape, it looks up a shape for the selected element.
            if (diagram == null || diagram.SelectedElements.Count == 0)
            {
                return;
            }

            Shape shape = diagram.SelectedShape;

            if (shape == null)
            {
                shape = diagram.FindShape(diagram.SelectedElement, true);
            }

            if (shape != null)
            {
                float x;
                float y;

                // Links are centred on their start point and nodes on their middle. Any other kind
                // of shape leaves the scroll position unchanged.
                if (shape is LinkShape)
                {
                    LinkShape linkShape = shape as LinkShape;
                    x = linkShape.StartPoint.X;
                    y = linkShape.StartPoint.Y;
                }
                else if (shape is NodeShape)
                {
                    NodeShape nodeShape = shape as NodeShape;
                    x = nodeShape.Location.X + nodeShape.Bounds.Width / 2;
                    y = nodeShape.Location.Y + nodeShape.Bounds.Height / 2;
                }
                else
                {
                    return;
                }

                x *= this.Diagram.ZoomScale;
                y *= this.Diagram.ZoomScale;

                // The anchor is scaled to client units, then half the control size is taken off so
                // the anchor lands mid-view. Example: a node at 400,300 sized 100 by 60, at zoom 1
                // in a 500 by 400 control, gives 450,330 minus 250,200, which is 200,130.
                float x1 = x - (this.Size.Width / 2);
                float y1 = y - (this.Size.Height / 2);

                this.AutoScrollPosition = new Point(Convert.ToInt32(x1), Convert.ToInt32(y1));
            }
        }

        /// <summary>
        /// Sets Diagram.Zoom to the percentage from GetFitToWindowValue, so Diagram must be set.
        /// </summary>
        public void FitToWindow()
        {
            this.Diagram.Zoom = this.GetFitToWindowValue();
        }

        /// <summary>
        /// Converts a client point to diagram coordinates. AutoScrollPosition is negative or zero,
        /// so subtracting it adds the scrolled distance. Example: client 100,50 with scroll -200,0
        /// at ZoomScale 0.5 gives 300/0.5 and 50/0.5, which is 600,100.
        /// </summary>
        public Point GetAbsolutePoint(Point point)
        {
            return this.GetAbsolutePoint(point.X, point.Y);
        }

        private Point GetAbsolutePoint(int x, int y)
        {
            x = Convert.ToInt32((x - this.AutoScrollPosition.X) / this.Diagram.ZoomScale);
            y = Convert.ToInt32((y - this.AutoScrollPosition.Y) / this.Diagram.ZoomScale);

            return new Point(x, y);
        }

        /// <summary>
        /// Only Hint and Warning have their own icons; every other level draws the error icon.
        /// </summary>
        private Image GetErrorImage(ModelElementError error)
        {
            switch (error.ErrorLevel)
            {
                case ErrorLevel.Hint:
                {
                    return Resources.ModelHint;
                }
                case ErrorLevel.Warning:
                {
                    return Resources.ModelWarning;
                }
                default:
                {
                    return Resources.ModelError;
                }
            }
        }

        /// <summary>
        /// Produces text such as "#12 : message", used both for the tool tip text and for each
        /// drawn row.
        /// </summary>
        private string GetErrorMessage(ModelElementError error)
        {
            return String.Format("#{0} : {1}", error.ErrorNumber, error.Message);
        }

        /// <summary>
        /// The reverse of GetAbsolutePoint for a rectangle: scale first, then add the scroll
        /// offset. Example: bounds 100,40,80,20 at scale 1.5 with scroll -30,0 give 120,60,120,30.
        /// </summary>
        private Rectangle GetEditRectangle(Rectangle bounds, float scale)
        {
            int left = Convert.ToInt32((bounds.Left * scale) + this.AutoScrollPosition.X);
            int top = Convert.ToInt32((bounds.Top * scale) + this.AutoScrollPosition.Y);
            int width = Convert.ToInt32(bounds.Width * scale);
            int height = Convert.ToInt32(bounds.Height * scale);
            return new Rectangle(left, top, width, height);
        }

        /// <summary>
        /// Gets the value that can be applied to the <see cref="Diagram.Zoom"/> property
        /// so the diagram width and height is fitted within the visible region.
        /// </summary>
        /// <returns>The value that can be applied as a <see cref="Diagram.Zoom"/> property.</returns>
        public int GetFitToWindowValue()
        {
            // With no diagram the result is 0. When the whole diagram already fits unscaled, the
            // result is 100, so the value never asks for a zoom above 100.
            if (this.Diagram == null)
            {
                return 0;
            }

            if (this.Width >= this.Diagram.Width && this.Height >= this.Diagram.Height)
            {
                return 100;
            }
            else
            {
                // The dimension to fit is the one that needs the smaller zoom. One grid cell is kept
                // as a margin, and integer division truncates. Example: Width 800, GridSize 10,
                // diagram width 1580 whose height fits at that zoom gives 790 * 100 / 1580 = 50.
                if ((this.Width - Diagram.GridSize) * this.Diagram.Height < (this.Height - Diagram.GridSize) * this.Diagram.Width)
                {
                    return (this.Width - Diagram.GridSize) * 100 / this.Diagram.Width;
                }
                else
                {
                    return (this.Height - Diagram.GridSize) * 100 / this.Diagram.Height;
                }
            }
        }

        /// <summary>
        /// Gets the shape at the specified point.
        /// </summary>
        /// <param name="point">The <see cref="System.Drawing.Point"/> representing
        /// the coordinates to test.</param>
        public Shape GetShapeAt(Point point)
        {
            // Takes a point in client coordinates and hit-tests at the matching diagram point.
            return this.diagram.GetShapeAt(this.GetAbsolutePoint(point));
        }

        /// <summary>
        /// The arrow keys move the selection (Diagram.KeyUp), so they are input keys: otherwise
        /// Mono treats them as dialog keys and moves the focus off the surface.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            Keys keyCode = keyData & Keys.KeyCode;
            return keyCode == Keys.Left || keyCode == Keys.Right || keyCode == Keys.Up || keyCode == Keys.Down
                || base.IsInputKey(keyData);
        }

        /// <summary>
        /// Draws the layout of this modeling surface.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"/>
        /// that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // In the designer only the base painting runs, so no diagram code is touched at design
            // time.
            if (this.DesignMode)
            {
                base.OnPaint(e);
                return;
            }

            this.BackColor = Diagram.GridBackgroundSet.Color;

            // Shifting the graphics by the scroll offset lets the grid, the diagram and the
            // overlays all draw in content coordinates. The drawing order puts the overlays and
            // the edit frame above the diagram.
            Point p = this.AutoScrollPosition;
            e.Graphics.TranslateTransform(p.X, p.Y);

            if (this.Diagram != null && this.Diagram.ShowGrid)
            {
                this.DrawGrid(e.Graphics);
            }

            if (diagram != null)
            {
                // BeginDraw receives the zoom scale, and EndDraw is paired with it in finally, so
                // it runs even when drawing throws.
                this.diagram.BeginDraw(e.Graphics, this.Diagram.ZoomScale);
                try
                {
                    this.diagram.Draw();

                    if (dragDescriptor != null && dragDescriptor.Length > 0)
                    {
                        // Drag overlays are drawn only while the cursor position, in client
                        // coordinates, lies within the client area.
                        if (this.ClientRectangle.Contains(this.PointToClient(Cursor.Position)))
                        {
                            // Dragging outlines every descriptor and Resizing outlines only the
                            // first. Any other state that has a descriptor, such as Selecting,
                            // draws the selection rectangle.
                            if (this.State == State.Dragging)
                            {
                                for (int i = 0; i < dragDescriptor.Length; i++)
                                {
                                    ShapePaint.DrawDragRectangle(e.Graphics, dragDescriptor[i]);
                                }
                            }
                            else if (this.State == State.Resizing)
                            {
                                ShapePaint.DrawDragRectangle(e.Graphics, dragDescriptor[0]);
                            }
                            else
                            {
                                ShapePaint.DrawSelectionRectangle(
                                    e.Graphics,
                                    dragDescriptor[0].Bounds);
                            }
                        }
                    }

                    // The link preview appears only after the drag threshold has been crossed, so
                    // a plain click on a link draws no drag line.
                    if (this.dragStarted)
                    {
                        if (this.rubberBand != null)
                        {
                            ShapePaint.DrawDragLine(
                            e.Graphics,
                            rubberBand.Points);
                        }
                    }

                    // The frame is drawn only for single-line edits of a shape's own element;
                    // compartment items and multi-line edits get none.
                    if (this.IsEditing && !isEditingCompartmentItem && !tbEdit.Multiline)
                    {
                        this.DrawTextBoxFrame(e.Graphics);
                    }
                }
                finally
                {
                    this.diagram.EndDraw();
                }
            }
        }

        private void OnShapeDoubleClick(Shape shape)
        {
            if (this.ShapeDoubleClick != null)
            {
                this.ShapeDoubleClick(this, new ShapeEventArgs(shape));
            }
        }

        /// <summary>
        /// Returns the surface to a clean Idle state: preview data, rubber band, drop highlight,
        /// resize handle and modifier flags are cleared. SetState also clears the remainders and
        /// dragStarted. A hand cursor is kept so a collapse or expand symbol under the pointer
        /// stays marked.
        /// </summary>
        private void Reset()
        {
            this.dragDescriptor = null;
            this.dragElement = null;

            if (this.rubberBand != null)
            {
                this.rubberBand.Dispose();
            }

            this.rubberBand = null;
            this.dragPointIndex = -1;

            if (this.diagram != null)
            {
                this.diagram.HighlightedElement = null;
            }

            this.highlightedShape = null;
            this.AltKeyDown = false;
            this.ControlKeyDown = false;
            this.SetState(State.Idle);
            this.resizeHandle = null;
            if (this.Cursor != Cursors.Hand)
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// x and y are diagram coordinates. The first hit wins, and each toggle runs in its own
        /// undo scope named after the action. It returns true when something was toggled, and
        /// IdleStateMouseDown then stops handling the press.
        /// </summary>
        private bool ResolveNodeShapeClickAction(NodeShape shape, int x, int y)
        {
            if (shape.HitTestCollapseExpandSymbol(x, y))
            {
                string message = shape.IsExpanded ? "Collapse Shape" : "Expand Shape";
                this.Diagram.Model.UndoEngine.BeginUndoScope(message);
                try
                {
                    this.Diagram.SelectShape(shape);
                    shape.Toggle();
                    // Returning inside try still runs the finally, so the undo scope is closed
                    // after the toggle.
                    return true;
                }
                finally
                {
                    this.Diagram.Model.UndoEngine.EndUndoScope();
                }
            }

            CompartmentizedNodeShape compartmentizedShape = shape as CompartmentizedNodeShape;
            if (compartmentizedShape == null)
            {
                return false;
            }

            // This branch toggles the outer compartment without changing the selection. Its undo
            // label uses the shape's IsExpanded together with the compartment name.
            if (compartmentizedShape.OuterCompartment != null)
            {
                if (compartmentizedShape.OuterCompartment.HitTestCollapseExpandSymbol(x, y))
                {
                    string message = (shape.IsExpanded ? "Collapse " : "Expand ") + compartmentizedShape.OuterCompartment.Name;
                    this.Diagram.Model.UndoEngine.BeginUndoScope(message);
                    try
                    {
                        compartmentizedShape.OuterCompartment.Toggle();
                        return true;
                    }
                    finally
                    {
                        this.Diagram.Model.UndoEngine.EndUndoScope();
                    }
                }
            }

            foreach (Compartment compartment in compartmentizedShape.Container.Compartments)
            {
                if (compartment.HitTestCollapseExpandSymbol(x, y))
                {
                    string message = compartment.IsExpanded ? "Collapse Compartment" : "Expand Compartment";
                    this.Diagram.Model.UndoEngine.BeginUndoScope(message);
                    try
                    {
                        this.Diagram.SelectShape(shape);
                        compartment.Toggle();
                        return true;
                    }
                    finally
                    {
                        this.Diagram.Model.UndoEngine.EndUndoScope();
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Selects all shapes within a diagram.
        /// </summary>
        public void SelectAll()
        {
            // Without a diagram nothing happens.
            if (this.Diagram != null)
            {
                this.Diagram.SelectAll();
            }
        }

        #region Events

        /// <summary>
        /// Occurs when selection is changed on <see cref="Diagram"/>.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Occurs when a <see cref="Shape"/> has been double clicked.
        /// </summary>
        public event EventHandler<ShapeEventArgs> ShapeDoubleClick;

        #endregion

        /// <summary>
        /// Every state change passes through here, so each new gesture starts with zero remainders
        /// and the drag threshold not yet crossed.
        /// </summary>
        private void SetState(State newState)
        {
            state = newState;
            remainderX = 0;
            remainderY = 0;
            dragStarted = false;
        }

        /// <summary>
        /// Gets the current <see cref="State"/>.
        /// </summary>
        [Browsable(false)]
        public State State
        {
            get { return state; }
        }

        /// <summary>
        /// Recomputes the scroll extent and schedules a repaint. It is called on layout, on diagram
        /// updates, on diagram replacement and after every mouse release that ends in Idle.
        /// </summary>
        private void Sync()
        {
            this.UpdateGridSize();
            this.Invalidate();
        }

        /// <summary>
        /// x and y are diagram coordinates; the method is called only from a press in Idle. A new
        /// tool tip is built only when none exists and the element under the point has errors. An
        /// existing one stays until ClearToolTip runs, on a move of more than five pixels from the
        /// press or on dispose.
        /// </summary>
        private void SyncToolTip(int x, int y)
        {
            if (this.Diagram == null)
            {
                return;
            }

            if (Diagram.HideToolTips)
            {
                return;
            }

            ModelElement element = this.Diagram.GetElementAt(x, y);

            if (toolTip == null)
            {
                if (element != null)
                {
                    if (element.Errors.Count > 0)
                    {
                        toolTip = CreateToolTip(element);

                        errors.Clear();

                        foreach (ModelElementError error in element.Errors)
                        {
                            errors.Add(error);
                        }

                        // The text is an empty line, then one line per error, each prefixed by
                        // asterisks. Two errors give "\n*******#1 : a\n*******#2 : b". The
                        // StringBuilder argument is only an initial capacity.
                        StringBuilder builder = new StringBuilder(this.errors.Count);

                        builder.AppendLine();

                        for (int i = 0; i < this.errors.Count; i++)
                        {
                            builder.Append("*******" + this.GetErrorMessage(this.errors[i]));

                            if (i < this.errors.Count - 1)
                            {
                                builder.AppendLine();
                            }
                        }

                        toolTip.SetToolTip(this, builder.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when the diagram layout is updated.
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// The anchor is the grid-aligned Left and Top of the current bounds. Width and height run
        /// from the anchor to the pointer, aligned to the grid. When the pointer is left of or
        /// above the anchor, one grid cell and then one more unit are taken off, so the size comes
        /// out negative.
        /// </summary>
        private static Rectangle UpdateDragSquareSize(Rectangle bounds, int x, int y)
        {
            int width = Diagram.GetAlignedCoordinate(x - bounds.Left) - (x < bounds.Left ? Diagram.GridSize : 0);
            int height = Diagram.GetAlignedCoordinate(y - bounds.Top) - (y < bounds.Top ? Diagram.GridSize : 0);

            if (width < 0)
            {
                width--;
            }

            if (height < 0)
            {
                height--;
            }

            int left = Diagram.GetAlignedCoordinate(bounds.Left);
            int top = Diagram.GetAlignedCoordinate(bounds.Top);

            return new Rectangle(left, top, width, height);
        }

        /// <summary>
        /// Works in client coordinates and only ever sets the flag, never clears it. The move must
        /// go strictly beyond DragSize. Example: with a 4 by 4 drag size and a press at 100,100, x
        /// 104 does not start a drag but x 105 does.
        /// </summary>
        private void UpdateDragState(int x, int y)
        {
            if (!this.dragStarted)
            {
                Size dragSize = SystemInformation.DragSize;
                if (x > this.mouseDownLocation.X + dragSize.Width ||
                    x < this.mouseDownLocation.X - dragSize.Width ||
                    y > this.mouseDownLocation.Y + dragSize.Height ||
                    y < this.mouseDownLocation.Y - dragSize.Height)
                {
                    this.dragStarted = true;
                }
            }
        }

        /// <summary>
        /// UpdateSize recomputes the diagram's extent, then one grid cell is added and the result
        /// is scaled. Example: a 1000 by 600 diagram with GridSize 10 at zoom 0.5 in an 800 by 500
        /// client gives 505 by 305 against a minimum of 400 by 250, so 505 by 305.
        /// </summary>
        private void UpdateGridSize()
        {
            if (diagram == null)
            {
                return;
            }

            Size surfaceSize;

            surfaceSize = new Size(
                   Convert.ToInt32(this.ClientSize.Width * this.Diagram.ZoomScale),
                   Convert.ToInt32(this.ClientSize.Height * this.Diagram.ZoomScale));

            diagram.UpdateSize();
            int width = diagram.Width + Diagram.GridSize;
            int height = diagram.Height + Diagram.GridSize;
            width = Convert.ToInt32(width * this.Diagram.ZoomScale);
            height = Convert.ToInt32(height * this.Diagram.ZoomScale);

            gridSize.Width = Math.Max(width, surfaceSize.Width);
            gridSize.Height = Math.Max(height, surfaceSize.Height);

            // AutoScrollMinSize is assigned only when it changes, so repeated calls from Layout,
            // through Sync, leave the scroll state alone when the size is unchanged.
            if (this.AutoScrollMinSize.Width != gridSize.Width || this.AutoScrollMinSize.Height != gridSize.Height)
            {
                this.AutoScrollMinSize = new Size(gridSize.Width, gridSize.Height);
            }

            this.Invalidate();
        }

        #region EventHandlers

        /// <summary>
        /// '-' collapses and '+' expands every selected node shape, with other shapes skipped, as
        /// one undo step. The label names the element when exactly one shape is selected. With no
        /// selection, key presses are ignored.
        /// </summary>
        private void ModelingSurface_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (this.Diagram == null || this.Diagram.SelectedShapes.Count == 0)
            {
                return;
            }

            if (e.KeyChar == '-')
            {
                string message;

                if (this.Diagram.SelectedShapes.Count == 1)
                {
                    message = String.Format("Collapse '{0}'", this.Diagram.SelectedShape.Element.Name);
                }
                else
                {
                    message = "Collapse Shapes";
                }

                this.Diagram.Model.UndoEngine.BeginUndoScope(message);
                try
                {
                    foreach (Shape shape in this.Diagram.SelectedShapes)
                    {
                        NodeShape nodeShape = shape as NodeShape;
                        if (nodeShape != null)
                        {
                            nodeShape.Collapse();
                        }
                    }
                }
                finally
                {
                    this.Diagram.Model.UndoEngine.EndUndoScope();
                }
            }
            else if (e.KeyChar == '+')
            {
                string message;

                if (this.Diagram.SelectedShapes.Count == 1)
                {
                    message = String.Format("Expand '{0}'", this.Diagram.SelectedShape.Element.Name);
                }
                else
                {
                    message = "Expand Shapes";
                }

                this.Diagram.Model.UndoEngine.BeginUndoScope(message);

                try
                {
                    foreach (Shape shape in this.Diagram.SelectedShapes)
                    {
                        NodeShape nodeShape = shape as NodeShape;
                        if (nodeShape != null)
                        {
                            nodeShape.Expand();
                        }
                    }
                }
                finally
                {
                    this.Diagram.Model.UndoEngine.EndUndoScope();
                }
            }
        }

        /// <summary>
        /// Every key down refreshes both modifier flags from the event. F2 starts a text edit when
        /// exactly one element is selected.
        /// </summary>
        private void ModelingSurface_KeyDown(object sender, KeyEventArgs e)
        {
            this.AltKeyDown = e.Alt;
            this.ControlKeyDown = e.Control;

            if (e.KeyCode == Keys.F2 && this.Diagram != null && this.Diagram.SelectedElements.Count == 1)
            {
                this.BeginEdit(this.Diagram.SelectedElement);
            }
        }

        /// <summary>
        /// Releasing any key clears both modifier flags, then the diagram handles the key itself,
        /// for example moving the selection.
        /// </summary>
        private void ModelingSurface_KeyUp(object sender, KeyEventArgs e)
        {
            this.AltKeyDown = false;
            this.ControlKeyDown = false;

            if (this.Diagram != null)
            {
                this.Diagram.KeyUp(e);
            }
        }

        #region Modeling Surface events

        /// <summary>
        /// The press location is recorded before the diagram check, so the drag threshold always
        /// starts from the latest press.
        /// </summary>
        private void ModelingSurface_MouseDown(object sender, MouseEventArgs e)
        {
            this.mouseDownLocation = new Point(e.X, e.Y);

            if (this.diagram == null)
            {
                return;
            }

            // Each press ends in Reset, which clears the modifier flags; under X11 a held Control or
            // Alt does not repeat its KeyDown, so a key still held sets its flag again here.
            if ((ModifierKeys & Keys.Control) == Keys.Control)
                this.ControlKeyDown = true;
            if ((ModifierKeys & Keys.Alt) == Keys.Alt)
                this.AltKeyDown = true;

            // Any open text edit is committed before the click is interpreted, so the click acts
            // on the diagram and not on the edit box.
            this.EndEdit();

            Point p = this.GetAbsolutePoint(e.X, e.Y);
            this.lastX = p.X;
            this.lastY = p.Y;


            // Only a press in Idle starts a gesture. Refresh paints the new selection at once, and
            // the zero-delta move that follows updates the resize handle and cursor for that
            // selection.
            if (this.State == State.Idle)
            {
                this.IdleStateMouseDown(this.lastX, this.lastY, e);
                this.Refresh();
                this.IdleStateMouseMove(this.lastX, this.lastY, 0, 0);
            }
        }

        /// <summary>
        /// x and y are diagram coordinates. The order is: tool tip, text edit on a second left
        /// click, collapse or expand, selection through Diagram.MouseDown, and finally the choice
        /// of gesture state. A right click on a shape stops after selection, so it never starts a
        /// drag or resize.
        /// </summary>
        private void IdleStateMouseDown(int x, int y, MouseEventArgs e)
        {
            this.SyncToolTip(x, y);

            // A left click on the already single-selected element's text starts editing instead of
            // any other action. So does a left click on that element when no shape is selected.
            if (this.Diagram.SelectedElements.Count == 1)
            {
                ModelElement element = this.Diagram.GetElementAt(x, y);

                if (element == this.Diagram.SelectedElement)
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        if (this.Diagram.SelectedShape == null ||
                            this.Diagram.SelectedShape.HitTestText(x, y))
                        {
                            this.BeginEdit();
                            return;
                        }
                    }
                }
            }

            Shape shape;

            // A handle found during the previous hover fixes the target shape, even if the hit
            // test at the press point would give something else.
            if (this.resizeHandle != null)
            {
                shape = this.resizeHandle.Shape;
            }
            else
            {
                shape = diagram.GetShapeAt(x, y, this.resizeHandle != null, null);
            }
            // A left click on empty space clears the selection and starts a rubber-band selection.
            // Other buttons go to the diagram unchanged.
            if (shape == null)
            {
                if (e.Button == MouseButtons.Left)
                {
                    diagram.ClearSelection();
                    this.SetState(State.Selecting);
                }
                else
                {
                    diagram.MouseDown(x, y);
                }
            }
            else
            {
                if (this.resizeHandle == null)
                {
                    NodeShape nodeShape = shape as NodeShape;
                    if (nodeShape != null)
                    {
                        if (this.ResolveNodeShapeClickAction(nodeShape, x, y))
                        {
                            this.ignoreShapeDoubleClick = true;
                            return;
                        }
                    }

                    this.Diagram.MouseDown(x, y);
                }

                if (e.Button == MouseButtons.Right)
                {
                    return;
                }

                // On a handle, a node shape enters Resizing. A link enters ResizingLine on the
                // handle's point, but only when the handle is enabled.
                if (this.resizeHandle != null && shape.AllowResize)
                {
                    if (shape is NodeShape)
                    {
                        this.SetState(State.Resizing);
                    }
                    else if (shape is LinkShape)
                    {
                        if (this.resizeHandle.Enabled)
                        {
                            this.rubberBand = new RubberBand(shape as LinkShape);
                            this.dragPointIndex = this.resizeHandle.Index;
                            this.SetState(State.ResizingLine);
                        }
                    }
                }
                else
                {
                    // With Control held, the press only updates the selection and never starts a
                    // drag.
                    if (!this.ControlKeyDown)
                    {
                        if (shape is NodeShape)
                        {
                            this.SetState(State.Dragging);
                            // When a single element other than this shape's own element is
                            // selected, that element alone is dragged rather than the selected
                            // shapes.
                            if (diagram.SelectedElements.Count == 1 && shape.Element != diagram.SelectedElement)
                            {
                                this.dragElement = diagram.SelectedElement;
                            }
                        }
                        else if (shape is LinkShape)
                        {
                            // A press on the body of a resizable link adds a grid-aligned bend
                            // point to the rubber band and drags it. The state stays Idle if
                            // AddBendPoint returns -1.
                            if (shape.AllowResize)
                            {
                                this.rubberBand = new RubberBand(shape as LinkShape);
                                this.dragPointIndex = this.rubberBand.AddBendPoint(Diagram.GetAlignedCoordinate(x), Diagram.GetAlignedCoordinate(y));
                                if (this.dragPointIndex != -1)
                                {
                                    this.SetState(State.ResizingLine);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void ModelingSurface_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.diagram == null)
            {
                return;
            }

            // Moving more than five client pixels away from the press point closes the tool tip.
            if (Math.Abs(this.mouseDownLocation.X - e.X) > 5 || Math.Abs(this.mouseDownLocation.Y - e.Y) > 5)
            {
                this.ClearToolTip();
            }

            Point p = this.GetAbsolutePoint(e.X, e.Y);

            // Deltas are in diagram units, so zoom changes their size. At ZoomScale 0.5, three
            // client pixels become a change of about 6. A move that rounds to the same diagram
            // point returns early and leaves lastX and lastY as they were.
            int deltaX = p.X - this.lastX + this.remainderX;
            int deltaY = p.Y - this.lastY + this.remainderY;

            if (deltaX == 0 && deltaY == 0)
            {
                return;
            }

            if (this.state == State.Dragging)
            {
                this.DraggingStateMouseMove(p.X, p.Y, deltaX, deltaY, e);
            }
            else if (this.state == State.Idle)
            {
                this.IdleStateMouseMove(p.X, p.Y, deltaX, deltaY);
            }
            else if (this.state == State.Resizing)
            {
                this.ResizingStateMouseMove(deltaX, deltaY);
            }
            else if (this.state == State.ResizingLine)
            {
                this.ResizingLineStateMouseMove(deltaX, deltaY, e);
            }
            else if (this.state == State.Selecting)
            {
                this.SelectingStateMouseMove(p.X, p.Y, deltaX, deltaY);
            }

            // The last position is stored only after the state handler has used the delta, so the
            // next move measures from this point.
            this.lastX = p.X;
            this.lastY = p.Y;
        }

        /// <summary>
        /// The handle search runs only for exactly one selected resizable shape. Holding Alt over
        /// the selected link shows the move cursor and skips the collapse check.
        /// </summary>
        private void IdleStateMouseMove(int x, int y, int deltaX, int deltaY)
        {
            if (diagram.SelectedShapes.Count == 1 && diagram.SelectedShape.AllowResize)
            {
                this.resizeHandle = diagram.SelectedShape.GetResizeHandleAt(x, y);
                if (this.resizeHandle != null)
                {
                    this.Cursor = this.resizeHandle.Cursor;
                }
                else
                {
                    if (this.AltKeyDown && diagram.SelectedShape is LinkShape)
                    {
                        if (diagram.SelectedShape.HitTest(x, y))
                        {
                            this.Cursor = Cursors.SizeAll;
                            return;
                        }
                    }

                    this.Cursor = Cursors.Arrow;
                }
            }

            // Only the hand and arrow cursors are switched here, so a resize-handle cursor set
            // just above is not overwritten.
            if (this.Cursor == Cursors.Hand || this.Cursor == Cursors.Arrow)
            {
                if (this.CanCollapseExpandAt(x, y))
                {
                    this.Cursor = Cursors.Hand;
                }
                else
                {
                    this.Cursor = Cursors.Arrow;
                }
            }
        }

        private void DraggingStateMouseMove(int x, int y, int deltaX, int deltaY, MouseEventArgs e)
        {
            // Nothing moves until the drag threshold is crossed, which keeps small jitters during
            // a click from moving shapes.
            if (!this.dragStarted)
            {
                this.UpdateDragState(e.X, e.Y);

                if (!this.dragStarted)
                {
                    return;
                }
            }

            if (this.dragDescriptor == null)
            {
                this.Cursor = Cursors.SizeAll;

                if (dragElement == null)
                {
                    // One descriptor per selected node shape, with links skipped.
                    // DraggingStateMouseUp walks the same filtered sequence, so index i of the
                    // array belongs to the i-th node shape on both sides.
                    this.dragDescriptor = new DragDescriptor[diagram.SelectedShapes.OfType<NodeShape>().Count()];
                    int index = 0;
                    foreach (NodeShape shape in diagram.SelectedShapes.OfType<NodeShape>())
                    {
                        dragDescriptor[index] = shape.GetDragDescriptor();
                        index++;
                    }
                }
                else
                {
                    dragDescriptor = new DragDescriptor[1];
                    // For a child element, the descriptor comes from the shape of the element's
                    // parent.
                    dragDescriptor[0] = (this.Diagram.FindShape(dragElement.Parent) as NodeShape).GetDragDescriptor(dragElement);
                }
            }

            // Offsets add up move by move, so each descriptor ends at its start plus the whole
            // pointer travel.
            for (int i = 0; i < this.dragDescriptor.Length; i++)
            {
                this.dragDescriptor[i].Offset(deltaX, deltaY);
            }

            if (this.dragElement != null)
            {
                this.Diagram.HighlightedElement = null;
                this.highlightedShape = this.Diagram.GetShapeAt(x, y);

                if (this.highlightedShape != null && this.highlightedShape.Element != null)
                {
                    this.Diagram.HighlightedElement = this.highlightedShape.Element;

                    // A target is refused when it is the current parent or cannot parent the
                    // element. The highlight is then cleared, because release only re-parents when
                    // HighlightedElement is set.
                    if (this.Diagram.HighlightedElement == dragElement.Parent || !this.Diagram.HighlightedElement.CanParent(dragElement))
                    {
                        this.Diagram.HighlightedElement = null;
                        this.Cursor = Cursors.No;
                    }
                    else
                    {
                        this.Cursor = Cursors.SizeAll;
                    }
                }
                else
                {
                    this.Diagram.HighlightedElement = null;
                    this.Cursor = Cursors.No;
                }
            }

            this.Invalidate();
        }

        /// <summary>
        /// Resizing has no drag threshold. The first move captures the selected node's descriptor
        /// and minimum size. Each move passes the preview bounds, the handle and the delta to
        /// NodeShape.Resize, bounded by that minimum.
        /// </summary>
        private void ResizingStateMouseMove(int deltaX, int deltaY)
        {
            if (this.dragDescriptor == null)
            {
                this.dragDescriptor = new DragDescriptor[1];
                this.dragDescriptor[0] = (diagram.SelectedShape as NodeShape).GetDragDescriptor();

                this.minSize = (diagram.SelectedShape as NodeShape).MinimumSize;
            }

            this.dragDescriptor[0].SetBounds(NodeShape.Resize(this.dragDescriptor[0].Bounds, this.resizeHandle, deltaX, deltaY, this.minSize));

            this.Invalidate();
        }

        /// <summary>
        /// After the drag threshold, each move shifts the chosen rubber-band point by the delta.
        /// </summary>
        private void ResizingLineStateMouseMove(int deltaX, int deltaY, MouseEventArgs e)
        {
            if (!this.dragStarted)
            {
                this.UpdateDragState(e.X, e.Y);

                if (!this.dragStarted)
                {
                    return;
                }
            }

            this.rubberBand.OffsetPoint(this.dragPointIndex, deltaX, deltaY);

            this.Invalidate();
        }

        /// <summary>
        /// The first move anchors a zero-size rectangle at the grid-aligned pointer. Each later
        /// move rebuilds it from that anchor to the pointer through UpdateDragSquareSize.
        /// </summary>
        private void SelectingStateMouseMove(int x, int y, int deltaX, int deltaY)
        {
            if (this.dragDescriptor == null)
            {
                this.dragDescriptor = new DragDescriptor[1];
                this.dragDescriptor[0] = new DragDescriptor(new Rectangle(Diagram.GetAlignedCoordinate(x), Diagram.GetAlignedCoordinate(y), 0, 0));
            }

            this.dragDescriptor[0].SetBounds(UpdateDragSquareSize(this.dragDescriptor[0].Bounds, x, y));

            this.Invalidate();
        }

        /// <summary>
        /// Each state handler commits its preview and sets Idle. The Idle branch then clears the
        /// gesture state with Reset and recomputes the scroll extent. It also runs after a press
        /// that started no gesture.
        /// </summary>
        private void ModelingSurface_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.diagram == null)
            {
                return;
            }

            if (this.state == State.Dragging)
            {
                this.DraggingStateMouseUp();
            }
            else if (this.state == State.Resizing)
            {
                this.ResizingStateMouseUp();
            }
            else if (this.state == State.ResizingLine)
            {
                this.ResizingLineStateMouseUp();
            }
            else if (this.state == State.Selecting)
            {
                this.SelectingStateMouseUp();
            }

            if (this.Cursor != Cursors.Hand)
            {
                this.Cursor = Cursors.Arrow;
            }

            if (this.state == State.Idle)
            {
                this.Reset();
                this.Sync();
            }
        }

        /// <summary>
        /// Moving the selection applies every preview rectangle in one undo scope. The label counts
        /// all selected shapes, links included. For a dragged child element, the element is removed
        /// from its old parent and added to the highlighted element, and only when a valid target
        /// was highlighted.
        /// </summary>
        private void DraggingStateMouseUp()
        {
            if (this.dragDescriptor != null)
            {
                if (dragElement == null)
                {
                    string message;

                    if (diagram.SelectedShapes.Count > 1)
                    {
                        message = String.Format("Move {0} Shapes", diagram.SelectedShapes.Count);
                    }
                    else
                    {
                        message = String.Format("Move '{0}'", diagram.SelectedShape.Element.Name);
                    }

                    this.Diagram.Model.UndoEngine.BeginUndoScope(message);
                    try
                    {
                        int index = 0;
                        foreach (NodeShape shape in diagram.SelectedShapes.OfType<NodeShape>())
                        {
                            shape.SetBounds(dragDescriptor[index].Bounds);
                            index++;
                        }
                    }
                    finally
                    {
                        this.Diagram.Model.UndoEngine.EndUndoScope();
                    }
                }
                else
                {
                    if (diagram.HighlightedElement != null)
                    {
                        if (dragElement.Parent != null)
                        {
                            dragElement.Parent.Elements.Remove(dragElement);
                        }

                        diagram.HighlightedElement.Elements.Add(dragElement);
                    }
                }
            }

            this.SetState(State.Idle);
        }

        /// <summary>
        /// Applies the preview bounds to the selected node shape as one undo step. If the pointer
        /// never moved, no descriptor exists and the shape is left unchanged.
        /// </summary>
        private void ResizingStateMouseUp()
        {
            if (this.dragDescriptor != null)
            {
                string message = String.Format("Resize '{0}'", diagram.SelectedShape.Element.Name);
                this.Diagram.Model.UndoEngine.BeginUndoScope(message);
                try
                {
                    NodeShape shape = diagram.SelectedShape as NodeShape;
                    shape.SetBounds(dragDescriptor[0].Bounds);
                }
                finally
                {
                    this.Diagram.Model.UndoEngine.EndUndoScope();
                }
            }

            this.SetState(State.Idle);
        }

        /// <summary>
        /// Apply is called only when the drag threshold was crossed. Reset then disposes the rubber
        /// band in every case.
        /// </summary>
        private void ResizingLineStateMouseUp()
        {
            if (this.dragStarted)
            {
                string message = String.Format("Resize '{0}'", rubberBand.Link.Element.Name);
                this.Diagram.Model.UndoEngine.BeginUndoScope(message);
                try
                {
                    rubberBand.Apply();
                }
                finally
                {
                    this.Diagram.Model.UndoEngine.EndUndoScope();
                }
            }

            this.SetState(State.Idle);
        }

        /// <summary>
        /// With a rectangle, the shapes inside it are selected. A click with no movement clears the
        /// selection.
        /// </summary>
        private void SelectingStateMouseUp()
        {
            if (this.dragDescriptor != null)
            {
                diagram.SelectAt(dragDescriptor[0].Bounds);
            }
            else
            {
                diagram.ClearSelection();
            }

            this.SetState(State.Idle);
        }

        /// <summary>
        /// Return commits the edit even for multi-line edits, so a line break cannot be typed with
        /// Enter.
        /// </summary>
        private void tbEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.EndEdit();
            }
        }

        /// <summary>
        /// Enter and Escape are marked handled here, so they do not reach the text box as typed
        /// characters; the key handlers commit or cancel instead.
        /// </summary>
        private void tbEdit_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r' || e.KeyChar == (char)Keys.Escape)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The hit test uses the last pointer position in diagram coordinates. ShapeDoubleClick is
        /// raised only outside the text area, and only when the point belongs to the shape's own
        /// element and not to a compartment item. A double click made of a collapse or expand click
        /// is swallowed once.
        /// </summary>
        private void ModelingSurface_DoubleClick(object sender, EventArgs e)
        {
            if (this.Diagram == null)
            {
                return;
            }

            this.Reset();

            Shape shape = this.Diagram.GetShapeAt(this.lastX, this.lastY);

            if (shape == null)
            {
                return;
            }

            ModelElement element = shape.GetElementAt(this.lastX, this.lastY);

            if (!shape.HitTestText(this.lastX, this.lastY) && shape.Element == element)
            {
                if (!this.ignoreShapeDoubleClick)
                {
                    this.OnShapeDoubleClick(shape);
                }
                else
                {
                    ignoreShapeDoubleClick = false;
                }
            }
        }

        /// <summary>
        /// Layout recomputes the scroll extent, covering client size changes and zoom.
        /// </summary>
        private void ModelingSurface_Layout(object sender, LayoutEventArgs e)
        {
            this.Sync();
        }

        /// <summary>
        /// Losing focus commits any open text edit.
        /// </summary>
        private void ModelingSurface_Leave(object sender, EventArgs e)
        {
            this.EndEdit();
        }

        /// <summary>
        /// Bit 32 of KeyState is the Alt key, so a drag-and-drop from the surface is cancelled
        /// unless Alt is held.
        /// </summary>
        private void ModelingSurface_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if ((e.KeyState & 32) == 0)
            {
                e.Action = DragAction.Cancel;
            }
        }

        /// <summary>
        /// This only refreshes the diagram's size and repaints. The scroll extent is recomputed by
        /// the Layout handler.
        /// </summary>
        private void ModelingSurface_SizeChanged(object sender, EventArgs e)
        {
            if (diagram != null)
            {
                diagram.UpdateSize();
                this.Invalidate();
            }
        }

        /// <summary>
        /// The repaint removes drag overlays, since OnPaint draws them only while the cursor is
        /// inside the client area.
        /// </summary>
        private void ModelingSurface_MouseLeave(object sender, EventArgs e)
        {
            this.Invalidate();
        }

        /// <summary>
        /// Escape closes the box without writing the text back to the element.
        /// </summary>
        private void tbEdit_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.CancelEdit();
            }
        }

        #endregion
        #endregion EventHandlers

        #region Editing

        /// <summary>
        /// Editing needs exactly one selected element whose shape allows editing. When no shape is
        /// selected, the shape lookup is allowed to search more widely. EnsureVisible and Refresh
        /// run before BeginEditImpl, which reads the text bounds from the shape.
        /// </summary>
        public void BeginEdit()
        {
            if (this.diagram == null)
            {
                return;
            }

            if (this.diagram.SelectedElements.Count != 1)
            {
                return;
            }

            ModelElement element = this.diagram.SelectedElement;
            Shape shape = this.diagram.FindShape(element, this.diagram.SelectedShape == null);
            if (shape != null && shape.AllowEdit)
            {
                shape.EnsureVisible(element);
                this.Refresh();
                this.BeginEditImpl(element, shape);
            }
        }

        /// <summary>
        /// A null element edits the current selection. Otherwise the element is selected first, and
        /// the edit starts only if the selection then holds something.
        /// </summary>
        public void BeginEdit(ModelElement element)
        {
            if (element == null)
            {
                this.BeginEdit();
                return;
            }

            this.diagram.SelectElement(element);

            if (this.diagram.SelectedElements.Count > 0)
            {
                this.BeginEdit();
            }
        }

        /// <summary>
        /// The box is placed over the zoomed text bounds before the descriptor is read. If there is
        /// no descriptor, the method returns and the box stays hidden. Tag keeps the edited element
        /// for EditingElement and EndEdit.
        /// </summary>
        private void BeginEditImpl(ModelElement element, Shape shape)
        {
            float scale = this.Diagram.ZoomScale;
            this.isEditingCompartmentItem = shape.Element != element;
            this.editBounds = shape.GetTextEditBounds(element);
            tbEdit.Bounds = GetEditRectangle(this.editBounds, scale);
            this.editDescriptor = shape.GetEditDescriptor(element);

            if (this.editDescriptor == null)
            {
                return;
            }

            this.tbEdit.ResetText();
            this.tbEdit.BorderStyle = BorderStyle.None;
            // The font size is scaled by the zoom to match the drawn text. The font of the previous
            // edit is disposed; the surface's own font, which the box shows at first, is not.
            Font font = this.tbEdit.Font;
            // Example: a descriptor font size of 9 at ZoomScale 1.5 gives a 13.5-point font in the
            // box.
            this.tbEdit.Font = new Font(this.editDescriptor.FontName, this.editDescriptor.FontSize * scale, this.editDescriptor.FontStyle);
            if (font != this.Font)
            {
                font.Dispose();
            }
            this.tbEdit.BackColor = this.editDescriptor.BackColor;
            this.tbEdit.ForeColor = this.editDescriptor.ForeColor;
            this.tbEdit.Multiline = this.editDescriptor.Multiline;
            // Wrapping is on only for multi-line edits. The full text starts selected, so typing
            // replaces it.
            this.tbEdit.WordWrap = tbEdit.Multiline;
            this.tbEdit.Text = this.editDescriptor.Text;
            this.tbEdit.SelectAll();
            this.tbEdit.Visible = true;
            this.tbEdit.Focus();
            this.tbEdit.Tag = element;
        }

        /// <summary>
        /// Hides the box and drops the element and descriptor, so IsEditing and EditingElement
        /// report no edit. Focus then returns to the surface.
        /// </summary>
        public void CancelEdit()
        {
            this.tbEdit.Visible = false;
            this.tbEdit.Tag = null;
            this.editDescriptor = null;
            // Under Mono the hidden text box stays the surface's active control and takes back
            // the focus given to the surface; taking it out and in again clears that.
            this.Controls.Remove(this.tbEdit);
            this.Controls.Add(this.tbEdit);
            this.Focus();
        }

        /// <summary>
        /// The frame reaches one pixel further left and up than the unscaled edit bounds, while its
        /// right and bottom edges stay in place. It is drawn white with a silver outline.
        /// </summary>
        private void DrawTextBoxFrame(Graphics graphics)
        {
            Rectangle rectangle = this.editBounds;

            rectangle.Inflate(0, 0);

            rectangle.Offset(-1, 0);
            rectangle.Y -= 1;
            rectangle.Height += 1;
            rectangle.Width += 1;
            graphics.FillRectangle(Brushes.White, rectangle);
            graphics.DrawRectangle(Pens.Silver, rectangle);
        }

        [Browsable(false)]
        public ModelElement EditingElement
        {
            // This is null whenever no edit is open, because CancelEdit clears the Tag.
            get { return this.tbEdit.Tag as ModelElement; }
        }

        /// <summary>
        /// When the box is hidden, the method does nothing. The element is written only if the text
        /// changed. An InvalidNameException shows its message and the edit still closes; other
        /// exceptions are not caught here.
        /// </summary>
        public void EndEdit()
        {
            if (!this.tbEdit.Visible)
            {
                return;
            }

            if (this.editDescriptor.Text != this.tbEdit.Text)
            {
                ModelElement element = this.tbEdit.Tag as ModelElement;

                try
                {
                    element.SetText(this.tbEdit.Text);
                }
                catch (InvalidNameException ex)
                {
                    MessageBox.Show(ex.Message, "Modeling Surface", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    Invalidate();
                }
            }

            this.CancelEdit();
        }

        /// <summary>
        /// True exactly while the edit box is showing.
        /// </summary>
        public bool IsEditing
        {
            get { return this.tbEdit.Visible; }
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The tool tip is not part of components, so ClearToolTip disposes it separately.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
                this.ClearToolTip();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code
        /// <summary>
        /// Every surface handler in this class is attached here to the control's own events. The
        /// text box location and size set here are replaced by BeginEditImpl at each edit.
        /// </summary>
        private void InitializeComponent()
        {
            this.tbEdit = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // tbEdit
            // 
            this.tbEdit.Location = new System.Drawing.Point(109, 36);
            this.tbEdit.Name = "tbEdit";
            this.tbEdit.Size = new System.Drawing.Size(100, 20);
            this.tbEdit.TabIndex = 0;
            this.tbEdit.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbEdit_KeyUp);
            this.tbEdit.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbEdit_KeyPress);
            this.tbEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbEdit_KeyDown);
            // 
            // ModelingSurface
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tbEdit);
            this.Name = "ModelingSurface";
            this.Size = new System.Drawing.Size(483, 316);
            this.DoubleClick += new System.EventHandler(this.ModelingSurface_DoubleClick);
            this.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.ModelingSurface_QueryContinueDrag);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.ModelingSurface_Layout);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ModelingSurface_MouseMove);
            this.Leave += new System.EventHandler(this.ModelingSurface_Leave);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ModelingSurface_KeyUp);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ModelingSurface_KeyPress);
            this.MouseLeave += new System.EventHandler(this.ModelingSurface_MouseLeave);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ModelingSurface_MouseUp);
            this.SizeChanged += new System.EventHandler(this.ModelingSurface_SizeChanged);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ModelingSurface_MouseDown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ModelingSurface_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
