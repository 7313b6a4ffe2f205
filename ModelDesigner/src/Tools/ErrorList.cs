using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GalraLio.Karvonite.Modeling;

namespace ModelDesigner.Tools
{
	/// <summary>
	/// Lists the errors, warnings and hints of the open model. Each level can be hidden with its
	/// toolbar button; the counts always cover all of the model's errors.
	/// </summary>
	public partial class ErrorList : IDETool
	{
		/// <summary>Creates a new instance of ErrorList.</summary>
		public ErrorList()
		{
			InitializeComponent();
			imageList1.Images.Add(Properties.Resources.ModelError);
			imageList1.Images.Add(Properties.Resources.ModelWarning);
			imageList1.Images.Add(Properties.Resources.ModelHint);
			if (!this.DesignMode)
			{
				IDE.ErrorList = this;
				IDE.ModelFileClosed += ModelFileClosedHandler;
				IDE.ModelFileOpened += ModelFileOpenedHandler;
			}
			Populate();
		}

		#region Fields

		/// <summary>Indices into imageList1, in the order the constructor adds the images.</summary>
		enum ImageIndex
		{
			Error = 0,
			Warning = 1,
			Hint = 2,
		}

		int errorCount;
		int hintCount;
		int warningCount;

		#endregion Fields

		#region Methods

		/// <summary>
		/// The element's name with its class or namespace: a class gives its full name and a
		/// member of a class its class's full name, a dot and its own name.
		/// </summary>
		internal static string GetFullName(ModelElement element)
		{
			ClassElement classElement = element as ClassElement;
			if (classElement != null)
				return classElement.FullName;
			classElement = element.Parent as ClassElement;
			if (classElement != null)
				return classElement.FullName + "." + element.Name;
			return string.IsNullOrEmpty(element.Name) ? element.Kind : element.Name;
		}

		/// <summary>
		/// Shows the element: on its namespace's class diagram when it has a shape there itself or
		/// through its parent (as a property inside a class), otherwise on the Model View.
		/// </summary>
		internal static void GoToElement(ModelElement element)
		{
			if (element == null)
				return;
			if ((element.ShapeType != null) ||
				((element.Parent != null) && (element.Parent.ShapeType != null)))
				IDE.DocumentManager.SelectOnDiagram(element);
			else if (IDE.ModelView.Select(element))
				IDE.Commands["View.ModelView"].Execute();
		}

		void ModelChangedHandler(object sender, EventArgs e)
		{
			Populate();
		}

		void ModelErrorHandler(object sender, ModelElementErrorEventArgs e)
		{
			Populate();
		}

		void ModelFileClosedHandler(object sender, EventArgs e)
		{
			Populate();
		}

		void ModelFileOpenedHandler(object sender, EventArgs e)
		{
			Populate();
			// The model raises ErrorAdded and ErrorRemoved after its element's error collection has
			// changed, so a rebuild on each event sees the current errors.
			IDE.Model.ErrorAdded += ModelErrorHandler;
			IDE.Model.ErrorRemoved += ModelErrorHandler;
			IDE.Model.Changed += ModelChangedHandler;
			IDE.Model.Refreshed += ModelChangedHandler;
			IDE.Model.Undone += ModelChangedHandler;
		}

		void OnUpdated()
		{
			tsbErrors.Text = string.Format("{0} Error{1}", errorCount, errorCount == 1 ? "" : "s");
			tsbWarnings.Text = string.Format("{0} Warning{1}", warningCount, warningCount == 1 ? "" : "s");
			tsbHints.Text = string.Format("{0} Hint{1}", hintCount, hintCount == 1 ? "" : "s");
			if (Updated != null)
				Updated(this, EventArgs.Empty);
		}

		/// <summary>
		/// Rebuilds the list from the model's errors, sorted by level and number, and recounts
		/// them. With no model the list is empty and all counts are 0.
		/// </summary>
		void Populate()
		{
			errorCount = 0;
			warningCount = 0;
			hintCount = 0;
			lvErrors.BeginUpdate();
			try
			{
				lvErrors.Items.Clear();
				if (IDE.Model != null)
				{
					List<ModelElementError> errors = new List<ModelElementError>(IDE.Model.Errors);
					errors.Sort();
					foreach (ModelElementError error in errors)
					{
						ImageIndex image;
						bool show;
						if (error.ErrorLevel == ErrorLevel.Hint)
						{
							hintCount++;
							image = ImageIndex.Hint;
							show = ShowHints;
						}
						else if (error.ErrorLevel == ErrorLevel.Warning)
						{
							warningCount++;
							image = ImageIndex.Warning;
							show = ShowWarnings;
						}
						else
						{
							errorCount++;
							image = ImageIndex.Error;
							show = ShowErrors;
						}
						if (show)
						{
							ModelElement element = IDE.Model.FindElement(error.ElementId);
							ListViewItem item = new ListViewItem(new string[] {
								"",
								error.Message,
								(element != null) ? GetFullName(element) : ""}, (int)image);
							item.Tag = error;
							lvErrors.Items.Add(item);
						}
					}
				}
			}
			finally
			{
				lvErrors.EndUpdate();
			}
			OnUpdated();
		}

		#endregion Methods

		#region Properties

		/// <summary>Number of errors (and fatal errors) in the model.</summary>
		public int ErrorCount
		{
			get { return errorCount; }
		}

		/// <summary>Number of hints in the model.</summary>
		public int HintCount
		{
			get { return hintCount; }
		}

		public bool ShowErrors
		{
			get { return tsbErrors.Checked; }
			set { tsbErrors.Checked = value; }
		}

		public bool ShowHints
		{
			get { return tsbHints.Checked; }
			set { tsbHints.Checked = value; }
		}

		public bool ShowWarnings
		{
			get { return tsbWarnings.Checked; }
			set { tsbWarnings.Checked = value; }
		}

		/// <summary>Raised each time the list and the counts have been rebuilt.</summary>
		public event EventHandler Updated;

		/// <summary>Number of warnings in the model.</summary>
		public int WarningCount
		{
			get { return warningCount; }
		}

		#endregion Properties

		#region Event Handlers

		void lvErrors_ItemActivate(object sender, EventArgs e)
		{
			if ((IDE.Model == null) || (lvErrors.SelectedItems.Count == 0))
				return;
			ModelElementError error = (ModelElementError)lvErrors.SelectedItems[0].Tag;
			GoToElement(IDE.Model.FindElement(error.ElementId));
		}

		void tsbFilter_CheckedChanged(object sender, EventArgs e)
		{
			Populate();
		}

		#endregion Event Handlers
	}
}
