/*
 * Draws a node as a gradient header holding a label and info lines, above a stack of compartments
 * whose rows list model elements. It also answers hit-testing, editing, dragging and error queries
 * from the layout that the last draw recorded. Draw runs DrawShape (shadow, body, header, label),
 * then DrawContainer, then the border and the OnDraw hook. Each helper stores bounds on
 * Compartment and CompartmentItem objects and raises OptimalWidth when text needs more room, while
 * GetOptimalHeight recomputes the same row arithmetic, so the two must stay in step. Subclasses
 * supply colors, info lines and item text, and the static fonts, pens, path and string format are
 * shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using GalraLio.Karvonite.Modeling;
using GalraLio.Karvonite.Modeling.Diagrams;
using GalraLio.Karvonite.Modeling.Diagrams.ClassDiagram;

namespace GalraLio.Karvonite.Modeling.Diagrams.BasicShapes {
    /// <summary>
    /// Represents a shape made out of two parts: the root part and the container part. The root part contains the name of the shape.
    /// The container part holds compartments each of which can have one or more elements.
    /// </summary>
    public abstract class CompartmentizedNodeShape : NodeShape {
        #region Private constants

        // Size of stuff
        private const int containerBottomMargin = 0;
        /// <summary>
        /// Inset from a row's left edge to the expand sign; item text starts after it plus signSize
        /// plus 2, so item text lines up with compartment names.
        /// </summary>
        private const int containerLeftMargin = 5;
        private const int containerRightMargin = 5;
        private const int containerTopMargin = 3;
        /// <summary>
        /// Vertical step between the info lines placed by DrawInfo(graphics, index).
        /// </summary>
        private const int infoHeight = 13;
        /// <summary>
        /// Height of every compartment row, header and item alike; DrawContainer and
        /// GetOptimalHeight both step by it, and it is also reused as right padding in item widths
        /// and as the width taken off the item text rectangle.
        /// </summary>
        private const int itemHeight = 15;
        private const int nameLeftMargin = 6;
        private const int nameRightMargin = 10;
        private const int nameTopMargin = 5;
        /// <summary>
        /// Side of the square expand/collapse sign at the left of each compartment header row.
        /// </summary>
        private const int signSize = 8;

        #endregion

        private static readonly PaintSet backgroundSet;
        private static readonly Pen boldPen;
        private static readonly Pen boldDashPen;
        private static readonly Font compartmentFont;
        private static readonly Pen dashPen;
        private static readonly PaintSet foregroundSet;
        private static readonly Font infoFont;
        private static readonly Font labelFont;
        private static readonly Font labelFontItalic;
        /// <summary>
        /// One path reused by every instance in DrawShape; it is reset before each use.
        /// </summary>
        private static readonly GraphicsPath shapePath;
        /// <summary>
        /// Keeps text to one line and ends clipped text with an ellipsis; used for the label, info
        /// lines and item text.
        /// </summary>
        private static readonly StringFormat stringFormat;

        private CompartmentContainer container;
        /// <summary>
        /// Per-instance brush sized to the header when expanded or to the whole shape when
        /// collapsed; rebuilt by UpdateGradient and released in Dispose.
        /// </summary>
        private LinearGradientBrush gradientBrush; // Used for the Header of the class

        #region Internal protected abstract properties

        /// <summary>
        /// Fills each compartment header row.
        /// </summary>
        protected abstract PaintSet CompartmentSet { get; }
        protected abstract PaintSet EndSet { get; }
        /// <summary>
        /// StartSet and EndSet are the two ends of the header gradient; StartSet also fills a
        /// selected item row and is the item editor background.
        /// </summary>
        protected abstract PaintSet StartSet { get; }

        #endregion

        #region Static constructor

        /// <summary>
        /// Runs once for the type, so these fonts and pens are shared by all shapes and are not
        /// released by any instance's Dispose.
        /// </summary>
        static CompartmentizedNodeShape() {
            backgroundSet = new PaintSet(Color.White);
            compartmentFont = new Font(Diagram.DefaultFontName, 7, FontStyle.Regular);
            foregroundSet = new PaintSet(Color.FromArgb(70, 70, 70));
            infoFont = new Font(Diagram.DefaultFontName, 7.5f, FontStyle.Regular);
            labelFont = new Font(Diagram.DefaultFontName, 8.25f, FontStyle.Bold);
            labelFontItalic = new Font(labelFont, FontStyle.Bold | FontStyle.Italic);
            shapePath = new GraphicsPath();

            stringFormat = new StringFormat();
            stringFormat.Trimming = StringTrimming.EllipsisCharacter;
            stringFormat.FormatFlags = StringFormatFlags.NoWrap;

            boldPen = new Pen(foregroundSet.Color);
            boldPen.Width = 1.51f;
            
            dashPen = new Pen(foregroundSet.Color);
            dashPen.DashStyle = DashStyle.Dash;
            dashPen.DashPattern = new float[] { 5, 2 };

            boldDashPen = new Pen(foregroundSet.Color);
            boldDashPen.Width = 2;
            boldDashPen.DashStyle = DashStyle.Dash;
            boldDashPen.DashPattern = new float[] { 5, 2 };
        }

        #endregion

        #region Protected constructor

        protected CompartmentizedNodeShape(Diagram diagram, ModelElement element)
            : base(diagram, element) {
            container = new CompartmentContainer(this);

            // Builds the gradient brush now if the shape already has a width; otherwise DrawShape
            // creates it on first draw.
            Invalidate();
        }

        #endregion

        #region Public overriden properties

        public override bool AllowCollapseExpand {
            get { return true; }
        }

        #endregion

        #region Protected overriden properties

        protected override bool AutoSizeHeight {
            get { return true; }
        }

        #endregion

        #region Internal virtual properties

        internal virtual BorderKind BorderStyle {
            get { return BorderKind.Default; }
        }

        #endregion

        #region Public methods

        public override bool ContainsElement(ModelElement element) {
            // If it is the current representing element, then we have it
            if (Element == element) return true;

            // Delegate the task to the container
            return Container.ContainsElement(element);
        }

        #region Expose to the public the inner properties

        public CompartmentContainer Container {
            get { return container; }
        }

        #endregion

        /// <summary>
        /// Only the per-instance gradient brush is released; the static pens and fonts stay alive
        /// for other shapes.
        /// </summary>
        public override void Dispose() {
            if (gradientBrush != null) {
                gradientBrush.Dispose();
            }

            base.Dispose();
        }

        internal override void Draw(Graphics graphics, float scale) {
            BeginDraw(graphics, scale);

            // The graphics container confines the smoothing changes made by the helpers; it is
            // ended before EndDraw even when drawing throws.
            GraphicsContainer container = graphics.BeginContainer();
            try {
                // Order matters: the background and header come first, the rows are painted over
                // the body and record their bounds, the border goes on top of both, and OnDraw
                // adds subclass content last.
                DrawShape(graphics, backgroundSet.Brush);
                DrawContainer(graphics);

                // Draw overall border
                ShapePaint.DrawRectangle(graphics, GetBorderPen(), null, Bounds, RoundedEdges);

                OnDraw(graphics, scale);

                base.Draw(graphics, scale);
            }
            finally {
                graphics.EndContainer(container);
                EndDraw(graphics);
            }
        }

        #region Helper drawing functions

        /// <summary>
        /// Draws a compartment
        /// </summary>
        private void DrawCompartment(Compartment compartment, Graphics graphics, Rectangle bounds) {
            // The sign sits 5 px in and 2 px down from the row's top-left: for a row at (100, 200)
            // it covers (105, 202) to (113, 210).
            Rectangle expandSignBounds = new Rectangle(bounds.Left + containerLeftMargin, bounds.Top + 2, signSize, signSize);
            // The compartment's recorded name area is the sign's square, not the measured name
            // text.
            compartment.NameBounds = expandSignBounds;
            compartment.TextSize = new Size(signSize, signSize);

            GraphicsContainer container = graphics.BeginContainer();
            try {
                graphics.FillRectangle(CompartmentSet.Brush, bounds);

                ShapePaint.DrawCollapseExpandCompartmentSymbol(graphics, expandSignBounds.Left, expandSignBounds.Top + 1, signSize, compartment.IsExpanded);

                Size textSize = graphics.MeasureString(compartment.Name, compartmentFont).ToSize();
                Point location = new Point(expandSignBounds.Left + signSize + 2, expandSignBounds.Top);
                graphics.DrawString(compartment.Name, compartmentFont, Brushes.Black, location);

                 // Width needed for this row is the name plus the 2 px gap, the sign, the left
                 // margin and nameRightMargin: a 60 px name needs 60 + 2 + 8 + 5 + 10 = 85.
                 // OptimalWidth is only raised here, never lowered.
                 int width = textSize.Width + 2 + signSize + containerLeftMargin + nameRightMargin;
                 if (OptimalWidth < width) SetOptimalWidth(width);
            }
            finally {
                graphics.EndContainer(container);
            }
        }

        /// <summary>
        /// Draws the specified compartment item
        /// </summary>
        private void DrawCompartmentItem(Compartment compartment, Graphics graphics, Rectangle bounds, ModelElement element) {
            string itemName = GetCompartmentItemText(element);

            // Item text starts 15 px in (5 margin + 8 sign + 2 gap), the same column as
            // compartment names.
            Point location = new Point(bounds.Left + containerLeftMargin + signSize + 2, bounds.Top);
            // The text rectangle is narrowed by itemHeight on the right, and stringFormat cuts
            // longer text with an ellipsis.
            RectangleF textRect = new RectangleF(location.X, location.Y, bounds.Width - itemHeight, bounds.Height);
            // Measured inside the clipped rectangle; this size is stored on the item and later
            // sets the length of its error underline.
            Size textSize = graphics.MeasureString(itemName, GetCompartmentItemFont(element), textRect.Size, stringFormat).ToSize();
            // The editor area is inset 2 px on each side of the text rectangle.
            Rectangle editBounds = new Rectangle((int)textRect.Left + 2, (int)textRect.Top, (int)textRect.Width - 4, (int)textRect.Height);
            // Items are added during each draw, so hit-testing and edit bounds follow the last
            // painted layout; the stored name is element.Name, not the displayed text.
            compartment.Items.Add(new CompartmentItem(element.Name, textSize, bounds, element, editBounds));

            Brush brushText;
			// By operator precedence this reads (Surface output and selected and no separate shape
			// for the element) or highlighted, so highlighting applies in every output mode.
			if ((Diagram.OutputStyle == DrawMode.Surface && (Diagram.IsSelected(element) && Diagram.GetSelectedShape(element) == null) || Diagram.HighlightedElement == element)) {
				brushText = CompartmentItem.SelectedBrush;
				// A selected row gets a StartSet fill; a highlighted row only changes the text
				// brush.
				if (Diagram.HighlightedElement != element) {
					graphics.FillRectangle(StartSet.Brush, bounds);
				}
			} else {
				brushText = GetCompartmentItemBrush(element);
			}

			graphics.DrawString(itemName, GetCompartmentItemFont(element), brushText, textRect, stringFormat);

			// Re-measured without the rectangle so the width request reflects the full, unclipped
			// text.
			textSize = graphics.MeasureString(itemName, GetCompartmentItemFont(element)).ToSize();

			// Needed width is the 15 px text offset, the text and itemHeight of padding: a 100 px
			// name asks for 15 + 100 + 15 = 130.
			int width = location.X - bounds.Left + textSize.Width + itemHeight;
			if (OptimalWidth < width) SetOptimalWidth(width);
        }

        /// <summary>
        /// Draws the container
        /// </summary>
        protected void DrawContainer(Graphics graphics) {
            // Called before the collapsed check, so it runs on every draw.
            this.container.Clear();
            if (!IsExpanded) {
                // A collapsed shape draws no rows and asks only for MinimumHeight, matching
                // GetOptimalHeight.
                SetOptimalHeight(MinimumHeight);
                return;
            }

            // The first row starts right under the header, and every row is itemHeight tall.
            Rectangle bounds = new Rectangle(Left, Top + HeaderHeight, Width, itemHeight);
            GraphicsContainer container = graphics.BeginContainer();
            try {
                foreach (Compartment compartment in Container.Compartments) {
                    // Empty compartments take no space at all, not even a header row.
                    if (compartment.ElementCount > 0) {
                        DrawCompartment(compartment, graphics, bounds);

                        if (compartment.IsExpanded) {
                            // Sorted on a copy by string.CompareTo on names, so the compartment's
                            // own element order is left alone.
                            List<ModelElement> elements = new List<ModelElement>(compartment.Elements);
                            elements.Sort(delegate(ModelElement x, ModelElement y) { return x.Name.CompareTo(y.Name); });

                            foreach (ModelElement element in elements) {
                                // Offset happens before drawing, so items sit below the header
                                // row: with the header at Top + 35, three items land at Top + 50,
                                // 65 and 80.
                                bounds.Offset(0, itemHeight);
                                DrawCompartmentItem(compartment, graphics, bounds, element);
                            }
                        }

                        // Steps past the last item, or past the header when the compartment is
                        // collapsed, so in that example the next compartment header lands at Top +
                        // 95.
                        bounds.Offset(0, itemHeight);
                    }

                }
            }
            finally {
                graphics.EndContainer(container);
            }
        }

        /// <summary>
        /// Draws error lines for the name element and all compartment items
        /// </summary>
        protected override void DrawErrors(Graphics graphics) {
            GraphicsContainer container = graphics.BeginContainer();
            try {
                // The label underline uses TextBounds, so its length follows the clipped label
                // width set in DrawLabel.
                if (Element.Errors.Count > 0) {
                    ShapePaint.DrawErrorLine(graphics, TextBounds.Left, TextBounds.Bottom - 1, TextBounds.Width, Element);
                }

                foreach (Compartment compartment in this.container.Compartments) {
                    foreach (CompartmentItem item in compartment.Items) {
                        if (item.Element.Errors.Count > 0) {
                            // Item underlines use the bounds recorded by the last
                            // DrawCompartmentItem, 2 px above the edit area's bottom and as long
                            // as the clipped text.
                            ShapePaint.DrawErrorLine(graphics, item.EditBounds.Left, item.EditBounds.Bottom - 2, item.TextSize.Width, item.Element);
                        }
                    }
                }
            }
            finally {
                graphics.EndContainer(container);
            }
        }

        /// <summary>
        /// Draws the info at the specified index
        /// </summary>
        protected Size DrawInfo(Graphics graphics, int index) {
            // Info lines start 21 px below Top, 6 px in from Left, and step by infoHeight: index 1
            // is drawn at Top + 34.
            int y = Top + 21 + infoHeight * index;
            return DrawInfo(graphics, infoFont, index, Left + 6, y);
        }

        /// <summary>
        /// Draws the info at the specified index using the specified font and location
        /// </summary>
        protected virtual Size DrawInfo(Graphics graphics, Font font, int index, int x, int y) {
            string info = GetInfo(index);
            // An empty info string draws nothing and reports zero size, so it does not widen the
            // shape.
            if (string.IsNullOrEmpty(info)) return Size.Empty;

            // Measured unclipped for the width request, while the drawing is clipped to Width
            // minus one grid step with an ellipsis.
            Size size = graphics.MeasureString(info, font).ToSize();
            Rectangle infoBounds = new Rectangle(x, y, Width - Diagram.GridSize, HeaderHeight);
            graphics.DrawString(info, font, Brushes.Black, infoBounds, stringFormat);
            return size;
        }

        /// <summary>
        /// Draws the label
        /// </summary>
        private void DrawLabel(Graphics graphics) {
            GraphicsContainer container = graphics.BeginContainer();
            try {
                int textLeft = Left + nameLeftMargin;
                int textTop = Top + nameTopMargin;
                Size textSize = graphics.MeasureString(Text, GetLabelFont()).ToSize();
                // The edit area leaves room on the right for the collapse symbol and
                // nameRightMargin; TextBounds is the measured text cut to that width.
                TextEditBounds = new Rectangle(textLeft, textTop, Width - nameLeftMargin - NodeShape.CollapseExpandSymbolSize - nameRightMargin, textSize.Height);
                TextBounds = new Rectangle(textLeft, textTop, Math.Min(textSize.Width, TextEditBounds.Width), textSize.Height);
                graphics.DrawString(Text, GetLabelFont(), Brushes.Black, TextEditBounds, stringFormat);
                int maxWidth = textSize.Width;

                for (int i = 0; i < GetInfoCount(); i++) {
                    textSize = DrawInfo(graphics, i);
                    if (textSize.Width > maxWidth) maxWidth = textSize.Width;
                }

                // The collapse symbol is placed 6 px in from the right edge and 4 px down.
                DrawCollapseExpandSymbol(graphics, foregroundSet.Pen, StartSet.Color, EndSet.Color, Right - NodeShape.CollapseExpandSymbolSize - 5 - 1, Top + 4);
                
                // Width needed is the widest of label and info lines plus both name margins and
                // the symbol: a 120 px widest line asks for 120 + 6 + 10 +
                // CollapseExpandSymbolSize.
                maxWidth = maxWidth + nameLeftMargin + nameRightMargin + NodeShape.CollapseExpandSymbolSize;
                // If the symbol's left edge falls within a grid step of the label's end, one more
                // grid step is requested.
                if (Math.Abs(CollapseExpandSymbolBounds.Left - TextBounds.Right) < Diagram.GridSize) maxWidth += Diagram.GridSize;
                if (OptimalWidth < maxWidth) SetOptimalWidth(maxWidth);                
            }
            finally {
                graphics.EndContainer(container);
            }
        }

        protected void DrawShape(Graphics graphics, Brush brush) {
            int cornerRadius = NodeShape.RoundedEdgeRadius;

            GraphicsContainer container = graphics.BeginContainer();
            try {
                // Antialiasing covers the shadow and the rounded body; it is switched off again
                // before the header fill.
                graphics.SmoothingMode = SmoothingMode.AntiAlias;

                // Prepare the shadow
                if (!Diagram.HideShadows) {
                    DrawShadow(graphics);
                }

                ShapePaint.DrawRectangle(graphics, null, brush, Bounds, RoundedEdges);

                // Draw the gradient header
                graphics.SmoothingMode = SmoothingMode.None;
                // The static path is shared by all shapes, so it is cleared before this shape's
                // header figure is built.
                shapePath.Reset();
                if (!Diagram.HideGradients) {
                    // The brush is only created here when missing; a changed size or expanded
                    // state reaches it through Invalidate, which calls UpdateGradient.
                    if (gradientBrush == null) UpdateGradient();

                    // Expanded shapes get the gradient only across the header, with arcs for the
                    // top corners when RoundedEdges and a straight bottom edge at HeaderHeight;
                    // collapsed shapes get it over the whole body.
                    if (IsExpanded) {
                        shapePath.StartFigure();
                        if (RoundedEdges) {
                            shapePath.AddArc(Bounds.X, Bounds.Y, cornerRadius * 2, cornerRadius * 2, 180, 90);
                            shapePath.AddLine(Bounds.X + cornerRadius, Bounds.Y, Bounds.X + Bounds.Width - cornerRadius * 2, Bounds.Y);
                            shapePath.AddArc(Bounds.X + Bounds.Width - cornerRadius * 2, Bounds.Y, cornerRadius * 2, cornerRadius * 2, 270, 90);
                            shapePath.AddLine(Bounds.X + Bounds.Width, Bounds.Y + HeaderHeight, Bounds.X, Bounds.Y + HeaderHeight);
                        } else {
                            shapePath.AddRectangle(new Rectangle(Bounds.X, Bounds.Y, Bounds.Width, HeaderHeight));
                        }
                        shapePath.CloseFigure();

                        graphics.FillPath(gradientBrush, shapePath);
                    }
                    else {
                        ShapePaint.DrawRectangle(graphics, null, gradientBrush, Bounds, RoundedEdges);
                    }
                }
                // The label is drawn last so it sits on top of the gradient.
                DrawLabel(graphics);
            }
            finally {
                graphics.EndContainer(container);
            }
        }
        #endregion

        public override void EnsureVisible(ModelElement element) {
            if (element == null) throw new ArgumentNullException("element");

            // The shape is expanded first, since compartment rows are drawn only while it is
            // expanded.
            if (!IsExpanded) Expand(); //Always expand

            bool found = false;
            foreach (Compartment compartment in container.Compartments) {
                // Already-expanded compartments need no change, so only collapsed ones are
                // searched; the loop stops after the compartment that held the element.
                if (!compartment.IsExpanded) {
                    foreach (ModelElement compartmentElement in compartment.Elements) {
                        if (compartmentElement == element) {
                            compartment.Expand();
                            found = true;
                        }
                    }
                }
                if (found) break;
            }
        }

        #region Protected virtual methods

        /// <summary>
        /// Returns the text brush for the specified element
        /// </summary>
        protected virtual Brush GetCompartmentItemBrush(ModelElement element) {
            return Brushes.Black;
        }

        /// <summary>
        /// Returns the text font for the specified element
        /// </summary>
        protected virtual Font GetCompartmentItemFont(ModelElement element) {
            return CompartmentItem.RegularFont;
        }

        /// <summary>
        /// Returns the text for the specified element
        /// </summary>
        protected virtual string GetCompartmentItemText(ModelElement element) {
            return element.Name;
        }

        /// <summary>
        /// Dash gives a 1 px 5-on/2-off dash, Bold a 1.51 px solid line, BoldDash a 2 px dash, and
        /// anything else the plain foreground pen.
        /// </summary>
        protected virtual Pen GetBorderPen() {
            if (this.BorderStyle == BorderKind.Dash) {
                return dashPen;
            } else if (this.BorderStyle == BorderKind.Bold) {
                return boldPen;
            } else if (this.BorderStyle == BorderKind.BoldDash) {
                return boldDashPen;
            } else {
                return foregroundSet.Pen;
            }
        }

        /// <summary>
        /// Returns drag info about the specified element
        /// </summary>
        internal override DragDescriptor GetDragDescriptor(ModelElement element) {
            // The shape's own element drags as the whole shape; compartment items are answered by
            // the container.
            if (element == Element) return GetDragDescriptor();

            return Container.GetDragInfo(element);
        }

        public override ModelElement GetElementAt(int x, int y) {
            // Compartment items are checked before the base shape, so a click on an item row
            // returns the item rather than the node's element.
            ModelElement element = container.GetElementAt(x, y);
            if (element == null) element = base.GetElementAt(x, y);
            return element;
        }

        /// <summary>
        /// Returns the bounds of the specified model element
        /// </summary>
        internal override Rectangle GetElementBounds(ModelElement element) {
            Rectangle rect = base.GetElementBounds(element);
            // An empty base rectangle means the element is not the shape's own, so the container's
            // recorded item bounds are used.
            if (rect.IsEmpty) return Container.GetBounds(element);
            return rect;
        }

        /// <summary>
        /// Returns the info text for the specified index
        /// </summary>
        protected virtual string GetInfo(int index) {
            // No info text by default, so the single default info line draws nothing.
            return "";
        }

        /// <summary>
        /// Returns the number of info items available
        /// </summary>
        protected virtual int GetInfoCount() {
            // Each info line adds itemHeight to HeaderHeight.
            return 1;
        }

        private Font GetLabelFont() {
            if (LabelStyle == FontStyle.Italic) return labelFontItalic;
            return labelFont;
        }

        /// <summary>
        /// Gets the optimal height, which is equals to the header height plus all compartments height
        /// </summary>
        protected override int GetOptimalHeight() {
            // Mirrors DrawContainer: the header, then itemHeight per non-empty compartment plus
            // itemHeight per element when it is expanded; a 35 px header with one expanded
            // compartment of three items gives 35 + 15 + 45 = 95.
            int count, height = 0;
            if (IsExpanded) {
                height = HeaderHeight;
                foreach (Compartment compartment in Container.Compartments) {
                    count = compartment.ElementCount;
                    if (count > 0) {
                        height += itemHeight;
                        if (count > 0 && compartment.IsExpanded) {
                            height += count * itemHeight;
                        }
                    }
                }
                // When aligning would not raise the height, for example when it already lies on
                // the grid, one GridSize is added before the final alignment.
                if (Diagram.GetAlignedCoordinate(height) <= height) height += Diagram.GridSize;
            }
            else {
                height = MinimumHeight;
            }
            return Diagram.GetAlignedCoordinate(height);
        }

        /// <summary>
        /// Returns the editor descriptor for the specified element
        /// </summary>
        internal override EditDescriptor GetEditDescriptor(ModelElement element) {
            // The label editor uses the label font on the white background set; item editors use
            // the regular item font on the StartSet color.
            if (Element == element) return new EditDescriptor(element.Name, GetLabelFont(), backgroundSet.Color, foregroundSet.Color, false);
            return new EditDescriptor(element.Name, CompartmentItem.RegularFont, StartSet.Color, Color.Black, false);
        }

        /// <summary>
        /// Returns the text edit bounds for the specified element
        /// </summary>
        internal override Rectangle GetTextEditBounds(ModelElement element) {
            Rectangle rect = base.GetTextEditBounds(element);
            // Falls back to the edit bounds recorded for compartment items during the last draw.
            if (rect.IsEmpty) rect = container.GetEditBounds(element);
            return rect;
        }

        #endregion

        /// <summary>
        /// Gets the height for the header, including the label and the infos
        /// </summary>
        protected int HeaderHeight {
            // Two grid steps for the label plus itemHeight per info line: with a GridSize of 10
            // and one info line, 20 + 15 = 35.
            get { return Diagram.GridSize * 2 + GetInfoCount() * itemHeight; }
        }

        internal override bool HitTest(int x, int y) {
            // The outer compartment's collapse symbol counts as part of the shape, so a click on
            // it registers even where base.HitTest would miss.
            if (OuterCompartment != null && OuterCompartment.HitTestCollapseExpandSymbol(x, y)) {
                return true;
            }
            
            return base.HitTest(x, y);
        }

        /// <summary>
        /// Forces an invalidation of the shape
        /// </summary>
        internal override void Invalidate() {
            base.Invalidate();
            // Skips the gradient while the shape has no width yet; DrawShape builds it on first
            // draw instead.
            if (Width == 0) return;

            UpdateGradient();
        }

        protected virtual FontStyle LabelStyle {
            get { return FontStyle.Regular; }
        }

        /// <summary>
        /// Used to draw content on the shape
        /// </summary>
        protected virtual void OnDraw(Graphics graphics, float scale) {
        }

        /// <summary>
        /// Reads from the specified XML node
        /// </summary>
        protected override void OnRead(XmlNode node) {
            base.OnRead(node);

            // The attribute is optional; when it is absent the outer compartment keeps its current
            // state.
            if (OuterCompartment != null && node.Attributes["IsOuterCompartmentExpanded"] != null) {
                OuterCompartment.IsExpanded = XmlConvert.ToBoolean(node.Attributes["IsOuterCompartmentExpanded"].Value);
            }

            Container.Read(node["CompartmentContainer"]);
        }

        /// <summary>
        /// Writes to the specified XML writer
        /// </summary>
        protected override void OnWrite(XmlWriter writer) {
            base.OnWrite(writer);

            if (OuterCompartment != null) {
                // If Container.Write writes the CompartmentContainer child that OnRead looks for,
                // this attribute must come first, because XmlWriter accepts attributes only before
                // child content.
                writer.WriteAttributeString("IsOuterCompartmentExpanded", XmlConvert.ToString(OuterCompartment.IsExpanded));
            }

            Container.Write(writer);
        }

        public override void OptimizeSize() {
            base.OptimizeSize();
            // If the shape ends exactly at the bottom of the compartment area, one grid step is
            // added below it.
            if (Bottom == container.Bounds.Bottom) Height = Height + Diagram.GridSize;
        }

        /// <summary>
        /// No outer compartment by default, so HitTest, OnRead and OnWrite skip that part.
        /// </summary>
        internal virtual OuterCompartment OuterCompartment {
            get { return null; }
        }

        private void UpdateGradient() {
            // No brush is built while gradients are hidden; DrawShape then skips the gradient as
            // well.
            if (Diagram.HideGradients) return;

            Rectangle rect;
            if (IsExpanded) {
                rect = new Rectangle(Left, Top, Width, HeaderHeight);
            }
            else {
                rect = Bounds;
            }

            // Rebuilt only when the target rectangle changes, such as after a resize or an expand;
            // the old brush is disposed first.
            if (gradientBrush == null || gradientBrush.Rectangle != rect) {
                if (gradientBrush != null) gradientBrush.Dispose();
                // Horizontal blend from StartSet to EndSet, shaped by ShapePaint.Blend.
                gradientBrush = new LinearGradientBrush(rect, StartSet.Color, EndSet.Color, LinearGradientMode.Horizontal);
                gradientBrush.Blend = ShapePaint.Blend;
            }
        }
        #endregion
    }
}
