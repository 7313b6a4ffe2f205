/*
 * Defines the abstract base for diagram shapes tied to a model element, plus a read-only snapshot
 * of the text and styling used when editing a label. Drawing runs in a fixed order: a subclass
 * calls BeginDraw to store the scale, then paints its content. EndDraw then overlays highlight,
 * error marks and shortcut marker, caches the resize handles and, for a selected shape on the
 * surface, draws focus and handles before setting the drawn flag. Persistence goes through Write
 * and Read, and subclasses add their own data via OnWrite and OnRead. Selection, highlight and
 * change notification are all delegated to the owning Diagram.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GalraLio.Karvonite.Modeling.Diagrams.BasicShapes
{
	/// <summary>
	/// Holds text, font name, size and style, both colors and the multiline flag as plain values;
	/// the Font-taking constructor splits the font into those parts, so no Font object is kept.
	/// </summary>
	internal sealed class EditDescriptor
	{
		private Color backColor;
		private string fontName;
		private float fontSize;
		private FontStyle fontStyle;
		private Color foreColor;
		private bool multiline;
		private string text;

		internal EditDescriptor(string text, Font font, Color backColor, Color foreColor, bool multiline)
			: this(text, font.Name, font.Size, font.Style, backColor, foreColor, multiline)
		{
		}

		internal EditDescriptor(string text, string fontName, float fontSize, FontStyle fontStyle,
			Color backColor, Color foreColor, bool multiline)
		{
			// Text and font name must be non-null; empty strings are accepted.
			if (text == null)
				throw new ArgumentNullException("text");
			if (fontName == null)
				throw new ArgumentNullException("fontName");
			this.text = text;

			this.fontName = fontName;
			this.fontSize = fontSize;
			this.fontStyle = fontStyle;

			this.backColor = backColor;
			this.foreColor = foreColor;
			this.multiline = multiline;
		}

		internal Color BackColor
		{
			get { return backColor; }
		}

		internal FontStyle FontStyle
		{
			get { return fontStyle; }
		}

		internal string FontName
		{
			get { return fontName; }
		}

		internal float FontSize
		{
			get { return fontSize; }
		}

		internal Color ForeColor
		{
			get { return foreColor; }
		}

		internal bool Multiline
		{
			get { return multiline; }
		}

		internal string Text
		{
			get { return text; }
		}
	}

	/// <summary>
	/// Subclasses supply geometry, hit testing, handle layout and persistence; the base keeps the
	/// owning diagram, the element and the state left by the last draw.
	/// </summary>
	public abstract class Shape : IDisposable
	{
		private Diagram diagram;
		/// <summary>
		/// Set by EndDraw and cleared by Invalidate, so it tells whether the shape has been painted
		/// since its last invalidation.
		/// </summary>
		private bool drawn;
		private ModelElement element;
		/// <summary>
		/// Handles computed during the latest EndDraw; null until the first draw, so handle hit
		/// tests find nothing before then.
		/// </summary>
		private ResizeHandle[] resizeHandles;
		private float scale;
		private Rectangle textBounds;
		private Rectangle textEditBounds;

		// Overrides

		internal abstract void Draw(Graphics graphics, float scale);

		/// <summary>
		/// Called on every EndDraw; the returned array replaces the cached handles and may be null,
		/// which draws and hits no handles.
		/// </summary>
		internal abstract ResizeHandle[] GetResizeHandles();

		internal abstract bool HitTest(int x, int y);

		internal abstract bool HitTest(Rectangle bounds);

		internal abstract bool IntersectsWith(Rectangle bounds);

		internal abstract bool IsMergable { get; }

		public abstract void Offset(int deltaX, int deltaY);

		protected abstract void OnWrite(XmlWriter writer);

		public abstract void OptimizeSize();

		// Public Protected

		protected Shape(Diagram diagram, ModelElement element)
		{
			// Both arguments are required; a null diagram or element throws before any field is
			// set.
			if (diagram == null)
				throw new ArgumentNullException("diagram");
			if (element == null)
				throw new ArgumentNullException("element");

			this.diagram = diagram;
			this.element = element;
		}

		protected virtual void AlignToGrid()
		{
		}

		public virtual bool AllowCollapseExpand
		{
			get { return false; }
		}

		public virtual bool AllowEdit
		{
			get { return true; }
		}

		public virtual bool AllowOptimizeSize
		{
			get { return true; }
		}

		public virtual bool AllowResize
		{
			get { return true; }
		}

		/// <summary>
		/// Subclasses call this before painting their content so the current scale is stored; it
		/// pairs with EndDraw.
		/// </summary>
		protected virtual void BeginDraw(Graphics graphics, float scale)
		{
			this.scale = scale;
		}

		public virtual bool ContainsElement(ModelElement element)
		{
			return false;
		}

		public Diagram Diagram
		{
			get { return diagram; }
		}

		public virtual void Dispose()
		{
		}

		internal bool Drawn
		{
			get { return drawn; }
		}

		protected virtual void DrawErrors(Graphics graphics)
		{
		}

		private void DrawFocus(Graphics graphics)
		{
			if (!FocusBounds.IsEmpty)
				ShapePaint.DrawFocusRectangle(graphics, FocusBounds);
		}

		protected virtual void DrawHighlight(Graphics graphics)
		{
		}

		protected virtual void DrawShortcut(Graphics graphics)
		{
		}

		private void DrawResizeHandles(Graphics graphics)
		{
			if (resizeHandles == null)
				return;

			Brush resizeHandleBrush;
			// Handles are still drawn when resizing is not allowed, only with the gray brush, so
			// the selection stays visible.
			if (AllowResize)
				resizeHandleBrush = ShapePaint.ResizeHandleBrush;
			else
				resizeHandleBrush = ShapePaint.ResizeHandleBrushDisabled;
			// The container isolates the anti-aliasing change, and EndContainer in finally
			// restores the caller's graphics state even if drawing a handle throws.
			GraphicsContainer container = graphics.BeginContainer();
			try
			{
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				foreach (ResizeHandle resizeHandle in resizeHandles)
					ShapePaint.DrawResizeHandle(graphics, resizeHandleBrush, resizeHandle);
			}
			finally
			{
				graphics.EndContainer(container);
			}
		}

		public ModelElement Element
		{
			get { return element; }
		}

		/// <summary>
		/// Must run after the subclass content so overlays land on top; skipping it leaves the
		/// cached handles stale and Drawn false.
		/// </summary>
		protected virtual void EndDraw(Graphics graphics)
		{
			if (IsHighlighted)
				DrawHighlight(graphics);
			if (Diagram.EnableErrorInsight)
				DrawErrors(graphics);
			if (IsShortcut)
				DrawShortcut(graphics);
			// Handles are recomputed on every draw, selected or not, so later hit tests match the
			// geometry just painted.
			resizeHandles = GetResizeHandles();
			// Focus rectangle and handles appear only in the Surface output style, not in other
			// output modes.
			if (IsSelected && Diagram.OutputStyle == DrawMode.Surface)
			{
				DrawFocus(graphics);
				DrawResizeHandles(graphics);
			}
			drawn = true;
		}

		public void EnsureVisible()
		{
			EnsureVisible(Element);
		}

		public virtual void EnsureVisible(ModelElement element)
		{
		}

		protected virtual Rectangle FocusBounds
		{
			get { return Rectangle.Empty; }
		}

		internal EditDescriptor GetEditDescriptor()
		{
			return GetEditDescriptor(Element);
		}

		internal virtual EditDescriptor GetEditDescriptor(ModelElement element)
		{
			return null;
		}

		/// <summary>
		/// Default hit testing maps a point to this shape's single element; shapes holding several
		/// elements can override to return an inner one.
		/// </summary>
		public virtual ModelElement GetElementAt(int x, int y)
		{
			if (element == null)
				return null;
			if (HitTest(x, y))
				return element;

			return null;
		}

		internal ResizeHandle GetResizeHandleAt(int x, int y)
		{
			// Uses the handles cached at the last draw; when handles overlap, the first in the
			// array that contains the point wins.
			if (resizeHandles != null)
				foreach (ResizeHandle resizeHandle in resizeHandles)
					if (resizeHandle.HitTest(x, y))
						return resizeHandle;

			return null;
		}

		internal Rectangle GetTextEditBounds()
		{
			return GetTextEditBounds(Element);
		}

		internal virtual Rectangle GetTextEditBounds(ModelElement element)
		{
			// Only the shape's own element has edit bounds here; any other element yields
			// Rectangle.Empty.
			if (element == Element)
				return TextEditBounds;
			return Rectangle.Empty;
		}

		internal virtual bool HitTestResizeHandle(int x, int y)
		{
			return GetResizeHandleAt(x, y) != null;
		}

		internal virtual bool HitTestText(int x, int y)
		{
			return TextBounds.Contains(x, y);
		}

		/// <summary>
		/// Only clears the flag; nothing is repainted until the next draw sets it again.
		/// </summary>
		internal virtual void Invalidate()
		{
			drawn = false;
		}

		public bool IsHighlighted
		{
			get { return Diagram.HighlightedElement == Element; }
		}

		public bool IsSelected
		{
			get { return diagram.IsSelected(this); }
		}

		public bool IsShortcut
		{
			get { return Diagram.IsShortcut(this); }
		}

		/// <summary>
		/// Call after changing shape state so the diagram raises its change notification.
		/// </summary>
		protected void Modify()
		{
			Diagram.OnChanged();
		}

		protected virtual void OnRead(XmlNode node)
		{
		}

		internal void Read(Model model, XmlNode node)
		{
			// Expects the layout produced by Write: a node named Shape whose ElementId resolves in
			// the given model.
			if (node.Name != "Shape")
				throw new InvalidOperationException("Invalid node.");

			// XmlConvert.ToInt32 throws a FormatException for a non-integer id; an id missing from
			// the model throws InvalidOperationException.
			element = model.FindElement(XmlConvert.ToInt32(node.Attributes["ElementId"].Value));
			if (element == null)
				throw new InvalidOperationException("Cannot find shape.");

			// The element is resolved before OnRead runs, so subclasses can rely on Element while
			// reading their own data.
			OnRead(node);
		}

		public void Remove()
		{
			if (element != null)
				diagram.Remove(this);
		}

		internal ResizeHandle[] ResizeHandles
		{
			get { return resizeHandles; }
		}

		public void Select()
		{
			Diagram.SelectShape(this);
		}

		public virtual string Text
		{
			get { return Element.Name; }
		}

		protected virtual Rectangle TextBounds
		{
			get { return textBounds; }
			set { textBounds = value; }
		}

		protected virtual Rectangle TextEditBounds
		{
			get { return textEditBounds; }
			set { textEditBounds = value; }
		}

		public void Unselect()
		{
			Diagram.UnselectShape(this);
		}

		internal void Write(XmlWriter writer)
		{
			// ElementId and IsLink are written first, then the subclass output, all inside the
			// same Shape element that WriteEndElement closes.
			writer.WriteStartElement("Shape");
			writer.WriteAttributeString("ElementId", XmlConvert.ToString(Element.Id));
			// True when the runtime type is LinkShape or derives from it, written as the XML
			// boolean text.
			writer.WriteAttributeString("IsLink", XmlConvert.ToString(this is LinkShape));
			OnWrite(writer);
			writer.WriteEndElement();
		}

		// Nested types

		public sealed class LayoutComparer : IComparer<Shape>
		{
			/// <summary>
			/// Orders by the element's runtime type full name, then its ToString text, then its Id;
			/// two elements of the same type and text with Ids 3 and 7 sort 3 first. The string
			/// comparisons are culture-sensitive.
			/// </summary>
			public int Compare(Shape x, Shape y)
			{
				int result = x.Element.GetType().FullName.CompareTo(y.Element.GetType().FullName);
				if (result == 0)
					result = x.Element.ToString().CompareTo(y.Element.ToString());
				if (result == 0)
					result = x.Element.Id.CompareTo(y.Element.Id);
				return result;
			}
		}
	}
}
