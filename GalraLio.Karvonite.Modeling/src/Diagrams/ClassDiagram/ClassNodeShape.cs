/*
 * Draws a class element as a compartmentized node with a single Properties compartment, feeding
 * the base class its colors, header lines and item text. When the element has a mapped type, the
 * header gains a second line with the base type's name behind a small marker, the label shows the
 * type's display name, abstract types get an italic label, and the border style follows the
 * inheritance modifier. Without a mapped type the border is drawn with an orange-red pen. OnDraw
 * adds an interface lollipop above the shape, whose bounds and expanded state belong to the
 * OuterCompartment that the base class hit-tests and persists.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using GalraLio.Karvonite.Modeling.Diagrams.BasicShapes;

namespace GalraLio.Karvonite.Modeling.Diagrams.ClassDiagram {
    /// <summary>
    /// Represents a class node shape inside a class diagram
    /// </summary>
    [RoundedEdges(true)]
    public sealed class ClassNodeShape : CompartmentizedNodeShape {
        #region Private constants

        // Size of stuff
        private const int lollipopSize = 10;

        #endregion

        #region Static types readonly

        private static readonly Pen noMappedTypePen;
        
        private static readonly PaintSet compartmentSet;
        private static readonly PaintSet gradientEndSet;
        private static readonly PaintSet gradientStartSet;
        private static readonly Font nodeFont;
        private static readonly Pen lollipopPen;

        #endregion

        /// <summary>
        /// Acts as the base class's OuterCompartment; OnDraw sets its Bounds, and its IsExpanded
        /// chooses between the full interface list and a bare circle.
        /// </summary>
        private OuterCompartment lollipop = new OuterCompartment("Interfaces");
        private int[] signSlots = new int[] { 18, 27 };

        #region Static constructor

        /// <summary>
        /// Runs once, so these sets, fonts and pens are shared by all class shapes.
        /// </summary>
        static ClassNodeShape() {
            compartmentSet = new PaintSet(Color.FromArgb(242, 244, 250));
            gradientEndSet = new PaintSet(Color.FromArgb(255, 255, 255));
            gradientStartSet = new PaintSet(Color.FromArgb(212, 220, 240));

            nodeFont = new Font(Diagram.DefaultFontName, 7.25f, FontStyle.Regular);

            lollipopPen = new Pen(Color.Gray, 1.1f);

            noMappedTypePen = new Pen(Color.OrangeRed);
            noMappedTypePen.Width = 1.51f;
        }

        #endregion

        #region Internal constructor

        internal ClassNodeShape(ClassDiagram diagram, ClassElement element)
            : base(diagram, element) {
            // Registers the one compartment, named Properties and tied to PropertyElement.
            Container.AddCompartment("Properties", typeof(PropertyElement));
        }

        #endregion

        #region Internal virtual overriden properties

        protected override PaintSet CompartmentSet {
            get { return compartmentSet; }
        }

        protected override Size DrawInfo(Graphics graphics, Font font, int index, int x, int y) {
            // Index 0 is the kind line, drawn as plain text; later lines get a marker in front.
            if (index == 0) return base.DrawInfo(graphics, font, index, x, y);

            GraphicsContainer container = graphics.BeginContainer();
            try {
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                // The marker is centred on half the font height: a tick from x to x + 5, then a
                // triangle from (x + 5, y + 3) to a tip at (x + 8, y + 6) and back down to (x + 5,
                // y + 9).
                int height = font.Height / 2;

                int middle = y + height;

                graphics.DrawLine(Pens.Black, x, middle, x + 5, middle);

                Point[] bullets = new Point[4];
                bullets[0] = new Point(x + 5, y + 3);
                bullets[1] = new Point(x + 8, y + 6);
                bullets[2] = new Point(x + 5, y + 9);
                // Repeating the first point closes the outline.
                bullets[3] = bullets[0];

                graphics.FillPolygon(Brushes.White, bullets);
                graphics.DrawPolygon(Pens.Black, bullets);
            }
            finally {
                graphics.EndContainer(container);
            }

            // The text is shifted 9 px right, past the marker.
            return base.DrawInfo(graphics, font, index, x + 9, y);
        }

        protected override PaintSet EndSet {
            get { return gradientEndSet; }
        }

        protected override Pen GetBorderPen() {
            // The constructor accepts only a ClassElement, which this cast relies on.
            ClassElement element = Element as ClassElement;
            // An unmapped class gets the orange-red pen whatever BorderStyle says.
            if (element.MappedType == null) return noMappedTypePen;           
            
            return base.GetBorderPen();
        }

        /// <summary>
        /// Returns the text brush for the specified element
        /// </summary>
        protected override Brush GetCompartmentItemBrush(ModelElement element) {
            PropertyElement property = element as PropertyElement;
            if (property != null && property.MappedProperty != null) {
                // Enum is checked before collection, so a type flagged as both is drawn as an
                // enum.
                if (property.MappedProperty.PropertyType.IsEnum) return Brushes.SlateBlue;
                if (property.MappedProperty.PropertyType.IsCollection) return Brushes.Sienna;
            }
            return base.GetCompartmentItemBrush(element);
        }

        /// <summary>
        /// Returns the text for the specified element
        /// </summary>
        protected override string GetCompartmentItemText(ModelElement element) {
            ClassDiagram diagram = Diagram as ClassDiagram;
            PropertyElement property = element as PropertyElement;
            if (property != null) {
                // Without a mapped property the raw name is shown; otherwise the model's display
                // manager formats it with the diagram's MembersFormat.
                if (property.MappedProperty == null) return property.Name;
                return property.Model.DisplayManager.GetDisplayName(diagram.MembersFormat, property.MappedProperty);
            }

            return base.GetCompartmentItemText(element);
        }

        /// <summary>
        /// Returns the info text for the specified index
        /// </summary>
        protected override string GetInfo(int index) {
            ClassElement element = Element as ClassElement;
            string info = "";

            if (index == 0) {
                // The kind line is built outward: the modifier text goes before Class, then
                // Generic before that, giving "Generic <modifier> Class" for a generic type with a
                // modifier.
                info = "Class";

                if (element.MappedType != null) {
                    if (element.MappedType.InheritanceModifier != InheritanceModifier.None) {
                        info = element.Model.DisplayManager.GetInheritanceModifier(element.MappedType.InheritanceModifier) + " " + info;
                    }
                    if (element.MappedType.IsGenericType) {
                        info = "Generic " + info;
                    }
                }
            }
            else if (index == 1 && element.MappedType.BaseType != null) {
                // Index 1 is drawn only when GetInfoCount returns 2, which needs a mapped type;
                // with no base type the line stays empty and draws nothing.
                info = element.MappedType.BaseType.DisplayName;
            }


            return info;
        }

        /// <summary>
        /// Returns the number of info items available
        /// </summary>
        protected override int GetInfoCount() {
            ClassElement element = Element as ClassElement;
            
            // A mapped type adds the base-type line, which makes HeaderHeight one itemHeight
            // taller.
            if (element.MappedType != null) {
                 return 2;
            }
            
            return 1;
        }

        protected override FontStyle LabelStyle {
            get {
                ClassElement element = Element as ClassElement;
                // Only abstract mapped types get an italic label.
                if (element.MappedType != null && element.MappedType.InheritanceModifier == InheritanceModifier.Abstract) {
                    return FontStyle.Italic;
                }
                return base.LabelStyle;
            }
        }

        /// <summary>
        /// Adds the extra content to the shape. This includes the interface lollipop if necessary
        /// </summary>
        protected override void OnDraw(Graphics graphics, float scale) {
            base.OnDraw(graphics, scale);

            ClassElement element = Element as ClassElement;

            // Unmapped classes draw no lollipop.
            if (element.MappedType == null) return;   

            if (element.MappedType.Interfaces.Count == 0) {
                // Clearing the bounds stops hit-testing from finding a lollipop that is no longer
                // drawn.
                lollipop.Bounds = Rectangle.Empty;
                return;
            }

            GraphicsContainer container = graphics.BeginContainer();
            try {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;

                Point[] points = GetMiddlePoints();
                Point first = points[0];

                // The circle sits two grid steps right of the first middle point, starting at
                // first.Y - 5.
                int lolliX = first.X + Diagram.GridSize * 2;
                int lolliY = first.Y - lollipopSize + lollipopSize / 2;

                int maxLineWidth = 0;
                int lineHeight = 0;
                if (lollipop.IsExpanded) {
                    string ifaceText;
                    Size textSize;
                    foreach (IReflectedType iface in element.MappedType.Interfaces) {
                        ifaceText = iface.DisplayName;

                        textSize = graphics.MeasureString(ifaceText, nodeFont).ToSize();
                        if (textSize.Width > maxLineWidth) maxLineWidth = textSize.Width;

                        // Interface labels stack upward, with each label box right of the circle
                        // at lolliX + 12; after two 12 px labels lolliY is first.Y - 29.
                        lolliY -= textSize.Height;
                        Rectangle ifaceRec = new Rectangle(lolliX + lollipopSize + 2, lolliY - 1, textSize.Width + 2, textSize.Height + 1);
                        graphics.FillRectangle(Diagram.GridBackgroundSet.Brush, ifaceRec);
                        graphics.DrawString(ifaceText, nodeFont, Brushes.Black, ifaceRec);

                        // lineHeight sums the label boxes (text height + 1 each) and becomes the
                        // lollipop's height.
                        lineHeight += ifaceRec.Height;
                    }
                }
                else {
                    // Collapsed, the circle is raised 8 px more, to first.Y - 13, and its height
                    // is the circle alone.
                    lolliY -= 8;
                    lineHeight += lollipopSize;
                    maxLineWidth = lollipopSize;
                }

                // Drawn 1 px above lolliY: collapsed, it spans first.Y - 14 to first.Y - 4,
                // leaving a 4 px stem.
                Rectangle circleRect = new Rectangle(lolliX, lolliY - 1, lollipopSize, lollipopSize);
                graphics.FillEllipse(Diagram.GridBackgroundSet.Brush, circleRect);
                graphics.DrawEllipse(lollipopPen, circleRect);

                // The stem is drawn from the circle's horizontal centre down to the shape edge.
                int stemX = circleRect.Left + 5;
                graphics.DrawLine(lollipopPen, stemX, circleRect.Bottom, stemX, first.Y);
                // The bounds start at the circle, keep its width and run down lineHeight pixels.
                lollipop.Bounds = new Rectangle(circleRect.X, circleRect.Y, lollipopSize, lineHeight);
            }
            finally {
                graphics.EndContainer(container);
            }
        }

        protected override PaintSet StartSet {
            get { return gradientStartSet; }
        }        
        #endregion
        
        internal override BorderKind BorderStyle {
            get {
                InheritanceModifier modifier;
                ClassElement element = Element as ClassElement;
                
                if (element.MappedType == null) {
                    modifier = InheritanceModifier.None;
                }
                else {
                    modifier = element.MappedType.InheritanceModifier;
                }               
                
                // Abstract maps to a dashed border, sealed to bold and static to bold dashed;
                // unmapped classes count as None.
                switch(modifier) {
                    case InheritanceModifier.None: return BorderKind.Default;
                    case InheritanceModifier.Abstract: return BorderKind.Dash;
                    case InheritanceModifier.Sealed: return BorderKind.Bold;
                    case InheritanceModifier.Static: return BorderKind.BoldDash;
                    default: break;
                }
                // Any other modifier falls back to the base style.
                return base.BorderStyle;
            }
        }

        #region Extra internal virtual methods

        /// <summary>
        /// Returning the lollipop turns on the base class's outer-compartment hit test and the
        /// IsOuterCompartmentExpanded attribute in OnRead and OnWrite.
        /// </summary>
        internal override OuterCompartment OuterCompartment {
            get { return lollipop; }
        }

        #endregion

        #region Public overriden properties

        public override string Text {
            get {
                ClassElement element = Element as ClassElement;
                // Unmapped classes show the base text; mapped ones show the type's display name.
                if(element.MappedType == null) return base.Text;               
              
                return element.MappedType.DisplayName;
            }
        }
        #endregion
    }
}
