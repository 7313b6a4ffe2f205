using System;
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
		/// Raised when an edit ends with a label, before AfterLabelEdit. A handler can veto the
		/// edit through Cancel, and then AfterLabelEdit is not raised, or change Label, and then
		/// AfterLabelEdit gets the changed label.
		/// </summary>
		public event EventHandler<ValidateLabelEditEventArgs> ValidateLabelEdit;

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
			if (e.Label != null)
			{
				ValidateLabelEditEventArgs validateArgs = new ValidateLabelEditEventArgs(e.Label);
				OnValidateLabelEdit(validateArgs);
				if (validateArgs.Cancel)
				{
					e.CancelEdit = true;
					return;
				}
				if (validateArgs.Label != e.Label)
				{
					// The Label of NodeLabelEditEventArgs is read-only, so the changed label goes out
					// in new arguments, and their CancelEdit is passed back.
					NodeLabelEditEventArgs changed = new NodeLabelEditEventArgs(e.Node, validateArgs.Label);
					base.OnAfterLabelEdit(changed);
					e.CancelEdit = changed.CancelEdit;
					return;
				}
			}
			base.OnAfterLabelEdit(e);
		}

		protected virtual void OnValidateLabelEdit(ValidateLabelEditEventArgs e)
		{
			if (ValidateLabelEdit != null)
				ValidateLabelEdit(this, e);
		}
	}
}
