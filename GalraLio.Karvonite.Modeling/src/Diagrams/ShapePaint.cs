/*
 * Holds shared GDI+ pens, brushes, an arrow cap and a gradient blend, all built once in the static
 * constructor, alongside static routines that draw diagram decorations. These cover rounded or
 * square frames, drag and selection rectangles, focus frames and resize handles, dependency
 * arrows, wavy error underlines, and shortcut and collapse/expand symbols. Most routines wrap
 * their work in a graphics container so smoothing changes are undone on exit. Error pens are
 * picked from an element's error counts or from an error level, with errors outranking warnings
 * and warnings outranking hints.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using GalraLio.Karvonite.Modeling.Diagrams.BasicShapes;

namespace GalraLio.Karvonite.Modeling.Diagrams
{
	public static class ShapePaint
	{
		/// <summary>
		/// Gradient blend built by CreateBlend and handed to shapes through the Blend property.
		/// </summary>
		private static Blend blend;

		/// <summary>
		/// One arrow cap shared by every dependency line; ScaleArrow resizes it in place before
		/// each draw.
		/// </summary>
		private static AdjustableArrowCap dependencyArrow;
		private static Pen dependencyPen;
		private static Pen dragPen;

		private static Pen errorPen;
		private static Pen focusPen;
		private static Pen hintPen;
		private static Brush resizeHandleBrushDisabled;
		private static Brush resizeHandleBrush;
		private static Brush selectionBrush;
		private static Pen selectionPen;
		private static SolidBrush shapeBrush;

		private static Size shortcutSize;
		private static Font visualTipFont;
		private static Pen warningPen;

		/// <summary>
		/// Builds every shared pen, brush and cap once, before any member of the class is used.
		/// </summary>
		static ShapePaint()
		{
			errorPen = new Pen(Color.FromArgb(255, 0, 0));
			hintPen = new Pen(Color.FromArgb(0, 160, 0), 1.5F);
			resizeHandleBrushDisabled = new SolidBrush(Color.Gray);
			// The framework's shared system brush is used here instead of a new one.
			resizeHandleBrush = Brushes.WhiteSmoke;
			// Alpha 30 of 255 makes the selection fill mostly transparent, while selectionPen
			// strokes the same color opaque.
			selectionBrush = new SolidBrush(Color.FromArgb(30, 147, 160, 112));
			selectionPen = new Pen(Color.FromArgb(147, 160, 112));
			shapeBrush = new SolidBrush(Color.FromArgb(50, 90, 90, 90));

			shortcutSize = new Size(10, 10);
			visualTipFont = new Font(Diagram.DefaultFontName, 6f, FontStyle.Bold);
			warningPen = new Pen(Color.FromArgb(128, 0, 128));

			dependencyPen = new Pen(Color.LightSeaGreen, 1.1f);
			dependencyPen.DashStyle = DashStyle.Custom;
			// Dash and gap lengths are multiples of the pen width: 6 on and 4 off here, 8 and 3
			// for drag lines, 1 and 2 for the dotted focus frame.
			dependencyPen.DashPattern = new float[] { 6f, 4f };
			// A filled 4 by 4 cap whose base is pulled in by MiddleInset; ScaleArrow overwrites
			// the size before each use.
			dependencyArrow = new AdjustableArrowCap(4f, 4f, true);
			dependencyArrow.MiddleInset = 0.7f;

			dragPen = new Pen(Color.Gray);
			dragPen.Width = 1.4f;
			dragPen.DashStyle = DashStyle.Custom;
			dragPen.DashPattern = new float[] { 8f, 3f };

			focusPen = new Pen(Color.FromArgb(50, 50, 50));
			focusPen.DashStyle = DashStyle.Custom;
			focusPen.DashPattern = new float[] { 1f, 2f };

			CreateBlend();
		}

		internal static Blend Blend
		{
			get { return blend; }
		}

		internal static Pen ErrorPen
		{
			get { return errorPen; }
		}

		internal static Pen HintPen
		{
			get { return hintPen; }
		}

		internal static Brush ResizeHandleBrushDisabled
		{
			get { return resizeHandleBrushDisabled; }
		}

		internal static Brush ResizeHandleBrush
		{
			get { return resizeHandleBrush; }
		}

		internal static SolidBrush ShapeBrush
		{
			get { return shapeBrush; }
		}

		internal static Size ShortcutSize
		{
			get { return shortcutSize; }
		}

		internal static Pen WarningPen
		{
			get { return warningPen; }
		}

		private static void CreateBlend()
		{
			// Twenty-one samples at positions 0 to 1 in steps of 0.05; each factor is the share of
			// the end color at that position. The result stays at the start color for the first
			// tenth, creeps to 0.1 by position 0.6, then climbs faster to 0.6 at the end, so the
			// end color is never fully reached.
			blend = new Blend(21);
			blend.Factors[0] = 0f;
			blend.Factors[1] = 0f;
			blend.Factors[2] = 0f;
			blend.Factors[3] = 0.01f;
			blend.Factors[4] = 0.02f;
			blend.Factors[5] = 0.03f;
			blend.Factors[6] = 0.04f;
			blend.Factors[7] = 0.05f;
			blend.Factors[8] = 0.06f;
			blend.Factors[9] = 0.07f;
			blend.Factors[10] = 0.08f;
			blend.Factors[11] = 0.09f;
			blend.Factors[12] = 0.1f;
			blend.Factors[13] = 0.15f;
			blend.Factors[14] = 0.23f;
			blend.Factors[15] = 0.33f;
			blend.Factors[16] = 0.4f;
			blend.Factors[17] = 0.47f;
			blend.Factors[18] = 0.53f;
			blend.Factors[19] = 0.57f;
			blend.Factors[20] = 0.6f;
			blend.Positions[0] = 0f;
			blend.Positions[1] = 0.05f;
			blend.Positions[2] = 0.1f;
			blend.Positions[3] = 0.15f;
			blend.Positions[4] = 0.2f;
			blend.Positions[5] = 0.25f;
			blend.Positions[6] = 0.3f;
			blend.Positions[7] = 0.35f;
			blend.Positions[8] = 0.4f;
			blend.Positions[9] = 0.45f;
			blend.Positions[10] = 0.5f;
			blend.Positions[11] = 0.55f;
			blend.Positions[12] = 0.6f;
			blend.Positions[13] = 0.65f;
			blend.Positions[14] = 0.7f;
			blend.Positions[15] = 0.75f;
			blend.Positions[16] = 0.8f;
			blend.Positions[17] = 0.85f;
			blend.Positions[18] = 0.9f;
			blend.Positions[19] = 0.95f;
			blend.Positions[20] = 1f;
		}

		/// <summary>
		/// The function draws a minus sign when expanded and a plus sign when collapsed, inset 2
		/// pixels from the frame.
		/// </summary>
		internal static void DrawCollapseExpandCompartmentSymbol(Graphics graphics, int x, int y, int size, bool expanded)
		{
			Rectangle bounds = new Rectangle(x, y, size, size);
			// With factors 1, 0.8, 0.1 the gradient starts fully at the end color, white, and
			// moves toward light gray only near the far corner along the 45-degree axis.
			LinearGradientBrush brush = new LinearGradientBrush(bounds, Color.LightGray, Color.White, 45f);
			Blend blend = new Blend(3);
			blend.Factors = new float[] { 1f, 0.8f, 0.1f };
			blend.Positions = new float[] { 0f, 0.5f, 1f };
			brush.Blend = blend;
			
			Pen pen = Pens.Black;
			
			graphics.FillRectangle(brush, bounds);
			// The brush is disposed right after filling; the stock black pen is shared and is not
			// disposed.
			brush.Dispose();
			graphics.DrawRectangle(pen, bounds);

			// Integer halving picks the centre: for size 9 at y 0, cy is 4 and the bar spans x+2
			// to x+7.
			int cy = bounds.Top + size / 2;
			graphics.DrawLine(pen, bounds.Left + 2, cy, bounds.Right - 2, cy);

			int cx = bounds.Left + size / 2;
			if (!expanded)
				graphics.DrawLine(pen, cx, bounds.Top + 2, cx, bounds.Bottom - 2);
		}

		internal static Rectangle DrawCollapseExpandShapeSymbol(Graphics graphics, Pen pen, Color color1, Color color2, int x, int y, int size, bool expanded)
		{
			GraphicsContainer container = graphics.BeginContainer();
			try
			{
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				Rectangle bounds = new Rectangle(x, y, size, size);
				// Same gradient idea as the compartment symbol, but filling an ellipse in
				// caller-given colors, with the bars inset 3 pixels instead of 2.
				using (LinearGradientBrush brush = new LinearGradientBrush(bounds, color1, color2, 45f))
				{
					Blend blend = new Blend(3);
					blend.Factors = new float[] { 1f, 0.8f, 0.2f };
					blend.Positions = new float[] { 0f, 0.5f, 1f };
					brush.Blend = blend;

					graphics.FillEllipse(brush, bounds);
					graphics.DrawEllipse(pen, bounds);
					int cy = bounds.Top + size / 2;
					graphics.DrawLine(pen, bounds.Left + 3, cy, bounds.Right - 3, cy);
					int cx = bounds.Left + size / 2;
					if (!expanded)
					{
						graphics.DrawLine(pen, cx, bounds.Top + 3, cx, bounds.Bottom - 3);
					}
					// Returning from inside using and try still disposes the brush and restores
					// the container before the caller gets the bounds.
					return bounds;
				}
			}
			finally
			{
				graphics.EndContainer(container);
			}
		}

		internal static void DrawDependencyLine(Graphics graphics, float scale, params Point[] points)
		{
			GraphicsContainer container = graphics.BeginContainer();
			try
			{
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				// The shared cap is rescaled and reattached on each call, so the arrowhead follows
				// the scale passed in.
				ScaleArrow(dependencyArrow, scale);
				dependencyPen.CustomEndCap = dependencyArrow;
				graphics.DrawLines(dependencyPen, points);
			}
			finally
			{
				graphics.EndContainer(container);
			}
		}

		internal static void DrawDragLine(Graphics graphics, params Point[] points)
		{
			GraphicsContainer container = graphics.BeginContainer();
			try
			{
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				graphics.DrawLines(dragPen, points);
			}
			finally
			{
				graphics.EndContainer(container);
			}
		}

		internal static void DrawDragRectangle(Graphics graphics, DragDescriptor dragInfo)
		{
			// Drag outlines never get a fill.
			DrawDragRectangle(graphics, dragInfo.Bounds, dragInfo.RoundedEdges, false);
		}

		internal static void DrawDragRectangle(Graphics graphics, Rectangle bounds, bool roundedEdges, bool ignoreFrame)
		{
			// With ignoreFrame the pen is dropped, and since no brush is passed, nothing visible
			// is painted.
			DrawRectangle(graphics, ignoreFrame ? null : dragPen, null, bounds, roundedEdges);
		}

		//1
		public static void DrawErrorLine(Graphics graphics, int x, int y, int width, ModelElement element)
		{
			// Draws nothing for an element without errors, because the pen lookup returns null.
			Pen pen = GetErrorInsightPen(element);
			if (pen != null)
				DrawErrorLine(graphics, pen, x, y, width);
		}

		//2
		public static void DrawErrorLine(Graphics graphics, int x, int y, int width, ErrorLevel errorLevel)
		{
			// An undefined level makes the pen lookup throw ArgumentOutOfRangeException.
			Pen pen = GetErrorInsightPen(errorLevel);
			if (pen != null)
				DrawErrorLine(graphics, pen, x, y, width);
		}

		//3
		public static void DrawErrorLine(Graphics graphics, Pen pen, int x, int y, int width)
		{
			// The loop runs width/3 times, adding a 2-pixel segment each time that alternately
			// rises or falls one pixel. For width 9 the segments run (x,y) to (x+2,y-1), then
			// (x+3,y-1) to (x+5,y), then (x+6,y) to (x+8,y-1), joined into one zigzag path. A
			// width under 3 gives an empty path, and a negative width throws when the array is
			// allocated.
			Point[] points = new Point[width / 3];
			using (GraphicsPath path = new GraphicsPath())
			{
				bool up = true;
				for (int i = 0; i < points.Length; i++)
				{
					if (up)
					{
						path.AddLine(x, y, x + 2, y - 1);
						y--;
					}
					else
					{
						path.AddLine(x, y, x + 2, y + 1);
						y++;
					}
					up = !up;
					x += 3;
				}
				graphics.DrawPath(pen, path);
			}
		}

		internal static void DrawFocusRectangle(Graphics graphics, Rectangle bounds)
		{
			GraphicsContainer container = graphics.BeginContainer();
			try
			{
				graphics.SmoothingMode = SmoothingMode.HighQuality;
				graphics.DrawRectangle(focusPen, bounds);
			}
			finally
			{
				graphics.EndContainer(container);
			}
		}

		internal static void DrawRectangle(Graphics graphics, Pen pen, Brush brush, Rectangle bounds, bool roundedEdges)
		{
			if (graphics == null)
				throw new ArgumentNullException("graphics");

			// A zero width or height is grown by one grid step so the frame does not collapse to a
			// line.
			if (bounds.Width == 0)
				bounds.Width += Diagram.GridSize;
			if (bounds.Height == 0)
				bounds.Height += Diagram.GridSize;

			bounds = NodeShape.NormalizeSize(bounds);

			GraphicsContainer container = graphics.BeginContainer();
			try
			{
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				int radius = NodeShape.RoundedEdgeRadius;

				using (GraphicsPath path = new GraphicsPath())
				{
					path.StartFigure();
					// Corners are quarter arcs in 2*radius boxes joined by straight edges, traced
					// clockwise from the top-left arc at 180 degrees; with radius 5 on bounds
					// (0,0,100,40), each corner arc sits in a 10 by 10 box.
					if (roundedEdges)
					{
						path.AddArc(bounds.X, bounds.Y, radius * 2, radius * 2, 180f, 90f);
						path.AddLine(bounds.X + radius, bounds.Y, bounds.X + bounds.Width - 2 * radius, bounds.Y);
						path.AddArc(bounds.X + bounds.Width - 2 * radius, bounds.Y, radius * 2, radius * 2, 270f, 90f);
						path.AddLine(bounds.X + bounds.Width, bounds.Y + radius, bounds.X + bounds.Width, bounds.Bottom - radius);
						path.AddArc(bounds.X + bounds.Width - 2 * radius, bounds.Y + bounds.Height - 2 * radius, radius * 2, radius * 2, 0f, 90f);
						path.AddLine(bounds.X + bounds.Width - 2 * radius, bounds.Y + bounds.Height, bounds.X + radius, bounds.Y + bounds.Height);
						path.AddArc(bounds.X, bounds.Y + bounds.Height - 2 * radius, radius * 2, radius * 2, 90f, 90f);
						path.AddLine(bounds.X, bounds.Bottom - radius, bounds.X, bounds.Y + radius);
					}
					else
						path.AddRectangle(bounds);
					path.CloseFigure();

					// Fill comes before the outline so the stroke is not covered; either may be
					// null to skip that pass.
					if (brush != null)
						graphics.FillPath(brush, path);
					if (pen != null)
						graphics.DrawPath(pen, path);
				}
			}
			finally
			{
				graphics.EndContainer(container);
			}
		}

		internal static void DrawSelectionRectangle(Graphics graphics, Rectangle bounds)
		{
			// No container is used, so the caller's current smoothing mode applies.
			graphics.FillRectangle(selectionBrush, NodeShape.NormalizeSize(bounds));
			graphics.DrawRectangle(selectionPen, NodeShape.NormalizeSize(bounds));
		}

		internal static void DrawShortcutSymbol(Graphics graphics, int x, int y)
		{
			// A 10 by 10 box from ShortcutSize, holding "S" in the 6-point bold tip font 2 pixels
			// in from the left edge.
			Rectangle bounds = new Rectangle(x, y, ShortcutSize.Width, ShortcutSize.Height);
			GraphicsContainer container = graphics.BeginContainer();
			try
			{
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				graphics.FillRectangle(Brushes.White, bounds);
				graphics.DrawRectangle(Pens.Black, bounds);
				graphics.DrawString("S", visualTipFont, Brushes.Black, x + 2, y);
			}
			finally
			{
				graphics.EndContainer(container);
			}
		}

		internal static void DrawResizeHandle(Graphics graphics, Brush brush, ResizeHandle handle)
		{
			GraphicsContainer container = graphics.BeginContainer();
			try
			{
				// The fill is done before anti-aliasing is switched on, so only the dark gray
				// border is smoothed.
				graphics.FillRectangle(brush, handle.Bounds);
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				graphics.DrawRectangle(Pens.DarkGray, handle.Bounds);
			}
			finally
			{
				graphics.EndContainer(container);
			}
		}

		//1
		internal static Pen GetErrorInsightPen(ModelElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			// Any Error or FatalError gives the error pen, otherwise any Warning gives the warning
			// pen, and remaining entries get the hint pen; an empty error list returns null, which
			// callers treat as nothing to draw.
			if (element.Errors.Count == 0)
				return null;
			else if (element.Errors.GetCount(ErrorLevel.Error) > 0 ||
					element.Errors.GetCount(ErrorLevel.FatalError) > 0)
				return GetErrorInsightPen(ErrorLevel.Error);
			else if (element.Errors.GetCount(ErrorLevel.Warning) > 0)
				return GetErrorInsightPen(ErrorLevel.Warning);
			else
				return GetErrorInsightPen(ErrorLevel.Hint);
		}

		//2
		internal static Pen GetErrorInsightPen(ErrorLevel errorLevel)
		{
			// Levels other than Hint and Warning, FatalError included, map to the error pen.
			if (!Enum.IsDefined(typeof(ErrorLevel), errorLevel))
				throw new ArgumentOutOfRangeException("errorLevel");
			if (errorLevel == ErrorLevel.Hint)
				return HintPen;
			else if (errorLevel == ErrorLevel.Warning)
				return WarningPen;
			else
				return ErrorPen;
		}

		internal static void ScaleArrow(AdjustableArrowCap arrow, float scale)
		{
			// Width is scale times 5, so scale 1 gives 5 and 1.5 gives 7.5; height copies the
			// width but is capped at 9, so at scale 2 the cap is 10 wide and 9 high.
			float percent = scale * 100f;
			arrow.Width = percent * 5f / 100f;
			arrow.Height = arrow.Width;
			if (arrow.Height > 9)
				arrow.Height = 9;
		}
	}
}
