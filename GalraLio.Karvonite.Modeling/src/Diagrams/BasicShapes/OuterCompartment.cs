/*
 * Holds a named compartment's bounds and expanded flag, which starts expanded. Toggle flips the
 * flag, and hit tests check the stored bounds.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace GalraLio.Karvonite.Modeling.Diagrams.BasicShapes {
  [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Outer")]
  internal sealed class OuterCompartment {

    private string name;
    private Rectangle bounds;
    /// <summary>
    /// Starts true, so a new compartment reports expanded until Collapse, Toggle or the setter
    /// changes it.
    /// </summary>
    private bool isExpanded = true;

    internal OuterCompartment(string name) {
      if(name == null)
        throw new ArgumentNullException("name");
      this.name = name;
    }

    internal Rectangle Bounds {
      get {
        return bounds;
      }
      set {
        bounds = value;
      }
    }

    internal void Collapse() {
      isExpanded = false;
    }

    internal void Expand() {
      isExpanded = true;
    }

    /// <summary>
    /// The whole stored Bounds counts as the symbol's area. With the default empty rectangle, no
    /// point hits.
    /// </summary>
    internal bool HitTestCollapseExpandSymbol(int x, int y) {
      return bounds.Contains(x, y);
    }

    internal bool IsExpanded {
      get {
        return isExpanded;
      }
      set {
        isExpanded = value;
      }
    }

    internal void Toggle() {
      if(IsExpanded)
        Collapse();
      else
        Expand();
    }

    #region Properties

    public string Name {
      get {
        return name;
      }
    }

    #endregion
  }
}
