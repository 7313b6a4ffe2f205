using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace GalraLio.Karvonite.Modeling.Diagrams
{
	internal sealed class ZoomEditor : UITypeEditor
	{
		public ZoomEditor()
		{
		}

		private IWindowsFormsEditorService service;

		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>
		/// Shows a drop-down list of fixed zoom levels and returns the chosen level as an integer
		/// percent, for example 150 for "150%".
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			
			ListBox lb = new ListBox();

			lb.BorderStyle = BorderStyle.None;
			lb.Click += new EventHandler(ListBoxClick);

			lb.Items.Add("400%");
			lb.Items.Add("300%");
			lb.Items.Add("200%");
			lb.Items.Add("150%");
			lb.Items.Add("125%");
			lb.Items.Add("100%");
			lb.Items.Add("75%");
			lb.Items.Add("66%");
			lb.Items.Add("50%");
			lb.Items.Add("33%");
			lb.Items.Add("25%");
			lb.Items.Add("10%");

			// A value that is not in the list gives IndexOf a result of -1, which leaves nothing
			// selected.
			lb.SelectedIndex = lb.Items.IndexOf(value.ToString() + "%");

			// Blocks until the drop-down closes; clicking an item closes it through ListBoxClick.
			service.DropDownControl(lb);

			if(lb.SelectedIndex > -1)
			{
				String zoom = lb.SelectedItem.ToString();
				return Int32.Parse(zoom.Substring(0, zoom.Length - 1));
			}

			// With no selection the incoming value is returned unchanged.
			return value;
		}

		private void ListBoxClick(object sender, EventArgs e)
		{
			service.CloseDropDown();
		}
	}
}
