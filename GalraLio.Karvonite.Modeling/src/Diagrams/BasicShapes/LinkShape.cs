/*
 * Keeps a polyline of points that joins a source and a target NodeShape. It either routes the
 * polyline itself or keeps points that were set by hand. Routed links are rebuilt lazily in
 * BeginDraw: the route strategies are tried in a fixed order, and a loop is used when both ends
 * are the same node. Optimize then runs on every link, routed or not, trimming segments that pass
 * through the end nodes. Links with hand-set points are saved to XML and read back, and the node
 * move and resize callbacks nudge their end points. Invalidate marks the route stale until the
 * next draw.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace GalraLio.Karvonite.Modeling.Diagrams.BasicShapes
{
	/// <summary>
	/// Represents an abstract link (connector, edge) shape.
	/// </summary>
	public abstract class LinkShape : Shape
	{
		/// <summary>
		/// Cleared by Invalidate and set again in BeginDraw, so RouteUpdated is false between an
		/// invalidation and the next draw.
		/// </summary>
		private bool routeUpdated;

		/// <summary>
		/// A 10-pixel pen shared by all links and used only to widen segments for hit testing, so a
		/// point within about 5 pixels of a segment counts as a hit.
		/// </summary>
		private static Pen PathPen = new Pen(Color.Black, 10);

		/// <summary>
		/// Reused by every HitTest call and rebuilt from the current points each time; released in
		/// Dispose.
		/// </summary>
		private GraphicsPath hitTestPath = new GraphicsPath();

		/// <summary>
		/// SetPoints sets this to false and RerouteInternal sets it back to true. While it is
		/// false, the node change callbacks adjust the end points and OnWrite saves the points.
		/// </summary>
		private bool isRouted = true;

		private NodeShape sourceNode;

		private NodeShape targetNode;

		/// <summary>
		/// The link always holds at least two points, because SetPointsInternal rejects shorter
		/// arrays. Index 0 sits on the source node and the last index sits on the target node.
		/// </summary>
		private Point[] points = new Point[2] { Point.Empty, Point.Empty };

		/// <summary>
		/// Initializes a new instance of the LinkShape class.
		/// </summary>
		/// <param name="diagram"></param>
		/// <param name="relation"></param>
		protected LinkShape(Diagram diagram, IRelationship relation) : base(diagram, relation as ModelElement)
		{
			if (relation == null)
			{
				throw new ArgumentNullException("relation");
			}
			// Both ends are looked up as shapes already on the diagram, so node shapes must be
			// added before the links that join them. A lookup that finds nothing, or finds a shape
			// that is not a NodeShape, throws.
			sourceNode = diagram.FindShape((ModelElement)relation.Source) as NodeShape;
			if (sourceNode == null)
			{
				throw new InvalidOperationException("Source shape not found.");
			}
			targetNode = diagram.FindShape((ModelElement)relation.Target) as NodeShape;
			if (targetNode == null)
			{
				throw new InvalidOperationException("Target shape not found.");
			}
		}

		/// <summary>
		/// Aligns the points with the diagram grid.
		/// </summary>
		protected override void AlignToGrid()
		{
			// Every point is snapped to the grid, the ends included, and Modify is called once
			// after the loop.
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = Diagram.GetAlignedPoint(points[i]);
			}
			Modify();
		}

		/// <summary>
		/// Gets a value indicating whether the shape can be edited.
		/// </summary>
		/// <value></value>
		public override bool AllowEdit => false;

		/// <summary>
		/// Gets a value indicating whether the shape can be resized.
		/// </summary>
		/// <value></value>
		public override bool AllowResize => sourceNode != targetNode;

		protected override void BeginDraw(Graphics graphics, float scale)
		{
			if (IsRouted)
			{
				// Routing is deferred to drawing time. Optimize below runs for hand-placed links
				// too, so their stored points can be trimmed here.
				RerouteInternal();
			}
			routeUpdated = true;
			Optimize();
			base.BeginDraw(graphics, scale);
		}

		protected virtual bool CanDraw
		{
			get
			{
				// A straight two-point link between overlapping nodes would lie inside them, so it
				// is not drawn. Links with bends are still drawn.
				if (points.Length == 2)
				{
					return !sourceNode.Bounds.IntersectsWith(targetNode.Bounds);
				}
				return true;
			}
		}

		public void ChangeSource(NodeShape newSource)
		{
			if (newSource == null)
			{
				throw new ArgumentNullException("newSource");
			}
			// Passing the current node does nothing, which avoids a needless Modify. The points
			// are not rerouted here; a routed link takes up the new node at its next BeginDraw.
			if (newSource != sourceNode)
			{
				sourceNode = newSource;
				Modify();
			}
		}

		public void ChangeTarget(NodeShape newTarget)
		{
			if (newTarget == null)
			{
				throw new ArgumentNullException("newTarget");
			}
			if (newTarget != targetNode)
			{
				targetNode = newTarget;
				Modify();
			}
		}

		protected bool CloserFigures
		{
			get
			{
				// Each gap starts at int.MaxValue, so an axis on which the nodes overlap counts as
				// far apart. For example, source bottom 100 and target top 120 give dy = -20,
				// whose absolute value is 20; that is at most 30, so the result is true.
				int dy = int.MaxValue;
				int dx = int.MaxValue;
				if (SourceNode.IntersectsWith(TargetNode.Bounds))
				{
					return true;
				}
				if (SourceNode.Bottom <= TargetNode.Top)
				{
					dy = SourceNode.Bottom - TargetNode.Top;
				}
				else if (TargetNode.Bottom <= SourceNode.Top)
				{
					dy = TargetNode.Bottom - SourceNode.Top;
				}
				if (SourceNode.Right <= TargetNode.Left)
				{
					dx = SourceNode.Right - TargetNode.Left;
				}
				else if (TargetNode.Right <= SourceNode.Left)
				{
					dx = TargetNode.Right - SourceNode.Left;
				}
				dx = Math.Abs(dx);
				dy = Math.Abs(dy);
				// The result is true when either the vertical or the horizontal gap is at most 30.
				return dy <= 30 || !(dx > 30);
			}
		}

		public bool ConnectsWith(Shape shape)
		{
			return sourceNode == shape || targetNode == shape;
		}

		public override void Dispose()
		{
			base.Dispose();
			if (hitTestPath != null)
			{
				hitTestPath.Dispose();
			}
		}

		protected void DrawLine(Graphics graphics, Pen pen)
		{
			// The container confines the anti-aliasing change to this call, so the caller's
			// Graphics settings come back afterwards.
			GraphicsContainer container = graphics.BeginContainer();
			try
			{
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				graphics.DrawLines(pen, Points);
			}
			finally
			{
				graphics.EndContainer(container);
			}
		}

		/// <summary>
		/// This is recomputed on each call because Optimize and SetPointsInternal replace the
		/// points array.
		/// </summary>
		public int EndIndex => points.Length - 1;

		public Point EndPoint
		{
			get
			{
				return points[EndIndex];
			}
			set
			{
				// The new value is passed through ShapeMath.GetAttachablePoint with the target
				// node before it is stored.
				points[EndIndex] = ShapeMath.GetAttachablePoint(value, targetNode);
				Modify();
			}
		}

		public override void EnsureVisible(ModelElement element)
		{
			// The source node is brought into view whatever element is passed.
			SourceNode.EnsureVisible();
		}

		private static Point GetAbsolutePoint(Point pt, NodeShape shape)
		{
			// For example, a point (5,10) on a node whose top-left corner is (100,200) gives
			// (105,210). GetRelativePoint is the inverse.
			return new Point(pt.X + shape.Left, pt.Y + shape.Top);
		}

		private static Point GetRelativePoint(Point pt, NodeShape shape)
		{
			return new Point(pt.X - shape.Left, pt.Y - shape.Top);
		}

		/// <summary>
		/// Gets the resize handles for the shape.
		/// </summary>
		/// <returns></returns>
		internal override ResizeHandle[] GetResizeHandles()
		{
			// There is one handle per point, and the index given to handle i is the index of the
			// point it sits on.
			ResizeHandle[] handles = new ResizeHandle[points.Length];
			int i = 0;
			foreach (Point point in Points)
			{
				handles[i] = new ResizeHandle(this, point.X, point.Y, i, Cursors.SizeAll, visible: true);
				i++;
			}
			return handles;
		}

		protected Point GetSourceTextPos(Size textSize)
		{
			Point textPos;
			if (SourceNode != TargetNode)
			{
				// The label sits beside the first point, on the side away from the second point,
				// with a 5-pixel gap. For example, Points[0]=(100,50), Points[1]=(200,50) and a
				// 40x12 text give x=105 (0 is left of 1) and y=55 (50 is not greater than 50).
				int x = (Points[0].X >= Points[1].X) ? (Points[0].X - (textSize.Width + 5)) : (Points[0].X + 5);
				int y = (Points[0].Y > Points[1].Y) ? (Points[0].Y - (textSize.Height + 5)) : (Points[0].Y + 5);
				return new Point(x, y);
			}
			// For a self link the label is placed above the third point, so at least three points
			// are needed here.
			textPos = Points[2];
			textPos.Offset(0, -textSize.Height);
			return textPos;
		}

		protected Point GetTargetTextPos(Size textSize)
		{
			Point p = Point.Empty;
			if (SourceNode != TargetNode)
			{
				// Two candidate positions are computed on each axis, and the one away from the
				// previous point is chosen. For example, EndPoint (300,100), previous point
				// (200,100) and a 40x12 text give x1=249, so x=249, and y2=103, so y=103.
				int x1 = EndPoint.X - (textSize.Width + 11);
				int x2 = EndPoint.X + 7;
				int y1 = EndPoint.Y - (textSize.Height + 5) - 2;
				int y2 = EndPoint.Y + 3;
				p.X = ((EndPoint.X < Points[Points.Length - 2].X) ? x2 : x1);
				p.Y = ((EndPoint.Y > Points[Points.Length - 2].Y) ? y1 : y2);
				// If the chosen spot falls inside the source node, the label moves to the other
				// horizontal candidate.
				if (SourceNode.Bounds.Contains(p))
				{
					p.X = ((p.X == x1) ? x2 : x1);
				}
				return p;
			}
			p = EndPoint;
			p.Offset(0, -textSize.Height - 4);
			return p;
		}

		/// <summary>
		/// Twice the diagram grid; passed as the spacing to FindEmptyPoint and the ShapeMath
		/// connection helpers.
		/// </summary>
		protected virtual int GridSize => Diagrams.Diagram.GridSize * 2;

		protected virtual bool HasCustomEndCap => false;

		protected virtual bool HasCustomStartCap => false;

		internal override bool HitTest(int x, int y)
		{
			hitTestPath.Reset();
			hitTestPath.AddLines(points);
			// The text is tested before the line, so a hit on the label counts as a hit on the
			// link.
			if (HitTestText(x, y))
			{
				return true;
			}
			return hitTestPath.IsOutlineVisible(x, y, PathPen);
		}

		internal override bool HitTest(Rectangle rectangle)
		{
			// Rectangle selection never picks up links.
			return false;
		}

		internal bool HitTestVector(int pointIndex, int x, int y)
		{
			// pointIndex names the segment from pointIndex to pointIndex+1, so the last point
			// starts no segment.
			if (pointIndex >= EndIndex)
			{
				return false;
			}
			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddLine(Points[pointIndex], Points[pointIndex + 1]);
				return path.IsOutlineVisible(x, y, PathPen);
			}
		}

		internal override bool IntersectsWith(Rectangle bounds)
		{
			Point p;
			// Each segment is tested in turn, and the first hit ends the search.
			for (int i = StartIndex; i < EndIndex; i++)
			{
				if (Geometry.GetIntersectionPoint(points[i], points[i + 1], points[0], bounds, out p))
				{
					return true;
				}
			}
			return false;
		}

		internal override void Invalidate()
		{
			// The route stays marked as stale until the next BeginDraw.
			routeUpdated = false;
			base.Invalidate();
		}

		internal override bool IsMergable => false;

		/// <summary>
		/// Gets a value indicating whether the link shape is routed or not.
		/// </summary>
		public bool IsRouted => isRouted;

		/// <summary>
		/// Offsets this instance by the specified amount.
		/// </summary>
		/// <param name="deltaX"></param>
		/// <param name="deltaY"></param>
		public override void Offset(int deltaX, int deltaY)
		{
			// Both ends are included, and OffsetPoint calls Modify once for each point.
			Offset(deltaX, deltaY, StartIndex, EndIndex);
		}

		public void Offset(int deltaX, int deltaY, int startIndex, int endIndex)
		{
			for (int i = startIndex; i <= endIndex; i++)
			{
				OffsetPoint(i, deltaX, deltaY);
			}
		}

		private void OffsetInnerPoints(int deltaX, int deltaY)
		{
			// Only the inner bends move; a two-point link has none.
			if (points.Length > 2)
			{
				Offset(deltaX, deltaY, StartIndex + 1, EndIndex - 1);
			}
		}

		private void OffsetPoint(int index, int deltaX, int deltaY)
		{
			points[index].Offset(deltaX, deltaY);
			// Points are clamped to the diagram margin. For example, with Margin 10, the point
			// (12,30) offset by (-5,0) becomes (7,30) and is then clamped to (10,30).
			if (points[index].X < Diagram.Margin)
			{
				points[index].X = Diagram.Margin;
			}
			if (points[index].Y < Diagram.Margin)
			{
				points[index].Y = Diagram.Margin;
			}
			Modify();
		}

		internal void OnNodeShapeCollapse(NodeShape shape)
		{
		}

		internal void OnNodeShapeExpand(NodeShape shape)
		{
		}

		internal void OnNodeShapeHeightChange(NodeShape shape, int newHeight)
		{
			// Only links with hand-set points are adjusted, because routed links are recomputed at
			// draw. For example, a node with top 100 and height 50 has an end at Y 150 on its
			// bottom edge; a new height of 80 moves that end to Y 180 before grid alignment.
			if (ConnectsWith(shape) && !IsRouted)
			{
				int index = (shape == sourceNode) ? 0 : EndIndex;
				Point point = points[index];
				if (point.Y == shape.Bottom)
				{
					point.Y = shape.Top + newHeight;
				}
				else if (point.Y > shape.Top + newHeight)
				{
					point.Y = shape.Top + newHeight;
				}
				points[index] = Diagrams.Diagram.GetAlignedPoint(point);
			}
		}

		internal void OnNodeShapeLeftChange(NodeShape shape, int oldLeft, int newLeft)
		{
			if (ConnectsWith(shape) && !IsRouted)
			{
				int index = (shape == SourceNode) ? StartIndex : EndIndex;
				NodeShape otherNode = (shape == SourceNode) ? TargetNode : SourceNode;
				int deltaX = newLeft - oldLeft;
				// When both nodes are selected they move together, so the whole link is shifted.
				// Only the source's callback does this, so the shift is not applied twice.
				if (shape.IsSelected && otherNode.IsSelected)
				{
					if (shape == SourceNode)
					{
						Offset(deltaX, 0);
					}
					return;
				}
				Point aPoint = Points[index];
				// An end lying on the node's left or right edge moves with the node. An end
				// outside the new span is pulled one grid step inside. For example, with newLeft
				// 200 and grid 10, X 190 becomes 210.
				if (aPoint.X == shape.Left || aPoint.X == shape.Right)
				{
					aPoint.X += deltaX;
				}
				else if (aPoint.X <= newLeft)
				{
					aPoint.X = newLeft + Diagrams.Diagram.GridSize;
				}
				else if (aPoint.X >= newLeft + shape.Width)
				{
					aPoint.X = newLeft + shape.Width - Diagrams.Diagram.GridSize;
				}
				points[index] = aPoint;
			}
		}

		internal void OnNodeShapeTopChange(NodeShape shape, int oldTop, int newTop)
		{
			if (ConnectsWith(shape) && !IsRouted)
			{
				int index = (shape == SourceNode) ? StartIndex : EndIndex;
				NodeShape otherNode = (shape == SourceNode) ? TargetNode : SourceNode;
				int deltaY = newTop - oldTop;
				// Mirrors OnNodeShapeLeftChange on the vertical axis.
				if (shape.IsSelected && otherNode.IsSelected)
				{
					if (shape == SourceNode)
					{
						Offset(0, deltaY);
					}
					return;
				}
				Point aPoint = Points[index];
				if (aPoint.Y == shape.Top || aPoint.Y == shape.Bottom)
				{
					aPoint.Y += deltaY;
				}
				else if (aPoint.Y <= newTop)
				{
					aPoint.Y = newTop + Diagrams.Diagram.GridSize;
				}
				else if (aPoint.Y >= newTop + shape.Height)
				{
					aPoint.Y = newTop + shape.Height - Diagrams.Diagram.GridSize;
				}
				points[index] = aPoint;
			}
		}

		internal void OnNodeShapeWidthChange(NodeShape shape, int newWidth)
		{
			if (ConnectsWith(shape) && !IsRouted)
			{
				int index = (shape == sourceNode) ? 0 : EndIndex;
				Point point = points[index];
				// Mirrors OnNodeShapeHeightChange for the right edge.
				if (point.X == shape.Right)
				{
					point.X = shape.Left + newWidth;
				}
				else if (point.X > shape.Left + newWidth)
				{
					point.X = shape.Left + newWidth;
				}
				points[index] = Diagrams.Diagram.GetAlignedPoint(point);
			}
		}

		protected override void OnRead(XmlNode node)
		{
			// Points are read only for links that are not routed, in the "x,y;x,y" format written
			// by OnWrite; for example, "10,20;30,40" gives two points. SetPoints then clears
			// isRouted and snaps the ends.
			bool route = XmlConvert.ToBoolean(node.Attributes["IsRouted"].Value);
			if (!route)
			{
				string pointStr = node.Attributes["Points"].Value;
				string[] pointsArray = pointStr.Split(new char[1] { ';' });
				Point[] link = new Point[pointsArray.Length];
				for (int i = 0; i < pointsArray.Length; i++)
				{
					string strPoint = pointsArray[i];
					string[] strXY = strPoint.Split(new char[1] { ',' });
					link[i] = new Point(Convert.ToInt32(strXY[0]), Convert.ToInt32(strXY[1]));
				}
				SetPoints(link);
			}
		}

		/// <summary>
		/// Builds the shortest graphical path between the source shape and the target shape.
		/// </summary>
		protected virtual void OnRoute()
		{
			// The strategies are tried in order until one returns a path. RouteDirect always
			// returns a new two-point array, so SetPointsInternal never receives null here.
			Point[] route = RouteHorizontally();
			if (route == null)
			{
				route = RouteVertically();
			}
			if (route == null)
			{
				route = Route90();
			}
			if (route == null)
			{
				route = RouteUsingVerticalSides();
			}
			if (route == null)
			{
				route = RouteDirect(this);
			}
			SetPointsInternal(route);
		}

		/// <summary>
		/// Performs an action after the figure has been saved to the specified node.
		/// </summary>
		/// <param name="writer"></param>
		protected override void OnWrite(XmlWriter writer)
		{
			writer.WriteAttributeString("IsRouted", XmlConvert.ToString(IsRouted));
			if (!isRouted)
			{
				string[] pointsArray = new string[Points.Length];
				for (int i = 0; i < pointsArray.Length; i++)
				{
					pointsArray[i] = $"{Points[i].X},{Points[i].Y}";
				}
				writer.WriteAttributeString("Points", string.Join(";", pointsArray));
			}
		}

		/// <summary>
		/// The backward loop finds the segment nearest the end that crosses the source bounds,
		/// moves its first point onto the source, and drops every earlier point. j counts the kept
		/// points; for example, with 5 points, a hit at i=4 keeps points 3 and 4. The forward loop
		/// does the same for the target.
		/// </summary>
		private void Optimize()
		{
			int j = 1;
			Point intersection;
			for (int i = EndIndex; i > StartIndex; i--)
			{
				j++;
				if (Geometry.GetIntersectionPoint(points[i], points[i - 1], points[EndIndex], SourceNode.Bounds, out intersection))
				{
					points[i - 1] = ShapeMath.GetAttachablePoint(intersection, SourceNode.Bounds);
					Point[] trimmedPoints = new Point[j];
					Array.Copy(points, i - 1, trimmedPoints, 0, j);
					points = trimmedPoints;
					break;
				}
			}
			j = 1;
			for (int i = StartIndex; i < EndIndex; i++)
			{
				j++;
				if (Geometry.GetIntersectionPoint(points[i], points[i + 1], points[0], TargetNode.Bounds, out intersection))
				{
					points[i + 1] = ShapeMath.GetAttachablePoint(intersection, TargetNode.Bounds);
					Point[] trimmedPoints = new Point[j];
					Array.Copy(points, 0, trimmedPoints, 0, j);
					points = trimmedPoints;
					break;
				}
			}
			int index = StartIndex;
			// The end segments are then snapped again in case they still cross their own node, and
			// finally repeated and needless points are removed.
			if (Geometry.GetIntersectionPoint(points[index], points[index + 1], points[index + 1], SourceNode.Bounds, out intersection))
			{
				points[index] = ShapeMath.GetAttachablePoint(intersection, SourceNode.Bounds);
			}
			index = EndIndex;
			if (Geometry.GetIntersectionPoint(points[index], points[index - 1], points[index - 1], TargetNode.Bounds, out intersection))
			{
				points[index] = ShapeMath.GetAttachablePoint(intersection, TargetNode.Bounds);
			}
			points = ShapeMath.RemoveDuplicatedPoints(points);
			points = ShapeMath.RemoveObsoletePoints(points);
		}

		/// <summary>
		/// Optimizes the size of the shape.
		/// </summary>
		public override void OptimizeSize()
		{
		}

		public Point[] Points => points;

		/// <summary>
		/// Update the points for this shape.
		/// </summary>
		public void Reroute()
		{
			// The finally block makes sure EndUpdate runs even if routing throws.
			Diagram.BeginUpdate();
			try
			{
				RerouteInternal();
			}
			finally
			{
				Diagram.EndUpdate();
			}
		}

		private void RerouteInternal()
		{
			if (SourceNode == TargetNode)
			{
				RouteSelf();
			}
			else
			{
				OnRoute();
			}
			// This runs on every call, so calling Reroute on a link with hand-set points turns it
			// back into a routed link.
			isRouted = true;
		}

		protected Point[] Route90()
		{
			SourceNode.GetMiddlePoints();
			Point[] targetPoints = TargetNode.GetMiddlePoints();
			// The source side is 1 when the source's left lies left of the target's first middle
			// point, otherwise 3. The target side is 0 when the source top is above the target
			// bottom, otherwise 2. FindPath may still return null.
			int sourceSide = (SourceNode.Left < targetPoints[0].X) ? 1 : 3;
			int targetSide = (SourceNode.Top < TargetNode.Bottom) ? 0 : 2;
			Point point1 = SourceNode.FindEmptyPoint(sourceSide, (targetSide == 0) ? 1 : (-1), GridSize);
			Point point2 = TargetNode.FindEmptyPoint(targetSide, (targetSide == 0 && sourceSide == 1) ? (-1) : 1, GridSize);
			return Diagram.PathFinder.FindPath(this, point1, point2);
		}

		internal static Point[] RouteDirect(LinkShape link)
		{
			return RouteDirect(link.SourceNode, link.TargetNode);
		}

		internal static Point[] RouteDirect(NodeShape sourceNode, NodeShape targetNode)
		{
			Point[] sourcePoints = sourceNode.GetMiddlePoints();
			Point[] targetPoints = targetNode.GetMiddlePoints();
			Point[] nearest = new Point[2];
			double minimum = double.MaxValue;
			// The closest pair of middle points is chosen by distance. The strict comparison keeps
			// the first pair when distances tie.
			for (int i = 0; i < sourcePoints.Length; i++)
			{
				for (int j = 0; j < targetPoints.Length; j++)
				{
					double distance = Geometry.MeasureDistance(sourcePoints[i], targetPoints[j]);
					if (distance < minimum)
					{
						nearest[0] = sourcePoints[i];
						nearest[1] = targetPoints[j];
						minimum = distance;
					}
				}
			}
			Point p1 = nearest[0];
			Point p2 = nearest[1];
			int left = p1.X;
			int top = p1.Y;
			// The start point is moved to line up with p2. For example, a source spanning X 0..100
			// and Y 0..50, with p1 (50,50) and p2 (60,200), gives the start (60,50), a vertical
			// segment.
			if (p2.X >= sourceNode.Left && p2.X <= sourceNode.Right)
			{
				left = p2.X;
				if (p1.Y > sourceNode.Top && p1.Y < sourceNode.Bottom)
				{
					top = ((sourceNode.Bottom >= targetNode.Top) ? sourceNode.Top : sourceNode.Bottom);
				}
			}
			else if (p2.Y >= sourceNode.Top && p2.Y < sourceNode.Bottom)
			{
				top = p2.Y;
				if (p1.X > sourceNode.Left && p1.X < sourceNode.Right)
				{
					left = ((sourceNode.Right >= targetNode.Left) ? sourceNode.Left : sourceNode.Right);
				}
			}
			p1 = new Point(left, top);
			p2 = nearest[1];
			return new Point[2] { p1, p2 };
		}

		protected Point[] RouteUsingVerticalSides()
		{
			Point[] result;
			// Side 3 is tried on both nodes first, then side 1 if no path is found. The direction
			// passed is 1 or -1, depending on which node is higher.
			Point p1 = SourceNode.FindEmptyPoint(3, (SourceNode.Top < TargetNode.Top) ? 1 : (-1), GridSize);
			Point p2 = TargetNode.FindEmptyPoint(3, (TargetNode.Top < SourceNode.Top) ? 1 : (-1), GridSize);
			result = Diagram.PathFinder.FindPath(this, p1, p2);
			if (result == null)
			{
				p1 = SourceNode.FindEmptyPoint(1, (SourceNode.Top < TargetNode.Top) ? 1 : (-1), GridSize);
				p2 = TargetNode.FindEmptyPoint(1, (TargetNode.Top < SourceNode.Top) ? 1 : (-1), GridSize);
				result = Diagram.PathFinder.FindPath(this, p1, p2);
			}
			return result;
		}

		protected Point[] RouteHorizontally()
		{
			// The helper returns null when no horizontal connection fits, and the caller then
			// falls through to the next strategy.
			Point[] ends = ShapeMath.GetHorizontalConnection(this, GridSize);
			if (ends != null)
			{
				return Diagram.PathFinder.FindPath(this, ends[0], ends[1], horizontal: false);
			}
			return null;
		}

		protected virtual void RouteSelf()
		{
			int left = sourceNode.Left;
			int top = sourceNode.Top;
			// The loop goes around the top-left corner. For example, with grid 10 and the node at
			// (100,100), the points are (120,100), (120,80), (80,80), (80,120) and (100,120); they
			// are stored without end snapping.
			int reach = Diagrams.Diagram.GridSize * 2;
			points = new Point[5];
			points[0] = new Point(left + reach, top);
			points[1] = new Point(left + reach, top - reach);
			points[2] = new Point(left - reach, top - reach);
			points[3] = new Point(left - reach, top + reach);
			points[4] = new Point(left, top + reach);
		}

		internal bool RouteUpdated => routeUpdated;

		protected Point[] RouteVertically()
		{
			Point[] ends = ShapeMath.GetVerticalConnection(this, GridSize);
			if (ends != null)
			{
				return Diagram.PathFinder.FindPath(this, ends[0], ends[1], horizontal: true);
			}
			return null;
		}

		internal void SetPoints(params Point[] points)
		{
			Diagram.BeginUpdate();
			try
			{
				SetPointsInternal(points);
				// Points given here are treated as hand-set, so BeginDraw stops rerouting this
				// link.
				isRouted = false;
				Modify();
			}
			finally
			{
				Diagram.EndUpdate();
			}
		}

		protected void SetPointsInternal(params Point[] newPoints)
		{
			if (newPoints == null)
			{
				throw new ArgumentNullException("newPoints");
			}
			if (newPoints.Length < 2)
			{
				throw new ArgumentException("A link must have at least two points.", "newPoints");
			}
			// The array is replaced before the loop so that EndIndex reflects the new length. The
			// ends are snapped onto their node bounds and the inner points are copied as they are.
			points = new Point[newPoints.Length];
			for (int i = 0; i < newPoints.Length; i++)
			{
				if (i == StartIndex)
				{
					points[i] = ShapeMath.GetAttachablePoint(newPoints[i], SourceNode.Bounds);
				}
				else if (i == EndIndex)
				{
					points[i] = ShapeMath.GetAttachablePoint(newPoints[i], TargetNode.Bounds);
				}
				else
				{
					points[i] = newPoints[i];
				}
			}
		}

		/// <summary>
		/// Gets the source node for this link.
		/// </summary>
		public NodeShape SourceNode => sourceNode;

		public int StartIndex => 0;

		public Point StartPoint
		{
			get
			{
				return points[0];
			}
			set
			{
				// The new value is passed through ShapeMath.GetAttachablePoint with the source
				// node, as EndPoint does with the target.
				points[0] = ShapeMath.GetAttachablePoint(value, sourceNode);
				Modify();
			}
		}

		/// <summary>
		/// Gets the target node for this link.
		/// </summary>
		public NodeShape TargetNode => targetNode;
	}
}
