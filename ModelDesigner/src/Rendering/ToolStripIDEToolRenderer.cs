/*
 * The same renderer as ToolStripIDERenderer, but it draws tool strips with square edges instead of
 * rounded ones.
 */
using System.Windows.Forms;

namespace ModelDesigner.Rendering
{
	class ToolStripIDEToolRenderer : ToolStripIDERenderer
	{
		internal ToolStripIDEToolRenderer() : base()
		{
			this.RoundedEdges = false;
		}
	}
}
