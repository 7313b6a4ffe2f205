/*
 * Holds one shared instance of each tool strip renderer, so every caller of these properties gets
 * the same renderer object instead of constructing its own. It also defines the toolbox renderer,
 * which paints its strip with a horizontal gradient. That renderer caches its gradient brush and
 * rebuilds it only when the strip's painted bounds change.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ModelDesigner.Rendering {
    internal static class Renderer {

        // Fields ======================================================

        private static ToolStripIDERenderer ideRenderer = 
            new ToolStripIDERenderer();
        private static ToolStripIDEToolRenderer ideToolRenderer = 
            new ToolStripIDEToolRenderer();
        private static ToolStripToolboxRenderer toolboxRenderer =
            new ToolStripToolboxRenderer();

        // Properties ==================================================

        internal static ToolStripIDERenderer IDERenderer {
            get { return ideRenderer; }
        }
        internal static ToolStripIDEToolRenderer IDEToolRenderer {
            get { return ideToolRenderer; }
        }
        internal static ToolStripToolboxRenderer ToolboxRenderer {
            get { return toolboxRenderer; }
        }

    }

    internal sealed class ToolStripToolboxRenderer : 
        ToolStripIDEToolRenderer {

        // Fields =======================================================

        private System.Drawing.Drawing2D.LinearGradientBrush backgroundBrush;
        private System.Drawing.Rectangle bounds;

        // Constructors =================================================

        internal ToolStripToolboxRenderer() : base() {
        }

        // Methods ======================================================

        private System.Drawing.Drawing2D.LinearGradientBrush 
            CreateBrush(Rectangle bounds) {
            return new System.Drawing.Drawing2D.LinearGradientBrush(
                bounds,
                ColorTable.ToolStripGradientBegin,
                ColorTable.ToolStripGradientMiddle,
                System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
        }

        protected override void OnRenderToolStripBackground(
            ToolStripRenderEventArgs e) {
            base.OnRenderToolStripBackground(e);

            // The brush's gradient is fixed to the rectangle it was made with, so a size change,
            // for example a strip widening from 100 to 120 pixels, forces a new brush; otherwise
            // the cached one is reused on every repaint.
            if (backgroundBrush == null || e.AffectedBounds != bounds) {
                // The old brush is disposed before it is replaced so its GDI+ resources are
                // released.
                if (backgroundBrush != null)
                    backgroundBrush.Dispose();
                backgroundBrush = CreateBrush(e.AffectedBounds);
                bounds = e.AffectedBounds;
            }

            // The fill covers the whole affected area after the base renderer has painted, so the
            // gradient is what remains visible there.
            e.Graphics.FillRectangle(backgroundBrush, e.AffectedBounds);
        }

    }

}
