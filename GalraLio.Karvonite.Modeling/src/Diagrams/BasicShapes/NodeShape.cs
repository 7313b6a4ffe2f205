/*
 * Keeps a rectangular diagram node whose position and size live in one bounds rectangle. Only the
 * Left, Top, Width and Height setters write that rectangle: they clamp the value, tell every link
 * shape in the diagram about the change inside a BeginUpdate/EndUpdate pair, snap to the grid and
 * call Modify. SetBounds, AlignToGrid, Offset, AlignTo and XML reading all go through those
 * setters, so limits and link updates apply however a node moves. Link end points are looked up in
 * the diagram's link list to find which border points are taken, to pick a free one or to clamp an
 * outside point onto the border. Sizing has two passes: drawing resets and records an optimal
 * width and height, and OptimizeSize or Invalidate later apply them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Xml;
using System.Windows.Forms;

namespace GalraLio.Karvonite.Modeling.Diagrams.BasicShapes
{
    /// <summary>
    /// Represents a shape that supports <see cref="LinkShape">LinkShape</see> shapes.
    /// </summary>
    [RoundedEdges(false), DefaultSize(120, 48)]
    public abstract class NodeShape : Shape
    {
        #region Protected static fields

        /// <summary>
        /// Gets or sets the size in pixels used to draw the expand or collapse node shape symbol.
        /// </summary>
        protected static int CollapseExpandSymbolSize = 10;

        #endregion

        #region Private static fields

        /// <summary>
        /// Shared by every node and cleared with Reset at the start of each DrawShadow call, so it
        /// holds only the outline built for the node being drawn.
        /// </summary>
        private static GraphicsPath shadowPath = new GraphicsPath();
        /// <summary>
        /// Black at alpha 60 out of 255 and 3 pixels wide; derived shapes reach it through
        /// ShadowPen.
        /// </summary>
        private static Pen shadowPen = new Pen(Color.FromArgb(60, Color.Black), 3);

        #endregion

        #region Private constant fields

        /// <summary>
        /// Floor used by GetConstrainedHeight and reported by MinimumHeight and MinimumSize;
        /// BeginDraw also starts the optimal height here.
        /// </summary>
        private const int minimumHeight = 48;
        /// <summary>
        /// Floor used by GetConstrainedWidth and reported by MinimumWidth and MinimumSize;
        /// BeginDraw also starts the optimal width here.
        /// </summary>
        private const int minimumWidth = 96;

        #endregion

        #region Private fields

        /// <summary>
        /// Holds the node's position and size; only the Left, Top, Width and Height setters write
        /// it, so every change comes with link notifications and Modify.
        /// </summary>
        private Rectangle bounds;
        /// <summary>
        /// Set from the rectangle returned when the symbol is painted; until then it is an empty
        /// rectangle, whose Contains is always false, so symbol hit tests miss before the first
        /// draw.
        /// </summary>
        private Rectangle collapseExpandSymbolBounds;
        /// <summary>
        /// New nodes start expanded; only Expand and Collapse change it, and both do nothing when
        /// the state already matches.
        /// </summary>
        private bool isExpanded = true;
        /// <summary>
        /// Sizes recorded during drawing or Invalidate; OptimizeSize applies a dimension only when
        /// its value is above zero.
        /// </summary>
        private int optimalHeight, optimalWidth;

        #endregion

        #region ■ Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeShape">NodeShape</see> class.
        /// </summary>
        /// <param name="diagram">A <see cref="Diagram">Diagram</see> that identifies the parent <see cref="Diagram">Diagram</see>.</param>
        /// <param name="element">A <see cref="ModelElement">ModelElement</see> the <see cref="Shape">Shape</see> represents</param>
        protected NodeShape(Diagram diagram, ModelElement element)
            : base(diagram, element)
        {
            // Reads the DefaultSize attribute of the concrete type; when none is found, Size.Empty
            // comes back and the Width and Height setters raise the zero size to the constrained
            // minimum (96×48 unless overridden).
            Size size = NodeShape.GetDefaultSize(GetType());
            // Placing at (0,0) still passes through the Left and Top setters, which raise both
            // coordinates to Diagram.Margin.
            SetBounds(new Rectangle(0, 0, size.Width, size.Height));
        }

        #endregion

        #region ■ Public methods

        /// <summary>
        /// Aligns the <see cref="NodeShape">NodeShape</see> to another <see cref="NodeShape">NodeShape</see>.
        /// </summary>
        /// <param name="shape">The <see cref="NodeShape">NodeShape</see> to align to.</param>
        /// <param name="alignment">A value of the <see cref="NodeShapeAlignment">NodeShapeAlignment</see> enumeration.</param>
        public void AlignTo(NodeShape shape, NodeShapeAlignment alignment)
        {
            // Right and Bottom are matched by moving this node's Left or Top by its own size: for
            // a target whose Right is 300 and a width of 120 here, Left becomes 180. Size is never
            // changed, each assignment goes through the clamping, notifying setter, and other enum
            // values leave the node where it is.
            switch (alignment)
            {
                case NodeShapeAlignment.Left:
                    Left = shape.Left;
                    break;
                case NodeShapeAlignment.Top:
                    Top = shape.Top;
                    break;
                case NodeShapeAlignment.Right:
                    Left = shape.Right - Width;
                    break;
                case NodeShapeAlignment.Bottom:
                    Top = shape.Bottom - Height;
                    break;
            }
        }

        /// <summary>
        /// Returns a <see cref="Point">Point</see> on the specified side that is not used by any connected <see cref="LinkShape">LinkShape</see>.
        /// </summary>
        internal Point FindEmptyPoint(int side, int movement, int increment)
        {
            // Indexed directly by side, so side must be a valid index into the array
            // GetMiddlePoints returns; a zero movement just returns that middle point.
            Point[] midPoints = GetMiddlePoints();
            if (movement == 0)
            {
                return midPoints[side];
            }

            // Only the sign of movement is kept; the step length comes from increment.
            if (movement < 0)
            {
                movement = -1;
            }
            else
            {
                movement = 1;
            }

            Point pt;
            int x, y;

            // Top and bottom edges: start at the grid-aligned horizontal centre and walk along the
            // edge. Example: Left 100, Width 120, increment 8 and positive movement probe x 160
            // (if already aligned), 168, 176 and so on, until a point no link uses or x reaches
            // Right.
            if (side == 0 || side == 2)
            {
                x = Diagram.GetAlignedCoordinate(Left + Width / 2);
                y = (side == 0) ? Top : Bottom;

                do
                {
                    pt = new Point(x, y);

                    if (!this.IsPointUsed(pt))
                    {
                        return pt;
                    }

                    x += increment * movement;
                } while (x > Left && x < Right);

                // When every probe is taken, the corner at the far end from the walk comes back:
                // Left when walking right, Right when walking left.
                return new Point((movement > 0) ? Left : Right, y);
            }

            // The side search makes at most half the height in steps and, as on the top and
            // bottom edges, stops at the node's corners.
            int halfHeight = this.Height / 2;
            // Side 3 is the left edge; any other side value that reaches here is treated as the
            // right edge.
            int sideX = (side == 3) ? this.Left : this.Right;
            // Probes start at the exact vertical centre, not grid-aligned as on the top and bottom
            // edges, and move increment pixels per step.
            y = this.Top + this.Height / 2;

            for (int i = 0; i < halfHeight && y > this.Top && y < this.Bottom; i++)
            {
                pt = new Point(sideX, y);

                if (!this.IsPointUsed(pt))
                {
                    return pt;
                }

                y += increment * movement;
            }

            // As on the other edges, the fallback is the end opposite the walk: Top when walking
            // down (positive movement), Bottom when walking up.
            return new Point(sideX, (movement > 0) ? this.Top : this.Bottom);
        }

        internal Point GetAttachablePoint(Point origin)
        {
            return ShapeMath.GetAttachablePoint(origin, this);
        }

        /// <summary>
        /// Returns the <see cref="LinkShape">LinkShape</see> at the specified point.
        /// </summary>
        /// <param name="x">The x coordinate where the <see cref="LinkShape">LinkShape</see> is located.</param>
        /// <param name="y">The y coordinate where the <see cref="LinkShape">LinkShape</see> is located.</param>
        /// <returns>The <see cref="LinkShape">LinkShape</see> located at the specified point; otherwise, <b>null</b>.</returns>
        internal LinkShape GetConnectedLinkAt(int x, int y)
        {
            return this.GetConnectedLinkAt(new Point(x, y));
        }

        /// <summary>
        /// Returns the <see cref="LinkShape">LinkShape</see> at the specified point.
        /// </summary>
        /// <param name="pt">A <see cref="Point">Point</see> that represent the coordinates where the <see cref="LinkShape">LinkShape</see> is located.</param>
        /// <returns>The <see cref="LinkShape">LinkShape</see> located at the specified point; otherwise, <b>null</b>.</returns>
        internal LinkShape GetConnectedLinkAt(Point pt)
        {
            Point origin;

            foreach (LinkShape linkShape in GetConnectedLinks())
            {
                // A link that both starts and ends at this node is compared only by its start
                // point here.
                origin = (linkShape.SourceNode == this) ? linkShape.StartPoint : linkShape.EndPoint;

                // An exact pixel match is required, and the first matching link in diagram order
                // wins.
                if (origin == pt)
                {
                    return linkShape;
                }
            }

            return null;
        }

        internal IEnumerable<LinkShape> GetConnectedLinks()
        {
            // Scans the diagram's whole link list lazily on each enumeration, so the result
            // reflects links added or removed since the last call.
            foreach (LinkShape linkShape in Diagram.GetLinkShapes())
            {
                if (linkShape.SourceNode == this || linkShape.TargetNode == this)
                {
                    yield return linkShape;
                }
            }
        }

        internal Point GetConnectionPoint(Point origin)
        {
            return this.GetConnectionPoint(origin.X, origin.Y);
        }

        internal Point GetConnectionPoint(int x, int y)
        {
            // Points inside or on the bounds come back unchanged, and outside points are pulled
            // onto the border. Example with bounds (100,100,120,48): (300,120) becomes (220,120)
            // and (300,200) becomes the corner (220,148).
            Point pt = new Point(x, y);

            // Horizontal tests come first, so a point that is both right of and below the node is
            // settled in this branch as a corner.
            if (x > this.Right)
            {
                if (y > this.Bottom)
                {
                    pt = new Point(this.Right, this.Bottom);
                }
                else if (y < this.Top)
                {
                    pt = new Point(this.Right, this.Top);
                }
                else
                {
                    pt = new Point(this.Right, y);
                }
            }
            else if (x < this.Left)
            {
                if (y > this.Bottom)
                {
                    pt = new Point(this.Left, this.Bottom);
                }
                else if (y < this.Top)
                {
                    pt = new Point(this.Left, this.Top);
                }
                else
                {
                    pt = new Point(this.Left, y);
                }
            }
            else if (y > this.Bottom)
            {
                if (x > this.Right)
                {
                    pt = new Point(this.Right, this.Bottom);
                }
                else if (x < this.Left)
                {
                    pt = new Point(this.Right, this.Top);
                }
                else
                {
                    // Directly below and within the horizontal span: x is kept and y snaps to
                    // Bottom.
                    pt = new Point(x, this.Bottom);
                }
            }
            else if (y < this.Top)
            {
                if (x > this.Right)
                {
                    pt = new Point(this.Left, this.Bottom);
                }
                else if (x < this.Left)
                {
                    pt = new Point(this.Left, this.Top);
                }
                else
                {
                    pt = new Point(x, this.Top);
                }
            }

            return pt;
        }

        /// <summary>
        /// When true, Invalidate sets Height from GetOptimalHeight directly and GetResizeHandles
        /// offers only the left and right handles.
        /// </summary>
        protected virtual bool AutoSizeHeight
        {
            get
            {
                return false;
            }
        }

        protected override void BeginDraw(Graphics graphics, float scale)
        {
            // Each draw starts the optimal size from the minimum, so values from earlier draws
            // don't linger; SetOptimalWidth and SetOptimalHeight can replace them while drawing
            // runs.
            this.optimalWidth = this.MinimumWidth;
            this.optimalHeight = this.MinimumHeight;

            base.BeginDraw(graphics, scale);
        }

        /// <summary>
        /// Gets the bounds of the <see cref="NodeShape">NodeShape</see>.
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                return this.bounds;
            }
        }

        protected virtual Rectangle CollapseExpandSymbolBounds
        {
            get
            {
                return this.collapseExpandSymbolBounds;
            }
        }

        internal override void Draw(System.Drawing.Graphics graphics, float scale)
        {
        }

        /// <summary>
        /// Draws the Collapse or Expand <see cref="NodeShape">NodeShape</see> symbol.
        /// </summary>
        /// <param name="graphics">A <see cref="Graphics">Graphics</see>.</param>
        /// <param name="pen">A <see cref="Pen">Pen</see> for drawing.</param>
        /// <param name="color1">A <b>Color</b> for drawing.</param>
        /// <param name="color2">A <b>Color</b> for drawing.</param>
        /// <param name="x">A <b>Int32</b> value representing the x coordinate of the symbol.</param>
        /// <param name="y">A <b>Int32</b> value representing the y coordinate of the symbol.</param>
        protected void DrawCollapseExpandSymbol(Graphics graphics, Pen pen, Color color1, Color color2, int x, int y)
        {
            // Keeps the rectangle the painter reports, so HitTestCollapseExpandSymbol tests
            // against where the symbol was last drawn; the symbol's form follows IsExpanded.
            this.collapseExpandSymbolBounds = ShapePaint.DrawCollapseExpandShapeSymbol(graphics, pen, color1, color2, x, y, CollapseExpandSymbolSize, IsExpanded);
        }

        protected override void DrawHighlight(Graphics graphics)
        {
            // Fills the node's bounds with the shape brush and no outline, rounded when the type's
            // RoundedEdges attribute says so.
            ShapePaint.DrawRectangle(graphics, null, ShapePaint.ShapeBrush, this.Bounds, this.RoundedEdges);
        }

        protected void DrawShadow(Graphics graphics)
        {
            // Fixed at 5; the square branch also uses half of it to inset the shadow's start and
            // end.
            int radius = NodeShape.RoundedEdgeRadius;

            // The container saves graphics state, so the anti-alias setting is undone in the
            // finally block even if drawing throws.
            GraphicsContainer graphicsContainer = graphics.BeginContainer();

            try
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;

                // The shadow starts one pixel past the right edge and two pixels below the top, so
                // it shows only along the right and bottom sides.
                int x = this.Right + 1;
                int y = this.Top + 2;

                shadowPath.Reset();

                // Traces the top-right arc, right edge, bottom-right arc, bottom edge and
                // bottom-left arc, each shifted a few pixels to trail the rounded outline. Example
                // with radius 5, Right 220 and Top 100: the first arc's box starts at x 211, y 102
                // and spans 10×10.
                if (this.RoundedEdges)
                {
                    shadowPath.AddArc(x - (radius * 2), y, radius * 2, radius * 2, 270f, 90f);

                    y += radius - 1;

                    shadowPath.AddLine(x, y, x, this.Bottom - radius + 2);

                    y = this.Bottom - (radius * 2) + 1;

                    x -= radius * 2;

                    shadowPath.AddArc(x, y, radius * 2, radius * 2, 0f, 90f);

                    shadowPath.AddLine(x, Bottom + 1, Left + radius / 2 + 4, Bottom + 1);

                    shadowPath.AddArc(Left + 3, Bottom - (radius * 2) + 1, radius * 2, radius * 2, 90f, 90f);
                }
                else
                {
                    // Square corners: a line down the right side from 2 pixels below Top, then
                    // along the bottom back to 2 pixels right of Left.
                    shadowPath.AddLine(Right + 1, Top + (radius / 2), Right + 1, Bottom);
                    shadowPath.AddLine(Right + 1, Bottom + 1, Left + (radius / 2), Bottom + 1);
                }

                graphics.DrawPath(ShadowPen, shadowPath);
            }
            finally
            {
                graphics.EndContainer(graphicsContainer);
            }
        }

        protected override void DrawShortcut(Graphics graphics)
        {
            // Anchors the shortcut symbol at Left and at Bottom minus the symbol height plus 3.
            ShapePaint.DrawShortcutSymbol(graphics, Left, Bottom - ShapePaint.ShortcutSize.Height + 3);
        }

        #endregion

        #region ■ Public methods

        public void Expand()
        {
            // The flag flips first so link handlers called from OnExpand see the expanded state;
            // then Modify runs and the diagram repaints.
            if (!this.IsExpanded)
            {
                this.isExpanded = true;

                this.OnExpand();

                this.Modify();

                this.Diagram.Invalidate();
            }
        }

        /// <summary>
        /// Returns a value indicating whether there is any point used by any <see cref="LinkShape">LinkShape</see> connected to the <see cref="NodeShape">NodeShape</see> at the specified point.
        /// </summary>
        /// <param name="point">A <see cref="Point">Point</see> to test.</param>
        /// <returns><b>true</b> if there is any point used by any <see cref="LinkShape">LinkShape</see> connected to the <see cref="NodeShape">NodeShape</see> at the specified point; otherwise, <b>false</b>.</returns>
        internal bool IsPointUsed(Point point)
        {
            foreach (LinkShape linkShape in Diagram.GetLinkShapes())
            {
                // Only links attached to this node are considered.
                if (!linkShape.ConnectsWith(this))
                    continue;

                // A routed link whose route hasn't been updated is skipped, so its end points
                // don't mark a position as taken.
                if (!linkShape.IsRouted || linkShape.RouteUpdated)
                {
                    // Start is checked only when this node is the source and end only when it is
                    // the target, so a link to itself can occupy two points.
                    if (linkShape.SourceNode == this && point == linkShape.StartPoint)
                    {
                        return true;
                    }
                    if (linkShape.TargetNode == this && point == linkShape.EndPoint)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the distance between the left edge of the <see cref="NodeShape">NodeShape</see> and the left edge of its parent <see cref="Diagram">Diagram</see>.
        /// </summary>
        public int Left
        {
            get
            {
                return this.bounds.Left;
            }

            set
            {
                // Values at or below Diagram.Margin are raised to it: with a margin of 20, setting
                // -5 or 20 both give 20.
                if (value <= Diagram.Margin)
                {
                    value = Diagram.Margin;
                }

                // An unchanged value is a no-op: no update batch, no link notification and no
                // Modify.
                if (value != this.bounds.Left)
                {
                    Diagram.BeginUpdate();

                    try
                    {
                        // Each link receives the old and the requested Left before the bounds
                        // change; notifications are skipped while the diagram is removing negative
                        // coordinates.
                        if (!Diagram.IsRemovingNegativeCoords)
                        {
                            foreach (LinkShape linkShape in Diagram.GetLinkShapes())
                            {
                                linkShape.OnNodeShapeLeftChange(this, this.bounds.Left, value);
                            }
                        }

                        // The point is grid-aligned as a whole together with the current Top, so
                        // the stored Left can differ from the value the links were told.
                        this.bounds.Location = Diagram.GetAlignedPoint(new Point(value, this.bounds.Top));

                        this.Modify();
                    }
                    finally
                    {
                        // EndUpdate in finally pairs every BeginUpdate even if a link handler
                        // throws.
                        Diagram.EndUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the location of the <see cref="NodeShape">NodeShape</see>.
        /// </summary>
        public Point Location
        {
            get
            {
                return this.Bounds.Location;
            }
        }

        /// <summary>
        /// Gets the distance between the top edge of the <see cref="NodeShape">NodeShape</see> and the top edge of its parent <see cref="Diagram">Diagram</see>.
        /// </summary>
        public int Top
        {
            get
            {
                return this.bounds.Top;
            }

            set
            {
                // Same margin floor, no-op check and notify-then-align sequence as Left, on the
                // vertical axis.
                if (value <= Diagram.Margin)
                {
                    value = Diagram.Margin;
                }

                if (value != this.bounds.Top)
                {
                    Diagram.BeginUpdate();

                    try
                    {
                        if (!Diagram.IsRemovingNegativeCoords)
                        {
                            foreach (LinkShape linkShape in Diagram.GetLinkShapes())
                            {
                                // Link handlers get the old Top and the requested Top while the
                                // bounds still hold the old position.
                                linkShape.OnNodeShapeTopChange(this, bounds.Top, value);
                            }
                        }

                        this.bounds.Location = Diagram.GetAlignedPoint(new Point(this.bounds.Left, value));

                        this.Modify();
                    }
                    finally
                    {
                        Diagram.EndUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the height of the <see cref="NodeShape">NodeShape</see>.
        /// </summary>
        public int Height
        {
            get
            {
                return this.bounds.Height;
            }

            set
            {
                // Constrained before the comparison, so asking for 10 on a node already at the 48
                // minimum changes nothing. Unlike Left and Top, Height is not grid-aligned here;
                // SetBounds and AlignToGrid align it before setting.
                value = this.GetConstrainedHeight(value);

                if (this.bounds.Height != value)
                {
                    Diagram.BeginUpdate();

                    try
                    {
                        if (!Diagram.IsRemovingNegativeCoords)
                        {
                            foreach (LinkShape linkShape in Diagram.GetLinkShapes())
                            {
                                // Links get only the new height, and while they are notified
                                // Bounds still reports the old one.
                                linkShape.OnNodeShapeHeightChange(this, value);
                            }
                        }

                        // Top stays fixed, so the bottom edge is what moves.
                        this.bounds.Height = value;

                        this.Modify();
                    }
                    finally
                    {
                        Diagram.EndUpdate();
                    }
                }
            }
        }

        internal override bool HitTest(int x, int y)
        {
            // Rectangle.Contains excludes the right and bottom edges, so a point exactly on Right
            // or Bottom misses.
            return this.Bounds.Contains(x, y);
        }

        internal override bool HitTest(Rectangle bounds)
        {
            return this.Bounds.IntersectsWith(bounds);
        }

        public bool HitTestCollapseExpandSymbol(int x, int y)
        {
            // Until the symbol has been drawn the stored bounds are empty and this returns false.
            return this.CollapseExpandSymbolBounds.Contains(x, y);
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="NodeShape">NodeShape</see> uses its collapsed shape.
        /// </summary>
        /// <value><b>false</b> if it uses its collapsed shape;otherwise, <b>true</b>.</value>
        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }
        }

        internal override bool IsMergable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Sets the bounds of the <see cref="NodeShape">NodeShape</see> to the specified value.
        /// </summary>
        /// <param name="newBounds">A <see cref="Rectangle">Rectangle</see> that represents the new <see cref="NodeShape">NodeShape</see> bounds.</param>
        public void SetBounds(Rectangle newBounds)
        {
            // One outer update batch wraps four setter calls, each with its own nested batch and
            // link notifications.
            this.Diagram.BeginUpdate();

            try
            {
                // Negative sizes are flipped first, so a rectangle dragged up or to the left still
                // gives a positive width and height.
                newBounds = NodeShape.NormalizeSize(newBounds);

                // Position is set before size, so links hear of the move before the resize.
                this.Left = Diagram.GetAlignedCoordinate(newBounds.Left);
                this.Top = Diagram.GetAlignedCoordinate(newBounds.Top);
                this.Width = Diagram.GetAlignedCoordinate(newBounds.Width);
                this.Height = Diagram.GetAlignedCoordinate(newBounds.Height);
            }
            finally
            {
                this.Diagram.EndUpdate();
            }
        }

        protected void SetOptimalHeight(int height)
        {
            // Makes the aligned height an even number of grid cells: with a grid of 8, an aligned
            // 40 is 5 cells, which is odd, so 48 is stored; 32 is 4 cells and stays.
            height = Diagram.GetAlignedCoordinate(height);
            decimal n = height / Diagram.GridSize;

            if (decimal.Remainder(n, 2) != 0)
            {
                height += Diagram.GridSize;
            }

            this.optimalHeight = height;
        }

        protected void SetOptimalWidth(int width)
        {
            // Same even-cell rounding as SetOptimalHeight, applied to width.
            width = Diagram.GetAlignedCoordinate(width);
            decimal n = width / Diagram.GridSize;

            if (decimal.Remainder(n, 2) != 0)
            {
                width += Diagram.GridSize;
            }

            this.optimalWidth = width;
        }

        protected static Pen ShadowPen
        {
            get
            {
                return shadowPen;
            }
        }

        public Size Size
        {
            get
            {
                return this.Bounds.Size;
            }
        }

        public void Toggle()
        {
            // Only forwards to Expand or Collapse, which carry out the link notifications, Modify
            // and the repaint.
            if (!this.IsExpanded)
            {
                this.Expand();
            }
            else
            {
                this.Collapse();
            }
        }

        /// <summary>
        /// Gets or sets the width of the <see cref="NodeShape">NodeShape</see>.
        /// </summary>
        public int Width
        {
            get
            {
                return this.bounds.Width;
            }

            set
            {
                // Constrained before the comparison; like Height, no grid alignment happens here.
                value = GetConstrainedWidth(value);

                if (this.bounds.Width != value)
                {
                    Diagram.BeginUpdate();

                    try
                    {
                        if (!Diagram.IsRemovingNegativeCoords)
                        {
                            foreach (LinkShape linkShape in Diagram.GetLinkShapes())
                            {
                                // Links receive the new width while Bounds still holds the old
                                // one.
                                linkShape.OnNodeShapeWidthChange(this, value);
                            }
                        }

                        // Left stays fixed, so the right edge is what moves.
                        this.bounds.Width = value;

                        this.Modify();
                    }
                    finally
                    {
                        Diagram.EndUpdate();
                    }
                }
            }
        }

        #endregion

        #region ■ Public events

        /// <summary>
        /// Collapses the <see cref="NodeShape">NodeShape</see>.
        /// </summary>
        public void Collapse()
        {
            // Mirror of Expand: the flag changes first, then links are notified, Modify runs and
            // the diagram repaints; a node that is already collapsed is left alone.
            if (this.IsExpanded)
            {
                this.isExpanded = false;

                this.OnCollapse();

                this.Modify();

                this.Diagram.Invalidate();
            }
        }

        #endregion

        #region ICopyable Members

        protected override Rectangle FocusBounds
        {
            get
            {
                // Four pixels of margin on the top and left and five on the right and bottom: a
                // 120×48 node at (100,100) gives (96,96,129,57).
                return new Rectangle(this.Left - 4, this.Top - 4, this.Width + 9, this.Height + 9);
            }
        }

        #endregion

        #region ■ Internal methods

        internal LinkShape GetLinkAt(Point point)
        {
            // Unlike IsPointUsed, every connected link counts here, routed or not, and the first
            // match in diagram order wins.
            foreach (LinkShape linkShape in Diagram.GetLinkShapes())
            {
                if (linkShape.ConnectsWith(this))
                {
                    if (linkShape.SourceNode == this && point == linkShape.StartPoint)
                    {
                        return linkShape;
                    }
                    if (linkShape.TargetNode == this && point == linkShape.EndPoint)
                    {
                        return linkShape;
                    }
                }
            }

            return null;
        }

        internal Point[] GetMiddlePoints()
        {
            return ShapeMath.GetMiddlePoints(Bounds);
        }

        protected virtual int GetOptimalHeight()
        {
            // Keeps the current height, so Invalidate leaves the height as is unless this is
            // overridden.
            return Height;
        }

        internal override ResizeHandle[] GetResizeHandles()
        {
            // Handles sit on the focus rectangle, not on the bounds, so they lie just outside the
            // node's border.
            Rectangle rectangle = this.FocusBounds;

            int verticalMiddle = rectangle.Height / 2;
            int horizontalMiddle = rectangle.Width / 2;

            ResizeHandle[] resizeHandles;

            if (!this.AutoSizeHeight)
            {
                // Eight handles numbered clockwise from top-left; the last two arguments pair with
                // the cursor as horizontal and vertical directions, (-1,-1) top-left, (0,-1) top
                // middle, (1,0) right middle and so on, which ResizeWE and ResizeNS read.
                resizeHandles = new ResizeHandle[8];

                resizeHandles[0] = new ResizeHandle(this, rectangle.Left, rectangle.Top, 0, Cursors.SizeNWSE, true, -1, -1);
                resizeHandles[1] = new ResizeHandle(this, rectangle.Left + horizontalMiddle, rectangle.Top, 1, Cursors.SizeNS, true, 0, -1);
                resizeHandles[2] = new ResizeHandle(this, rectangle.Right, rectangle.Top, 2, Cursors.SizeNESW, true, 1, -1);
                resizeHandles[3] = new ResizeHandle(this, rectangle.Right, rectangle.Top + verticalMiddle, 3, Cursors.SizeWE, true, 1, 0);
                resizeHandles[4] = new ResizeHandle(this, rectangle.Right, rectangle.Bottom, 4, Cursors.SizeNWSE, true, 1, 1);
                resizeHandles[5] = new ResizeHandle(this, rectangle.Left + horizontalMiddle, rectangle.Bottom, 5, Cursors.SizeNS, true, 0, 1);
                resizeHandles[6] = new ResizeHandle(this, rectangle.Left, rectangle.Bottom, 6, Cursors.SizeNESW, true, -1, 1);
                resizeHandles[7] = new ResizeHandle(this, rectangle.Left, rectangle.Top + verticalMiddle, 7, Cursors.SizeWE, true, -1, 0);
            }
            else
            {
                // With auto-sized height only the side handles remain, and they keep the same
                // indices 3 and 7 as in the full set.
                resizeHandles = new ResizeHandle[2];

                resizeHandles[0] = new ResizeHandle(this, rectangle.Right, rectangle.Top + verticalMiddle, 3, Cursors.SizeWE, true, 1, 0);
                resizeHandles[1] = new ResizeHandle(this, rectangle.Left, rectangle.Top + verticalMiddle, 7, Cursors.SizeWE, true, -1, 0);
            }

            return resizeHandles;
        }

        internal static bool HasRoundedEdges(Type shapeType)
        {
            if (shapeType == null)
            {
                throw new ArgumentNullException("shapeType");
            }

            RoundedEdgesAttribute attribute = (RoundedEdgesAttribute)Attribute.GetCustomAttribute(shapeType, typeof(RoundedEdgesAttribute));
            return attribute.RoundedEdges;
        }

        internal override bool IntersectsWith(Rectangle bounds)
        {
            return Bounds.IntersectsWith(bounds);
        }

        internal override void Invalidate()
        {
            if (AutoSizeHeight)
            {
                // Auto-sized nodes take the computed height now, through the constrained setter;
                // other nodes only record it as the optimal height for OptimizeSize.
                Height = GetOptimalHeight();
            }
            else
            {
                this.SetOptimalHeight(GetOptimalHeight());
            }

            // Grid alignment runs after the height change, so the new height is aligned too.
            AlignToGrid();
            base.Invalidate();
        }

        internal static Rectangle Resize(Rectangle bounds, ResizeHandle handle, int deltaX, int deltaY, Size minimumSize)
        {
            // Width is handled before height; each axis is worked out on its own and clamped to
            // its own minimum.
            bounds = ResizeWE(bounds, handle, deltaX, minimumSize.Width);
            bounds = ResizeNS(bounds, handle, deltaY, minimumSize.Height);
            return bounds;
        }

        private static Rectangle ResizeNS(Rectangle bounds, ResizeHandle handle, int delta, int minSize)
        {
            int oldHeight = bounds.Height;

            // Top handles move the top edge: height changes by delta and the rectangle shifts by
            // the same amount, so the bottom stays put. Example: Y 100 and height 60 with delta
            // -10 give Y 90 and height 70; delta 20 gives Y 120 and height 40.
            if (handle.VerticalDirection == -1)
            {
                if (delta < 0)
                {
                    bounds.Height += Math.Abs(delta);
                    bounds.Offset(0, -Math.Abs(oldHeight - bounds.Height));
                }
                else if (delta > 0)
                {
                    bounds.Height -= delta;
                    bounds.Offset(0, Math.Abs(oldHeight - bounds.Height));
                }
            }
            else if (handle.VerticalDirection == 1)
            {
                // Bottom handles change only the height; a direction of 0 leaves height alone.
                bounds.Height += delta;
            }

            // The clamp changes only the size, after any shift: with a minimum of 48, the delta 20
            // example above ends at Y 120 and height 48.
            if (bounds.Height < minSize)
            {
                bounds.Height = minSize;
            }

            return bounds;
        }

        private static Rectangle ResizeWE(Rectangle bounds, ResizeHandle handle, int delta, int minSize)
        {
            int oldWidth = bounds.Width;

            // Same scheme horizontally: left handles shift X by the change in width, and right
            // handles only grow or shrink Width.
            if (handle.HorizontalDirection == -1)
            {
                if (delta < 0)
                {
                    bounds.Width += Math.Abs(delta);
                    bounds.Offset(-Math.Abs(oldWidth - bounds.Width), 0);
                }
                else if (delta > 0)
                {
                    bounds.Width -= delta;
                    bounds.Offset(Math.Abs(oldWidth - bounds.Width), 0);
                }
            }
            else if (handle.HorizontalDirection == 1)
            {
                bounds.Width += delta;
            }

            if (bounds.Width < minSize)
            {
                bounds.Width = minSize;
            }

            return bounds;
        }

        #endregion

        #region ■ Protected overrides methods

        protected override void AlignToGrid()
        {
            // Each coordinate goes through its setter, so snapping also clamps, notifies links and
            // calls Modify whenever a value changes.
            Left = Diagram.GetAlignedCoordinate(Left);
            Top = Diagram.GetAlignedCoordinate(Top);
            Width = Diagram.GetAlignedCoordinate(Width);
            Height = Diagram.GetAlignedCoordinate(Height);
        }

        #endregion

        #region ■ Protected virtual methods

        /// <summary>
        /// Occurs when the <see cref="NodeShape">NodeShape</see> collapses itself.
        /// </summary>
        protected virtual void OnCollapse()
        {
            // Every link in the diagram receives the call, whether or not it connects to this
            // node.
            foreach (LinkShape linkShape in Diagram.GetLinkShapes())
            {
                linkShape.OnNodeShapeCollapse(this);
            }
        }

        /// <summary>
        /// Occurs when the <see cref="NodeShape">NodeShape</see> expands itself.
        /// </summary>
        protected virtual void OnExpand()
        {
            foreach (LinkShape linkShape in Diagram.GetLinkShapes())
            {
                linkShape.OnNodeShapeExpand(this);
            }
        }

        #endregion

        #region ■ Protected internal virtual methods

        /// <summary>
        /// Gets a constrained <see cref="Int32">Int32</see> value identifying the height of this object.
        /// </summary>
        /// <param name="value">An <see cref="Int32">Int32</see> value to constraint.</param>
        /// <returns>The height of this object constrained.</returns>
        protected internal virtual int GetConstrainedHeight(int value)
        {
            // Only a lower bound is applied; there is no upper limit.
            if (value < minimumHeight)
            {
                value = minimumHeight;
            }

            return value;
        }

        /// <summary>
        /// Gets a constrained <see cref="Int32">Int32</see> value identifying the width of this object.
        /// </summary>
        /// <param name="value">An <see cref="Int32">Int32</see> value to constraint.</param>
        /// <returns>The width of this object constrained.</returns>
        protected internal virtual int GetConstrainedWidth(int value)
        {
            if (value < minimumWidth)
            {
                value = minimumWidth;
            }

            return value;
        }

        /// <summary>
        /// A null type throws, and a type without a DefaultSize attribute gives Size.Empty.
        /// </summary>
        public static Size GetDefaultSize(Type shapeType)
        {
            if (shapeType == null)
            {
                throw new ArgumentNullException("shapeType");
            }

            DefaultSizeAttribute attribute = (DefaultSizeAttribute)Attribute.GetCustomAttribute(shapeType, typeof(DefaultSizeAttribute));

            if (attribute == null)
            {
                return Size.Empty;
            }

            return attribute.DefaultSize;
        }

        internal virtual DragDescriptor GetDragDescriptor()
        {
            // Pairs the current bounds with the rounded-edge setting of the concrete type.
            return new DragDescriptor(this.Bounds, RoundedEdges);
        }

        internal virtual DragDescriptor GetDragDescriptor(ModelElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // Only the node's own element yields a descriptor; any other element gives null.
            if (element == this.Element)
            {
                return this.GetDragDescriptor();
            }

            return null;
        }

        internal Rectangle GetElementBounds()
        {
            // A node with no element reports an empty rectangle rather than reaching the overload,
            // which throws on null.
            if (Element == null)
            {
                return Rectangle.Empty;
            }

            return GetElementBounds(Element);
        }

        internal virtual Rectangle GetElementBounds(ModelElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            if (element == Element)
            {
                return this.Bounds;
            }

            return Rectangle.Empty;
        }

        #endregion

        #region ■ Protected virtual properties

        /// <summary>
        /// Gets a minimum value for the <see cref="P:NodeShape.Height">Height</see> property.
        /// </summary>
        internal virtual int MinimumHeight
        {
            // Virtual, so a subclass can report its own minimum; BeginDraw uses this value as the
            // starting optimal height.
            get
            {
                return minimumHeight;
            }
        }

        internal Size MinimumSize
        {
            get
            {
               // Built from the constants, so it does not follow overrides of MinimumWidth or
               // MinimumHeight.
               return new Size(minimumWidth, minimumHeight);
            }
        }

        /// <summary>
        /// Gets a minimum value for the <see cref="P:NodeShape.Width">Width</see> property.
        /// </summary>
        internal virtual int MinimumWidth
        {
            get
            {
                return minimumWidth;
            }
        }

        protected int OptimalWidth
        {
            get { return optimalWidth; }
        }

        protected int OptimalHeight
        {
            get { return optimalHeight; }
        }

        public int Bottom
        {
            get
            {
                return this.bounds.Bottom;
            }
        }

        public int Right
        {
            get
            {
                return this.bounds.Right;
            }
        }

        public override void Offset(int deltaX, int deltaY)
        {
            // Each axis goes through its setter only when it moves, so a zero delta causes no
            // notification; the margin floor can stop a node short of the full offset.
            if (deltaX != 0)
            {
                Left += deltaX;
            }
            if (deltaY != 0)
            {
                Top += deltaY;
            }
        }

        internal static Rectangle NormalizeSize(Rectangle rectangle)
        {
            // Flips negative sizes and moves the origin to the other end: X 100 with Width -10
            // gives Width 10 and X 100 - 9 = 91.
            Rectangle newRectangle = rectangle;
            int left = rectangle.Left;
            int top = rectangle.Top;

            if (rectangle.Width < 0)
            {
                newRectangle.Width *= -1;
                left -= newRectangle.Width - 1;
            }
            if (rectangle.Height < 0)
            {
                newRectangle.Height *= -1;
                top -= newRectangle.Height - 1;
            }

            return new Rectangle(left, top, newRectangle.Width, newRectangle.Height);
        }

        internal static int RoundedEdgeRadius
        {
            get
            {
                return 5;
            }
        }

        protected bool RoundedEdges
        {
            get
            {
                // Looked up by reflection on every call, from the concrete type's RoundedEdges
                // attribute.
                return HasRoundedEdges(this.GetType());
            }
        }

        #endregion

        #region ■ Protected methods

        public override void OptimizeSize()
        {
            // Applies the sizes recorded during drawing or Invalidate, still through the
            // constrained setters; a value of zero or less leaves that dimension unchanged.
            if (this.optimalWidth > 0)
            {
                this.Width = OptimalWidth;
            }

            if (this.optimalHeight > 0)
            {
                this.Height = OptimalHeight;
            }
        }

        #endregion

        #region Xml serialization support

        /// <summary>
        /// Reads the state of the shape from the specified node.
        /// </summary>
        protected override void OnRead(XmlNode node)
        {
            // State is restored before bounds, and Expand or Collapse returns early when it
            // already matches, so reading true into a new node does nothing. A missing attribute
            // makes the indexer return null and reading Value throws; malformed text makes
            // XmlConvert throw.
            if (XmlConvert.ToBoolean(node.Attributes["IsExpanded"].Value))
            {
                Expand();
            }
            else
            {
                Collapse();
            }

            int left = XmlConvert.ToInt32(
                node.Attributes["Left"].Value);
            int top = XmlConvert.ToInt32(
                node.Attributes["Top"].Value);
            int width = XmlConvert.ToInt32(
                node.Attributes["Width"].Value);
            int height = XmlConvert.ToInt32(
                node.Attributes["Height"].Value);

            // SetBounds normalises, aligns, clamps and notifies links, so the node may not end up
            // exactly at the saved numbers.
            SetBounds(new Rectangle(left, top, width, height));
        }

        /// <summary>
        /// Writes the state of the shape to the specified writer.
        /// </summary>
        protected override void OnWrite(XmlWriter writer)
        {
            // Attribute names must match those OnRead expects; XmlConvert writes
            // culture-independent text, including lowercase true or false for IsExpanded.
            writer.WriteAttributeString("Left",
                XmlConvert.ToString(Left));
            writer.WriteAttributeString("Top",
                XmlConvert.ToString(Top));
            writer.WriteAttributeString("Width",
                XmlConvert.ToString(Width));
            writer.WriteAttributeString("Height",
                XmlConvert.ToString(Height));
            writer.WriteAttributeString("IsExpanded",
                XmlConvert.ToString(IsExpanded));
        }

        #endregion
    }
}
