using System.Drawing;
using System.Windows.Forms;

namespace GalraLio.Karvonite.Modeling.Diagrams.BasicShapes
{
	/// <summary>
	/// A small square centred on a point of a shape that the user drags to resize the shape or to
	/// move a link point. The directions tell NodeShape.Resize which edges follow the drag: -1 the
	/// left or top edge, 1 the right or bottom edge, 0 neither.
	/// </summary>
	internal sealed class ResizeHandle
	{
		private const int size = 6;

		private Rectangle bounds;
		private Cursor cursor;
		private int horizontalDirection;
		private int index;
		private Shape shape;
		private int verticalDirection;
		private bool visible;

		internal ResizeHandle(Shape shape, int x, int y, int index, Cursor cursor, bool visible)
			: this(shape, x, y, index, cursor, visible, 0, 0)
		{
		}

		internal ResizeHandle(Shape shape, int x, int y, int index, Cursor cursor, bool visible, int horizontalDirection, int verticalDirection)
		{
			this.shape = shape;
			this.bounds = new Rectangle(x - size / 2, y - size / 2, size, size);
			this.index = index;
			this.cursor = cursor;
			this.visible = visible;
			this.horizontalDirection = horizontalDirection;
			this.verticalDirection = verticalDirection;
		}

		internal Rectangle Bounds
		{
			get { return bounds; }
		}

		internal Cursor Cursor
		{
			get { return cursor; }
		}

		/// <summary>
		/// A handle made invisible cannot be dragged.
		/// </summary>
		internal bool Enabled
		{
			get { return visible; }
		}

		/// <summary>
		/// The bounds are widened by one pixel on each side, so the drawn frame counts as well.
		/// </summary>
		internal bool HitTest(int x, int y)
		{
			Rectangle hitBounds = bounds;
			hitBounds.Inflate(1, 1);
			return hitBounds.Contains(x, y);
		}

		internal int HorizontalDirection
		{
			get { return horizontalDirection; }
		}

		/// <summary>
		/// For a node shape, 0 to 7 clockwise from the top-left corner; for a link, the index of
		/// the point.
		/// </summary>
		internal int Index
		{
			get { return index; }
		}

		internal Shape Shape
		{
			get { return shape; }
		}

		internal int VerticalDirection
		{
			get { return verticalDirection; }
		}
	}
}
