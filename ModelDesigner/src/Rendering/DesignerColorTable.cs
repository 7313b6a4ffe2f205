/*
 * DesignerColorTable supplies fixed colours to the professional tool strip renderer, overriding
 * the strip gradients, borders and separators. Menu strips reuse the tool strip panel gradient, so
 * the menu bar and the panel behind the tool strips show one continuous shade.
 */
using System.Windows.Forms;
using System.Drawing;

namespace ModelDesigner.Rendering
{
    internal sealed class DesignerColorTable : ProfessionalColorTable
    {
        /// <summary>
        /// Static fields initialise in textual order, so itemBorder is set before itemBackground
        /// reads it.
        /// </summary>
        static Color itemBorder = SystemColors.MenuHighlight;
        /// <summary>
        /// An alpha of 30 out of 255 gives a faint wash of the menu highlight colour.
        /// </summary>
        static Color itemBackground = Color.FromArgb(30, itemBorder);
        static Color itemBackgroundLight = SystemColors.InactiveCaptionText;

        /// <summary>
        /// Three stops, light to darker, used for the tool strip gradient below.
        /// </summary>
        static Color gradientBegin = Color.FromArgb(250, 249, 245);
        static Color gradientMiddle = Color.FromArgb(235, 231, 224);
        static Color gradientEnd = Color.FromArgb(192, 192, 168);
        
        /// <summary>
        /// Panel gradient, shared by menu strips through the overrides below.
        /// </summary>
        static Color panelGradientBegin = Color.FromArgb(229, 229, 215);
        static Color panelGradientEnd = Color.FromArgb(243, 242, 231);

        public override Color MenuStripGradientBegin
        {
            get { return this.ToolStripPanelGradientBegin; }
        }

        public override Color MenuStripGradientEnd
        {
            get { return this.ToolStripPanelGradientEnd; }
        }

        public override Color SeparatorDark
        {
            get { return Color.FromArgb(197, 194, 184); }
        }

        public override Color SeparatorLight
        {
            // A transparent light edge leaves only the dark line visible on separators.
            get { return Color.Transparent; }
        }

        /// <summary>
        /// Begin and end are equal, so the status strip is drawn as a solid colour.
        /// </summary>
        public override Color StatusStripGradientBegin
        {
            get { return Color.AliceBlue; }
        }

        public override Color StatusStripGradientEnd
        {
            get { return Color.AliceBlue; }
        }

        public override Color ToolStripBorder
        {
            get { return Color.FromArgb(163, 163, 124); }
        }

        public override Color ToolStripGradientBegin
        {
            get { return gradientBegin; }
        }

        public override Color ToolStripGradientEnd
        {
            get { return gradientEnd; }
        }

        public override Color ToolStripGradientMiddle
        {
            get { return gradientMiddle; }
        }

        public override Color ToolStripPanelGradientBegin
        {
            get { return panelGradientBegin; }
        }

        public override Color ToolStripPanelGradientEnd
        {
            get { return panelGradientEnd; }
        }
    }
}
