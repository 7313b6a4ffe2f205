using System.Windows.Forms;

namespace ModelDesigner.Tools
{
	/// <summary>
	/// A TreeView whose labels are edited only on request: LabelEdit stays off, so a click never
	/// starts an edit, and StartLabelEdit turns it on for one edit of the selected node.
	/// </summary>
	public class TreeViewEx : TreeView
	{
		/// <summary>
		/// Starts editing the selected node's label. Does nothing when no node is selected.
		/// </summary>
		public void StartLabelEdit()
		{
			if (SelectedNode == null)
				return;
			LabelEdit = true;
			SelectedNode.BeginEdit();
		}

		protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
		{
			// Label editing is switched off again, so the next click only selects.
			LabelEdit = false;
			base.OnAfterLabelEdit(e);
		}
	}
}
