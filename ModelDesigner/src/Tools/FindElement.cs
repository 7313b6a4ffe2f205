using System;
using System.Windows.Forms;
using GalraLio.Karvonite.Modeling;

namespace ModelDesigner.Tools
{
	/// <summary>
	/// Finds the model's elements whose name contains the search text, ignoring case, and lists
	/// their kind and full name in model order. An empty search text lists nothing.
	/// </summary>
	public partial class FindElement : IDETool
	{
		/// <summary>Creates a new instance of FindElement.</summary>
		public FindElement()
		{
			InitializeComponent();
			if (!this.DesignMode)
			{
				IDE.ModelFileClosed += ModelFileClosedHandler;
				IDE.ModelFileOpened += ModelFileOpenedHandler;
			}
		}

		#region Methods

		void AddMatches(ModelElement element, string text)
		{
			if ((element.Name != null) && (element.Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0))
			{
				ListViewItem item = new ListViewItem(new string[] {element.Kind, ErrorList.GetFullName(element)});
				// The Id, not the element, is kept, so an element deleted since the search is
				// simply not found on double-click.
				item.Tag = element.Id;
				lvElements.Items.Add(item);
			}
			foreach (ModelElement child in element.Elements)
				AddMatches(child, text);
		}

		/// <summary>
		/// Puts the cursor in the search text with its text selected, so typing replaces it.
		/// </summary>
		internal void FocusSearchText()
		{
			tbSearch.Focus();
			tbSearch.SelectAll();
		}

		void ModelChangedHandler(object sender, EventArgs e)
		{
			Search();
		}

		void ModelFileClosedHandler(object sender, EventArgs e)
		{
			Search();
		}

		void ModelFileOpenedHandler(object sender, EventArgs e)
		{
			Search();
			IDE.Model.Changed += ModelChangedHandler;
			IDE.Model.Undone += ModelChangedHandler;
		}

		void Search()
		{
			lvElements.BeginUpdate();
			try
			{
				lvElements.Items.Clear();
				string text = tbSearch.Text.Trim();
				if ((IDE.Model != null) && (text.Length > 0))
					foreach (ModelElement element in IDE.Model.RootElements)
						AddMatches(element, text);
			}
			finally
			{
				lvElements.EndUpdate();
			}
		}

		#endregion Methods

		#region Event Handlers

		void lvElements_ItemActivate(object sender, EventArgs e)
		{
			if ((IDE.Model == null) || (lvElements.SelectedItems.Count == 0))
				return;
			ErrorList.GoToElement(IDE.Model.FindElement((int)lvElements.SelectedItems[0].Tag));
		}

		void tbSearch_TextChanged(object sender, EventArgs e)
		{
			Search();
		}

		#endregion Event Handlers
	}
}
