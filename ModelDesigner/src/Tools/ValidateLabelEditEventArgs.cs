/*
 * Cancelable event data carrying label text that handlers may read or replace; it starts out not
 * cancelled.
 */
using System.ComponentModel;

namespace ModelDesigner.Tools
{
	public class ValidateLabelEditEventArgs : CancelEventArgs
	{
		private string label;

		public ValidateLabelEditEventArgs(string label)
		{
			this.label = label;
			this.Cancel = false;
		}

		public string Label
		{
			get { return this.label; }
			set { this.label = value; }
		}
	}
}
