namespace GalraLio.Karvonite.Modeling.Diagrams.Presentation
{
    /// <summary>
    /// The mouse gesture a <see cref="ModelingSurface"/> is in.
    /// </summary>
    public enum State
    {
        /// <summary>No gesture; the pointer only updates the cursor.</summary>
        Idle,
        /// <summary>A selection rectangle is being drawn.</summary>
        Selecting,
        /// <summary>Selected shapes, or an element onto a new parent, are being dragged.</summary>
        Dragging,
        /// <summary>A node shape is being resized by one of its handles.</summary>
        Resizing,
        /// <summary>A point of a link is being moved.</summary>
        ResizingLine
    }
}
