/*
 * Holds a segment's start and end points and reports whether it is axis-aligned.
 */
using System.Drawing;

namespace GalraLio.Karvonite.Modeling.Diagrams
{
    internal struct Vector
    {
        Point end;
        Point start;

        internal Vector(Point start, Point end)
        {
            this.start = start;
            this.end = end;
        }

        internal Point End { get { return end; } }

        /// <summary>
        /// A zero-length vector counts as both horizontal and vertical.
        /// </summary>
        internal bool IsHorizontal { get { return start.Y == end.Y; } }

        internal bool IsVertical { get { return start.X == end.X; } }

        internal Point Start { get { return start; } }
    }
}
