/*
 * Carries the rectangle, pen, brush and corner style used to draw an outline. Null pen and brush
 * become a gray pen and white brush. The bounds can be shifted in place or replaced.
 */
using System.Drawing;

namespace GalraLio.Karvonite.Modeling.Diagrams.BasicShapes {
  internal sealed class DragDescriptor {
    
    private Rectangle bounds;
    private Brush brush;
    private Pen pen;
    private bool roundedEdges;

    internal DragDescriptor(Rectangle bounds) 
      : this(bounds, false, null, null) {
    }

    internal DragDescriptor(Rectangle bounds, bool roundedEdges) 
      : this(bounds, roundedEdges, null, null) {
    }

    internal DragDescriptor(Rectangle bounds, bool roundedEdges,
      Pen pen, Brush brush) {

      this.bounds = bounds;
      this.roundedEdges = roundedEdges;
      if(pen == null)
        pen = Pens.Gray;
      if(brush == null)
        brush = Brushes.White;
      this.pen = pen;
      this.brush = brush;
    }

    internal Rectangle Bounds {
      get {
        return bounds;
      }
    }

    internal Brush Brush {
      get {
        return brush;
      }
    }

    /// <summary>
    /// Rectangle is a struct, so Offset must be called on the field itself; calling it on a copy
    /// from Bounds would change nothing stored.
    /// </summary>
    internal void Offset(int deltaX, int deltaY) {
      bounds.Offset(deltaX, deltaY);
    }

    internal Pen Pen {
      get {
        return pen;
      }
    }

    internal bool RoundedEdges {
      get {
        return roundedEdges;
      }
    }

    internal void SetBounds(Rectangle newBounds) {
      bounds = newBounds;
    }
  }
}
