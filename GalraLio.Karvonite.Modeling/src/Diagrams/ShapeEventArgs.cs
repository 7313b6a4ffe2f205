using System;

namespace GalraLio.Karvonite.Modeling.Diagrams {
  using BasicShapes;

  /// <summary>
  /// <para>Provides data for the <see cref="ShapeEventHandler"/> delegate.</para>
  /// </summary>
  public class ShapeEventArgs : EventArgs {
    /// <summary>
    /// Never null; the constructor rejects a null shape.
    /// </summary>
    private Shape shape;

    /// <summary>
    /// <para>Creates a new instance of this class.</para>
    /// </summary>
    /// <param name="shape">
    /// <para>The shape to provide to event handlers.</para>
    /// </param>
    public ShapeEventArgs(Shape shape) {
      if(shape == null)
        throw new ArgumentNullException("shape");
      this.shape = shape;
    }

    /// <summary>
    /// <para>Gets a value the indicates the shape associated 
    /// with this event;.</para>
    /// </summary>
    public Shape Shape {
      get {
        return shape;
      }
    }
  }
}
