/*
 * Tool strip renderer built on the designer's colour table that paints a menu item's background
 * only when the item is enabled, so disabled items get none.
 */
using System.Windows.Forms;

namespace ModelDesigner.Rendering
{
	class ToolStripIDERenderer : ToolStripProfessionalRenderer
	{
		internal ToolStripIDERenderer() : base(new DesignerColorTable())
		{
		}


		protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
		{
			if (e.Item.Enabled)
				base.OnRenderMenuItemBackground(e);
		}
	}
}
