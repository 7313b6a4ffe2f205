#region using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace GalraLio.Karvonite.Modeling.Diagrams.Presentation
{
    /// <summary>
    /// Shows the whole diagram of a <see cref="ModelingSurface"/> scaled to fit, with the part the
    /// surface shows marked. It follows the surface as it scrolls, zooms and changes; a click or a
    /// drag in it scrolls the surface there.
    /// </summary>
    public class DiagramOverview : UserControl
    {
        private static readonly Pen frameBorderPen = new Pen(Color.FromArgb(200, 40, 40, 160), 2f);
        private static readonly Brush frameBrush = new SolidBrush(Color.FromArgb(40, 70, 110, 220));

        private Size grabOffset;
        private bool grabbing;
        private ModelingSurface surface;

        public DiagramOverview()
        {
            this.SetStyle(ControlStyles.UserPaint
                          | ControlStyles.ResizeRedraw
                          | ControlStyles.AllPaintingInWmPaint
                          | ControlStyles.OptimizedDoubleBuffer, true);
        }

        #region Properties

        /// <summary>
        /// Gets or sets the surface whose diagram is shown; null shows nothing.
        /// </summary>
        [Browsable(false)]
        public ModelingSurface Surface
        {
            get { return surface; }

            set
            {
                if (value == surface)
                {
                    return;
                }

                if (surface != null)
                {
                    surface.Updated -= this.SurfaceChangedHandler;
                    surface.SelectionChanged -= this.SurfaceChangedHandler;
                    surface.Scroll -= this.SurfaceScrollHandler;
                    surface.MouseWheel -= this.SurfaceMouseWheelHandler;
                    surface.SizeChanged -= this.SurfaceChangedHandler;
                    surface.Disposed -= this.SurfaceDisposedHandler;
                }

                surface = value;
                this.grabbing = false;

                if (surface != null)
                {
                    surface.Updated += this.SurfaceChangedHandler;
                    surface.SelectionChanged += this.SurfaceChangedHandler;
                    surface.Scroll += this.SurfaceScrollHandler;
                    surface.MouseWheel += this.SurfaceMouseWheelHandler;
                    surface.SizeChanged += this.SurfaceChangedHandler;
                    surface.Disposed += this.SurfaceDisposedHandler;
                }

                this.Invalidate();
            }
        }

        #endregion

        #region Layout

        /// <summary>
        /// The surface's whole scroll extent in diagram units; it holds the diagram and at least
        /// one window of the surface.
        /// </summary>
        private SizeF GetExtent()
        {
            float zoomScale = surface.Diagram.ZoomScale;
            Size absoluteSize = surface.AbsoluteSize;
            float width = Math.Max(absoluteSize.Width, surface.ClientSize.Width) / zoomScale;
            float height = Math.Max(absoluteSize.Height, surface.ClientSize.Height) / zoomScale;
            return new SizeF(Math.Max(width, surface.Diagram.Width + Diagram.GridSize), Math.Max(height, surface.Diagram.Height + Diagram.GridSize));
        }

        /// <summary>
        /// Gets the scale from diagram units to this control and the offset that centres the
        /// scaled extent in it; false when there is nothing to show.
        /// </summary>
        private bool GetMapping(out float scale, out PointF offset)
        {
            scale = 0f;
            offset = PointF.Empty;

            if (surface == null || surface.Diagram == null || surface.IsDisposed)
            {
                return false;
            }

            SizeF extent = this.GetExtent();
            Size client = this.ClientSize;
            if (extent.Width <= 0 || extent.Height <= 0 || client.Width <= 2 || client.Height <= 2)
            {
                return false;
            }

            scale = Math.Min((client.Width - 2) / extent.Width, (client.Height - 2) / extent.Height);
            offset = new PointF((client.Width - extent.Width * scale) / 2, (client.Height - extent.Height * scale) / 2);
            return true;
        }

        /// <summary>
        /// The part of the diagram the surface shows, in diagram units. AutoScrollPosition is zero
        /// or negative, so its negation is the scrolled-off amount in zoomed pixels.
        /// </summary>
        private RectangleF GetVisibleBounds()
        {
            float zoomScale = surface.Diagram.ZoomScale;
            Point position = surface.AutoScrollPosition;
            return new RectangleF(
                -position.X / zoomScale,
                -position.Y / zoomScale,
                surface.ClientSize.Width / zoomScale,
                surface.ClientSize.Height / zoomScale);
        }

        private RectangleF ToClient(RectangleF bounds, float scale, PointF offset)
        {
            return new RectangleF(offset.X + bounds.X * scale, offset.Y + bounds.Y * scale, bounds.Width * scale, bounds.Height * scale);
        }

        #endregion

        #region Painting

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(this.BackColor);

            float scale;
            PointF offset;
            if (this.DesignMode || !this.GetMapping(out scale, out offset))
            {
                return;
            }

            SizeF extent = this.GetExtent();
            RectangleF page = this.ToClient(new RectangleF(PointF.Empty, extent), scale, offset);

            // The diagram is drawn on an image of the page first: drawing it scaled straight onto
            // the control lost all but a corner of it under Mono.
            using (Bitmap image = new Bitmap(Math.Max(1, (int)Math.Ceiling(page.Width)), Math.Max(1, (int)Math.Ceiling(page.Height))))
            {
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(Diagram.GridBackgroundColor);
                    Diagram diagram = surface.Diagram;
                    diagram.BeginDraw(graphics, scale, DrawMode.Export);
                    try
                    {
                        diagram.Draw();
                    }
                    finally
                    {
                        diagram.EndDraw();
                    }
                }

                e.Graphics.DrawImageUnscaled(image, (int)page.X, (int)page.Y);
            }

            e.Graphics.DrawRectangle(Pens.Gray, page.X, page.Y, page.Width, page.Height);

            RectangleF frame = this.ToClient(this.GetVisibleBounds(), scale, offset);
            frame.Intersect(page);
            if (frame.Width > 0 && frame.Height > 0)
            {
                e.Graphics.FillRectangle(frameBrush, frame);
                e.Graphics.DrawRectangle(frameBorderPen, frame.X, frame.Y, frame.Width, frame.Height);
            }
        }

        #endregion

        #region Scrolling the surface

        /// <summary>
        /// A press inside the marked part grabs it where it was pressed; a press elsewhere grabs it
        /// by its centre, so the surface jumps there.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            float scale;
            PointF offset;
            if (e.Button != MouseButtons.Left || !this.GetMapping(out scale, out offset))
            {
                return;
            }

            RectangleF frame = this.ToClient(this.GetVisibleBounds(), scale, offset);
            if (frame.Contains(e.X, e.Y))
            {
                this.grabOffset = new Size(Convert.ToInt32(e.X - frame.X), Convert.ToInt32(e.Y - frame.Y));
            }
            else
            {
                this.grabOffset = new Size(Convert.ToInt32(frame.Width / 2), Convert.ToInt32(frame.Height / 2));
            }

            this.grabbing = true;
            this.Capture = true;
            this.ScrollSurfaceTo(e.X, e.Y);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (this.grabbing && (e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                this.ScrollSurfaceTo(e.X, e.Y);
                return;
            }

            float scale;
            PointF offset;
            if (this.GetMapping(out scale, out offset) && this.ToClient(this.GetVisibleBounds(), scale, offset).Contains(e.X, e.Y))
            {
                this.Cursor = Cursors.SizeAll;
            }
            else
            {
                this.Cursor = Cursors.Default;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (e.Button == MouseButtons.Left)
            {
                this.grabbing = false;
                this.Capture = false;
            }
        }

        /// <summary>
        /// Places the marked part's top-left corner at the pointer less the grab offset, converted
        /// to zoomed surface pixels; the surface keeps the position within its scroll range.
        /// </summary>
        private void ScrollSurfaceTo(int x, int y)
        {
            float scale;
            PointF offset;
            if (!this.GetMapping(out scale, out offset))
            {
                return;
            }

            float zoomScale = surface.Diagram.ZoomScale;
            float left = (x - this.grabOffset.Width - offset.X) / scale * zoomScale;
            float top = (y - this.grabOffset.Height - offset.Y) / scale * zoomScale;
            surface.AutoScrollPosition = new Point(Math.Max(0, Convert.ToInt32(left)), Math.Max(0, Convert.ToInt32(top)));
            surface.Invalidate();
            this.Invalidate();
        }

        #endregion

        #region Surface event handlers

        private void SurfaceChangedHandler(object sender, EventArgs e)
        {
            this.Invalidate();
        }

        private void SurfaceDisposedHandler(object sender, EventArgs e)
        {
            this.Surface = null;
        }

        private void SurfaceMouseWheelHandler(object sender, MouseEventArgs e)
        {
            this.Invalidate();
        }

        private void SurfaceScrollHandler(object sender, ScrollEventArgs e)
        {
            this.Invalidate();
        }

        #endregion
    }
}
