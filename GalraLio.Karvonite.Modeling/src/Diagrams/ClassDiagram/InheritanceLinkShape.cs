/*
 * Draws and routes the line that links two nodes as an inheritance in a class diagram. One filled
 * arrow cap and one gray pen are built once and shared by every link. Draw scales the cap on each
 * call, attaches it to the pen and draws inside nested graphics containers between BeginDraw and
 * EndDraw. OnRoute tries a horizontal route first, then a path-finder route between vertically
 * facing middle points, then a direct route.
 */
#region Using Directives

using System.Drawing;
using System.Drawing.Drawing2D;
using GalraLio.Karvonite.Modeling.Diagrams.BasicShapes;

#endregion

namespace GalraLio.Karvonite.Modeling.Diagrams.ClassDiagram
{
    public sealed class InheritanceLinkShape : LinkShape
    {
        /// <summary>
        /// Builds the shared cap and pen once, so any change a draw makes to them is seen by every
        /// later draw of any link.
        /// </summary>
        static InheritanceLinkShape()
        {
            arrow = new AdjustableArrowCap(4, 4, true);
            arrow.MiddleInset = 0;
            pen = new Pen(Color.Gray, 1.1f);
        }

        internal InheritanceLinkShape(ClassDiagram diagram, InheritanceElement element)
            : base(diagram, element)
        {
        }

        internal override void Draw(Graphics graphics, float scale)
        {
            if (!CanDraw)
                return;

            BeginDraw(graphics, scale);

            GraphicsContainer outerContainer = graphics.BeginContainer();

            try
            {
                GraphicsContainer innerContainer = graphics.BeginContainer();

                try
                {
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;

                    // The shared cap is rescaled on every call and only then set as the pen's end
                    // cap.
                    ShapePaint.ScaleArrow(arrow, scale);

                    pen.CustomEndCap = arrow;

                    DrawLine(graphics, pen);
                }
                finally
                {
                    graphics.EndContainer(innerContainer);
                }
            }
            finally
            {
                // The finally blocks end the containers in reverse order and undo the smoothing
                // mode even if DrawLine throws; EndDraw always runs last.
                graphics.EndContainer(outerContainer);

                EndDraw(graphics);
            }
        }

        protected override void OnRoute()
        {
            Point[] points = RouteHorizontally();

            if (points == null)
            {
                Point source;
                Point target;

                Point[] sourcePoints = SourceNode.GetMiddlePoints();
                Point[] targetPoints = TargetNode.GetMiddlePoints();

                {
                    int sourceIndex;

                    // For source Top 200 and target Top 50, the source takes index 0 and the
                    // target index 2; otherwise the indices swap.
                    if (SourceNode.Top > TargetNode.Top)
                        sourceIndex = 0;
                    else
                        sourceIndex = 2;

                    int targetIndex;

                    if (sourceIndex == 0)
                        targetIndex = 2;
                    else
                        targetIndex = 0;

                    source = sourcePoints[sourceIndex];
                    target = targetPoints[targetIndex];
                }

                // We can't achieve a horizontal route
                // (in other words, we can't run from source
                // middleleft to target middleright, we need to
                // try source middletop and target middlebottom
                // or source middlebottom and target middletop
                // try to find a path first to test this
                points = this.Diagram.PathFinder.FindPath(this, source, target, false);
            }

            // A null result from the path finder falls back to a direct route.
            if (points == null)
            {
                points = RouteDirect(this);
            }

            SetPointsInternal(points);
        }

        private static AdjustableArrowCap arrow;
        private static Pen pen;
    }
}
