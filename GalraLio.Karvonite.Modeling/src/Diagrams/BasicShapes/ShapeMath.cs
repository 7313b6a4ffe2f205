using System;
using System.Collections.Generic;
using System.Drawing;

namespace GalraLio.Karvonite.Modeling.Diagrams.BasicShapes
{
	/// <summary>
	/// Point and rectangle arithmetic used to attach and route links.
	/// </summary>
	internal static class ShapeMath
	{
		internal static Point GetAttachablePoint(Point point, NodeShape shape)
		{
			if (shape == null)
			{
				throw new ArgumentNullException("shape");
			}
			return GetAttachablePoint(point, shape.Bounds);
		}

		/// <summary>
		/// The point of the rectangle's border nearest to the given point: a point outside is
		/// clamped onto the border, a point inside is moved to its nearest side, and a point on the
		/// border is kept. Example: (50, 25) in (0, 0, 100, 40) gives (50, 40).
		/// </summary>
		internal static Point GetAttachablePoint(Point point, Rectangle bounds)
		{
			int x = Math.Min(Math.Max(point.X, bounds.Left), bounds.Right);
			int y = Math.Min(Math.Max(point.Y, bounds.Top), bounds.Bottom);
			if (x > bounds.Left && x < bounds.Right && y > bounds.Top && y < bounds.Bottom)
			{
				int left = x - bounds.Left;
				int right = bounds.Right - x;
				int top = y - bounds.Top;
				int bottom = bounds.Bottom - y;
				int minimum = Math.Min(Math.Min(left, right), Math.Min(top, bottom));
				if (minimum == left)
				{
					x = bounds.Left;
				}
				else if (minimum == right)
				{
					x = bounds.Right;
				}
				else if (minimum == top)
				{
					y = bounds.Top;
				}
				else
				{
					y = bounds.Bottom;
				}
			}
			return new Point(x, y);
		}

		/// <summary>
		/// Facing vertical sides for a link whose boxes stand side by side: at least gridSize apart
		/// horizontally and sharing at least gridSize vertically. Both points get the same grid
		/// aligned y in the middle of the shared run, so the link can run straight. Returns null
		/// when the boxes do not stand that way.
		/// </summary>
		internal static Point[] GetHorizontalConnection(LinkShape link, int gridSize)
		{
			Rectangle source = link.SourceNode.Bounds;
			Rectangle target = link.TargetNode.Bounds;
			int top = Math.Max(source.Top, target.Top);
			int bottom = Math.Min(source.Bottom, target.Bottom);
			if (bottom - top < gridSize)
			{
				return null;
			}
			int y = Diagram.GetAlignedCoordinate(top + (bottom - top) / 2);
			if (source.Right + gridSize <= target.Left)
			{
				return new Point[] { new Point(source.Right, y), new Point(target.Left, y) };
			}
			if (target.Right + gridSize <= source.Left)
			{
				return new Point[] { new Point(source.Left, y), new Point(target.Right, y) };
			}
			return null;
		}

		/// <summary>
		/// The middle points of the sides in the order top, right, bottom, left, so an index is a
		/// side number: 0 top, 1 right, 2 bottom, 3 left.
		/// </summary>
		internal static Point[] GetMiddlePoints(Rectangle bounds)
		{
			int x = bounds.Left + bounds.Width / 2;
			int y = bounds.Top + bounds.Height / 2;
			return new Point[]
			{
				new Point(x, bounds.Top),
				new Point(bounds.Right, y),
				new Point(x, bounds.Bottom),
				new Point(bounds.Left, y)
			};
		}

		/// <summary>
		/// Facing horizontal sides for a link whose boxes stand one above the other: at least
		/// gridSize apart vertically and sharing at least gridSize horizontally. Both points get
		/// the same grid aligned x in the middle of the shared run. Returns null when the boxes do
		/// not stand that way.
		/// </summary>
		internal static Point[] GetVerticalConnection(LinkShape link, int gridSize)
		{
			Rectangle source = link.SourceNode.Bounds;
			Rectangle target = link.TargetNode.Bounds;
			int left = Math.Max(source.Left, target.Left);
			int right = Math.Min(source.Right, target.Right);
			if (right - left < gridSize)
			{
				return null;
			}
			int x = Diagram.GetAlignedCoordinate(left + (right - left) / 2);
			if (source.Bottom + gridSize <= target.Top)
			{
				return new Point[] { new Point(x, source.Bottom), new Point(x, target.Top) };
			}
			if (target.Bottom + gridSize <= source.Top)
			{
				return new Point[] { new Point(x, source.Top), new Point(x, target.Bottom) };
			}
			return null;
		}

		/// <summary>
		/// Drops each point equal to the one before it. A line that would be left with fewer than
		/// two points is returned unchanged.
		/// </summary>
		internal static Point[] RemoveDuplicatedPoints(Point[] points)
		{
			List<Point> result = new List<Point>(points.Length);
			foreach (Point point in points)
			{
				if (result.Count == 0 || result[result.Count - 1] != point)
				{
					result.Add(point);
				}
			}
			if (result.Count < 2)
			{
				return points;
			}
			return result.ToArray();
		}

		/// <summary>
		/// Drops inner points that lie on one horizontal or vertical line with both neighbours, as
		/// they add no bend. The end points are always kept.
		/// </summary>
		internal static Point[] RemoveObsoletePoints(Point[] points)
		{
			List<Point> result = new List<Point>(points);
			int i = 1;
			while (i < result.Count - 1)
			{
				Point previous = result[i - 1];
				Point point = result[i];
				Point next = result[i + 1];
				if ((previous.X == point.X && point.X == next.X) || (previous.Y == point.Y && point.Y == next.Y))
				{
					result.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}
			return result.ToArray();
		}
	}
}
