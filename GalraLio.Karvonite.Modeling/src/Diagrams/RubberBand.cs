/*
 * Keeps an editable copy of a link's points while it is reshaped, and writes them back only when
 * Apply is called. Bend points can be inserted and interior points moved. Moving the point next to
 * either end recomputes that endpoint from the node's connection point and pulls it inward by the
 * grid size. Dispose releases the dashed gray pen.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GalraLio.Karvonite.Modeling.Diagrams {
  using BasicShapes;

  internal sealed class RubberBand : IDisposable {
    private LinkShape link;
    private Pen pen;
    private Point[] points;

    internal RubberBand(LinkShape link) {
      if(link == null)
        throw new ArgumentNullException("link");
      this.link = link;
      // The link's array is cloned so that edits stay off the link until Apply.
      points = link.Points.Clone() as Point[];
      pen = new Pen(Color.Gray);
      pen.DashStyle = DashStyle.Custom;
      // The dash pattern is 12 units drawn, then 4 units skipped, scaled by pen width.
      pen.DashPattern = new float[] { 12f, 4f };
    }

    internal int AddBendPoint(int x, int y) {
      int index = -1;
      // A point equal to an existing one returns -1 and leaves the list unchanged.
      foreach(Point point in points) {
        if(point.X == x && point.Y == y)
          return index;
      }
      Collection<Point> newPoints = new Collection<Point>();
      foreach(Point point in Points)
        newPoints.Add(point);
      // A straight link always gets the new point at index 1. Otherwise it goes after the first
      // segment whose hit test contains the point, so a hit on segment 2 gives index 3. With no
      // hit, -1 is returned and the array is rebuilt unchanged.
      if(points.Length == 2) {
        newPoints.Insert(1, new Point(x, y));
        index = 1;
      }
      else {
        for(int i = 0; i < newPoints.Count - 1; i++) {
          if(link.HitTestVector(i, x, y)) {
            index = i + 1;
            newPoints.Insert(index, new Point(x, y));
            break;
          }
        }
      }
      points = new Point[newPoints.Count];
      newPoints.CopyTo(points, 0);
      return index;
    }

    /// <summary>
    /// A point on the top or bottom edge at or past a side corner moves horizontally inward by
    /// GridSize, and a point on a side edge moves vertically. With grid 10, Left 100, Right 200 and
    /// Top 50, the point (200, 50) becomes (190, 50). It is then no longer on a side, so the second
    /// block leaves it.
    /// </summary>
    private Point AdjustEdgePoint(Point pt, NodeShape shape) {
      int offset = Diagram.GridSize;
      if(pt.Y == shape.Top || pt.Y == shape.Bottom) {
        if(pt.X >= shape.Right)
          pt.X -= offset;
        else if(pt.X <= shape.Left)
          pt.X += offset;
      }
      if(pt.X == shape.Left || pt.X == shape.Right) {
        if(pt.Y >= shape.Bottom)
          pt.Y -= offset;
        else if(pt.Y <= shape.Top)
          pt.Y += offset;
      }
      return pt;
    }

    internal void Apply() {
      link.SetPoints(points);
    }

    public void Dispose() {
      if(pen != null) {
        pen.Dispose();
        pen = null;
      }
    }

    #region Manipulation support

    /// <summary>
    /// Endpoints are never offset directly; only interior points move, and a zero delta does
    /// nothing. Moving index 1 recomputes the start, and moving the second-to-last index recomputes
    /// the end. With three points, both happen.
    /// </summary>
    internal void OffsetPoint(int index, int x, int y) {
      if(index < 0 || index > points.Length - 1)
        throw new ArgumentOutOfRangeException("index");
      if(x == 0 && y == 0)
        return;
      if(index > 0 && index < points.Length - 1)
        points[index] = new Point(points[index].X + x, points[index].Y + y);
      if(index == 1)
        UpdateStartPoint();
      if(index == points.Length - 2)
        UpdateEndPoint();
    }

    #endregion

    #region Properties

    public LinkShape Link {
      get {
        return link;
      }
    }

    internal Pen Pen {
      get {
        return pen;
      }
    }

    internal Point[] Points {
      get {
        return points;
      }
    }

    #endregion

    private void UpdateEndPoint() {
      // The connection point on the target node is taken toward the second-to-last point, so the
      // final segment meets the node edge.
      Point pt = link.TargetNode.GetConnectionPoint(points[points.Length - 2]);
      points[points.Length - 1] = AdjustEdgePoint(pt, link.TargetNode);
    }

    private void UpdateStartPoint() {
      Point pt = link.SourceNode.GetConnectionPoint(points[1]);
      points[0] = AdjustEdgePoint(pt, link.SourceNode);
    }
  }
}
