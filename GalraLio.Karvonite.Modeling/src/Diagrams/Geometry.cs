using System;
using System.Drawing;

namespace GalraLio.Karvonite.Modeling.Diagrams {
  using BasicShapes;

  internal static class Geometry {

    /// <summary>
    /// Compares doubles within a tolerance; the two-argument form uses 0.00001.
    /// </summary>
    private static bool Equals(double a, double b, double limit) {
      return Math.Abs(a - b) < limit;
    }

    private static bool Equals(double a, double b) {
      return Equals(a, b, 0.00001);
    }

    /// <summary>
    /// <para>Gets the actual intersection point of the specified links, if any.</para>
    /// </summary>
    /// <param name="line1">
    /// <para>One link to check.</para>
    /// </param>
    /// <param name="line2">
    /// <para>Another link to check.</para>
    /// </param>
    /// <param name="point">
    /// <para>When this method returns, contains the calculated intersection point 
    /// of the specified links, if any.</para>
    /// </param>
    internal static int GetIntersectionPoint(LinkShape line1, LinkShape line2,
      out Point point) {

      if(line1 == null)
        throw new ArgumentNullException("line1");
      if(line2 == null)
        throw new ArgumentNullException("line2");
      return GetIntersectionPoint(line1.StartPoint, line1.EndPoint, line2.StartPoint, line2.EndPoint, out point);
    }

    /// <summary>
    /// <para>Gets the intersection point of two segments.</para>
    /// </summary>
    /// <param name="a">
    /// <para>Starting point of the first segment.</para>
    /// </param>
    /// <param name="b">
    /// <para>Ending point of the first segment.</para>
    /// </param>
    /// <param name="c">
    /// <para>Starting point of the second segment.</para>
    /// </param>
    /// <param name="d">
    /// <para>Ending point of the second segment.</para>
    /// </param>
    internal static int GetIntersectionPoint(Point a, Point b, Point c, 
      Point d, out Point pt) {
      pt = Point.Empty;
      double x, y;
      double p1x = a.X;
      double p1y = a.Y;
      double p2x = b.X;
      double p2y = b.Y;
      double p3x = c.X;
      double p3y = c.Y;
      double p4x = d.X;
      double p4y = d.Y;
      // A vertical segment gets slope 1e10 in place of a division by zero.
      double m1 = Equals(p1x, p2x, 0.00001) ? 10000000000.0 : (p1y - p2y) / (p1x - p2x);
      double m2 = Equals(p3x, p4x, 0.00001) ? 10000000000.0 : (p3y - p4y) / (p3x - p4x);
      double b1 = p1y - m1 * p1x; // y-intercept of line segment
      double b2 = p3y - m2 * p3x; // y-intercept of line segment
      if(Equals(m1, m2)) {
        if(!Equals(b1, b2))
          return -1;
        double sx, ex;
        if(Equals(p1x, p2x)) {
          if(Math.Min(p1y, p2y) < Math.Max(p3y, p4y) && Math.Max(p1y, p2y) > Math.Min(p3y, p4y)) {
            // Dropping the smallest and largest of the four values leaves the overlap bounds; for
            // y values 0, 10, 4 and 20 this gives 4 + 10 = 14 and a midpoint of 7.
            sx = p1y + p2y + p3y + p4y - Min(p1y, p2y, p3y, p4y) - Max(p1y, p2y, p3y, p4y); // sum of the two middle values
            ex = sx / 2;
            x = (ex - b1) / m1;
          }
          else
            return -1;
        }
        else {
          if(Math.Min(p1x, p2x) < Math.Max(p3x, p4x) && Math.Max(p1x, p2x) > Math.Min(p3x, p4x)) {
            sx = p1x + p2x + p3x + p4x - Min(p1x, p2x, p3x, p4x) - Max(p1x, p2x, p3x, p4x); // sum of the two middle values
            x = sx / 2;
            ex = m1 * x + b1;
          }
          else
            return -1;
        }
        pt.X = Convert.ToInt32(x);
        pt.Y = Convert.ToInt32(ex);
        return -2;
      }
      else {
        if(Equals(m1, 10000000000.0)) { // first segment is vertical
          x = p1x;
          y = m2 * x + b2;
        }
        else if(Equals(m2, 10000000000.0)) { // second segment is vertical
          x = p3x;
          y = m1 * x + b1;
        }
        else {
          x = -(b1 - b2) / (m1 - m2);
          y = m1 * x + b1;
        }
      }
      pt.X = Convert.ToInt32(x);
      pt.Y = Convert.ToInt32(y);
      double distance1;
      // A distance of zero means the crossing lies within that segment; the test runs along y when
      // the segment is vertical.
      if(Equals(p1x, p2x)) {
        if(p1y < p2y) {
          distance1 = y < p1y ? MeasureDistance(x, y, p1x, p1y) :
            y > p2y ? MeasureDistance(x, y, p2x, p2y) : 0;
        }
        else {
          distance1 = y < p2y ? MeasureDistance(x, y, p2x, p2y) :
            y > p1y ? MeasureDistance(x, y, p1x, p1y) : 0;
        }
      }
      else if(p1x < p2x)
        distance1 = x < p1x ? MeasureDistance(x, y, p1x, p1y) : x > p2x ?
        MeasureDistance(x, y, p2x, p2y) : 0;
      else
        distance1 = x < p2x ? MeasureDistance(x, y, p2x, p2y) : x > p1x ?
          MeasureDistance(x, y, p1x, p1y) : 0;
      double distance2;
      if(Equals(p3x, p4x)) {
        if(p3y < p4y)
          distance2 = y < p3y ? MeasureDistance(x, y, p3x, p3y) :
            y > p4y ? MeasureDistance(x, y, p4x, p4y) : 0;
        else
          distance2 = y < p4y ? MeasureDistance(x, y, p4x, p4y) :
            y > p3y ? MeasureDistance(x, y, p3x, p3y) : 0;
      }
      else if(p3x < p4x)
        distance2 = x < p3x ? MeasureDistance(x, y, p3x, p3y) : x > p4x ?
          MeasureDistance(x, y, p4x, p4y) : 0;
      else
        distance2 = x < p4x ? MeasureDistance(x, y, p4x, p4y) : x > p3x ?
          MeasureDistance(x, y, p3x, p3y) : 0;
      // The check uses the unrounded x and y, while pt holds rounded coordinates.
      if(!Equals(distance1, 0.0, 0.00001) || !Equals(distance2, 0.0, 0.00001))
        return 0; // false
      return 1; // true
    }

    private static double Min(double a, double b, double c, double d) {
      return Math.Min(Math.Min(a, b), Math.Min(c, d));
    }

    private static double Max(double a, double b, double c, double d) {
      return Math.Max(Math.Max(a, b), Math.Max(c, d));
    }

    /// <summary>
    /// <para>Gets an intersection point between a segment and a rectangle,
    /// if one exists, using the given origin point to choose between the 
    /// horizontal and vertical edge intersections.</para>
    /// </summary>
    /// <param name="a">
    /// <para>The start of the line.</para>
    /// </param>
    /// <param name="b">
    /// <para>The end of the line.</para>
    /// </param>
    /// <param name="origin">
    /// <para>The point from which the closest intersection point will be calculated.</para>
    /// </param>
    /// <param name="bounds">
    /// <para>The rectangle to check.</para>
    /// </param>
    /// <param name="pt">
    /// <para>When this method returns true, contains the intersection point; otherwise set to 
    /// <see cref="Point.Empty"/>.</para>
    /// </param>
    /// <returns>
    /// <para>True, if an intersection was found, otherwise false.</para>
    /// </returns>
    internal static bool GetIntersectionPoint(Point a, Point b, Point origin,
      Rectangle bounds, out Point pt) {
      pt = Point.Empty;
      Point pt1 = Point.Empty;
      Point pt2 = Point.Empty;
      bool hit1 = false, hit2 = false;
      Vector[] vectors = new Vector[2];
      Vector v1 = new Vector(
        new Point(bounds.Left, bounds.Top),
        new Point(bounds.Right, bounds.Top)
      );
      Vector v2 = new Vector(
        new Point(bounds.Left, bounds.Bottom),
        new Point(bounds.Right, bounds.Bottom)
      );
      if(origin.Y > bounds.Bottom) {
        vectors[0] = v1;
        vectors[1] = v2;
      }
      else {
        vectors[0] = v2;
        vectors[1] = v1;
      }
      double distance;
      double minDistance = double.MaxValue;
      for(int i = 0; i < vectors.Length; i++) {
        if(GetIntersectionPoint(a, b, vectors[i].Start, vectors[i].End,
          out pt) == 1) {
          // pt1 keeps the last hit of the loop, not the nearest one; minDistance is not used
          // afterwards.
          pt1 = pt;
          hit1 = true;
          distance = MeasureDistance(origin, pt1);
          if(distance < minDistance)
            minDistance = distance;
        }
      }
      v1 = new Vector(
          new Point(bounds.Left, bounds.Top),
          new Point(bounds.Left, bounds.Bottom)
      );
      v2 = new Vector(
        new Point(bounds.Right, bounds.Top),
        new Point(bounds.Right, bounds.Bottom)
      );
      if(origin.X > bounds.Right) {
        vectors[0] = v1;
        vectors[1] = v2;
      }
      else {
        vectors[0] = v2;
        vectors[1] = v1;
      }
      minDistance = double.MaxValue;
      for(int i = 0; i < vectors.Length; i++) {
        if(GetIntersectionPoint(a, b, vectors[i].Start, vectors[i].End,
          out pt) == 1) {
          pt2 = pt;
          hit2 = true;
          distance = MeasureDistance(origin, pt2);
          if(distance < minDistance)
            minDistance = distance;
        }
      }
      if(hit1 && hit2) {
        double distance1 = MeasureDistance(origin, pt1);
        double distance2 = MeasureDistance(origin, pt2);
        pt = distance1 < distance2 ? pt1 : pt2;
        return true;
      }
      if(!hit1 && hit2) {
        pt = pt2;
        return true;
      }
      if(!hit2 && hit1) {
        pt = pt1;
        return true;
      }
      return false;
    }

    /// <summary>
    /// <para>Gets the measure, in degrees, of the angle defined by one line.</para>
    /// </summary>
    /// <param name="pt1">
    /// <para>The starting point of the line.</para>
    /// </param>
    /// <param name="pt2">
    /// <para>The ending point of the line.</para>
    /// </param>
    /// <returns>
    /// <para>The angle of the specified line.</para>
    /// </returns>
    internal static double GetLineAngle(Point pt1, Point pt2) {
      double angle;
      double m;
      double x1 = pt1.X;
      double x2 = pt2.X;
      double y1 = pt1.Y;
      double y2 = pt2.Y;
      if(x1 != x2) {
        m = (y2 - y1) / (x2 - x1);
        angle = Math.Atan(m);
        angle *= 180 / Math.PI;
      }
      else
        angle = 0;
      if(angle == 0) {
        if(x1 == x2) {
          if(y1 < y2)
            angle += 180;
        }
        else if(x1 < x2)
          angle += 90;
        else
          angle -= 90;
      }
      else {
        // Moves the atan result onto the vertical-based scale; the y direction then selects the
        // half.
        angle += angle < 0 ? 90 : -90;
        if(y1 < y2)
          angle += 180;
      }
      return angle;
    }

    /// <summary>
    /// <para>Gets the measure of the distance between two points on a plane.</para>
    /// </summary>
    /// <param name="x0">
    /// <para>The x coordinate of the starting point.</para>
    /// </param>
    /// <param name="y0">
    /// <para>The y coordinate of the starting point.</para>
    /// </param>
    /// <param name="x1">
    /// <para>The x coordinate of the ending point.</para>
    /// </param>
    /// <param name="y1">
    /// <para>The y coordinate of the ending point.</para>
    /// </param>
    /// <returns>
    /// <para>The measure of the distance between the specified points.</para>
    /// </returns>
    internal static double MeasureDistance(double x0, double y0, double x1, double y1) {
      double dx = x1 - x0;
      double dy = y1 - y0;
      return Math.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// <para>Gets the measure of the distance between two points on a plane.</para>
    /// </summary>
    /// <param name="pt1">
    /// <para>The starting point.</para>
    /// </param>
    /// <param name="pt2">
    /// <para>The ending point.</para>
    /// </param>
    /// <returns>
    /// <para>The measure of the distance between the specified points.</para>
    /// </returns>
    internal static double MeasureDistance(Point pt1, Point pt2) {
      return MeasureDistance(pt1.X, pt1.Y, pt2.X, pt2.Y);
    }
  }
}
