using System;

namespace GalraLio.Karvonite
{
  /// <summary>
  /// Provides data for object events.
  /// </summary>
  public class ObjectEventArgs : EventArgs
  {
    /// <summary>
    /// Never null, because the constructor rejects null.
    /// </summary>
    object instance;

    /// <summary>
    /// Initializes a new instance of the <see cref='ObjectEventArgs'/> class.
    /// </summary>
    public ObjectEventArgs(object instance)
    {
      if (instance == null)
      {
        throw new ArgumentNullException("instance");
      }
      this.instance = instance;
    }

    /// <summary>
    /// Gets the instance associated to this event.
    /// </summary>
    public object Instance
    {
      get { return instance; }
    }
  }
}
