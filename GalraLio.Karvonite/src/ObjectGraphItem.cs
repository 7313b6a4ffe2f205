/*
 * Pairs an object instance with its class element and a flag saying whether removing it should
 * propagate. All three values are fixed at construction.
 */
using GalraLio.Karvonite.Mapping;

namespace GalraLio.Karvonite
{
  internal sealed class ObjectGraphItem
  {
    ClassElement classElement;
    object instance;
    bool propagateRemove;

    internal ObjectGraphItem(object instance, ClassElement classElement, bool propagateRemove)
    {
      this.instance = instance;
      this.classElement = classElement;
      this.propagateRemove = propagateRemove;
    }

    internal ClassElement ClassElement
    {
      get { return classElement; }
    }

    internal object Instance
    {
      get { return instance; }
    }

    internal bool PropagateRemove
    {
      get { return propagateRemove; }
    }
  }
}
