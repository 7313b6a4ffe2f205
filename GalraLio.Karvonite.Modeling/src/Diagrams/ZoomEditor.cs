/*
 * Property-grid drop-down editor that offers fixed zoom percentages and returns the chosen one as
 * an integer.
 */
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

		/// <summary>
		/// Kept in a field so the click handler can close the drop-down that EditValue opened.
		/// </summary>
		private IWindowsFormsEditorService service;

		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			
			ListBox listBox = new ListBox();

			listBox.BorderStyle = BorderStyle.None;
			listBox.Click += new EventHandler(ListBoxClick);

			listBox.Items.Add("400%");
			listBox.Items.Add("300%");
			listBox.Items.Add("200%");
			listBox.Items.Add("150%");
			listBox.Items.Add("125%");
			listBox.Items.Add("100%");
			listBox.Items.Add("75%");
			listBox.Items.Add("66%");
			listBox.Items.Add("50%");
			listBox.Items.Add("33%");
			listBox.Items.Add("25%");
			listBox.Items.Add("10%");

			// Preselects the entry matching the current value, e.g. 150 matches "150%"; a value
			// not in the list leaves nothing selected.
			listBox.SelectedIndex = listBox.Items.IndexOf(value.ToString() + "%");

			// Blocks until the drop-down closes, which any click on the list triggers.
			service.DropDownControl(listBox);

			if(listBox.SelectedIndex > -1)
			{
				String zoom = listBox.SelectedItem.ToString();
				// Strips the trailing percent sign, so "75%" yields 75.
				return Int32.Parse(zoom.Substring(0, zoom.Length - 1));
			}

			// With nothing selected, the original value is kept.
			return value;
		}

		private void ListBoxClick(object sender, EventArgs e)
		{
			service.CloseDropDown();
		}
	}
}
