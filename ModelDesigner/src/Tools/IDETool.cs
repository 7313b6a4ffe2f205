using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace ModelDesigner.Tools
{
	/// <summary>
	/// Base control of the tool windows. Like IDEDocument, the edit and file commands are
	/// implemented explicitly and forwarded to protected virtual Core hooks; by default delete,
	/// select all and print are disabled and do nothing.
	/// </summary>
	public class IDETool : UserControl, IFileCommands, IEditCommands
	{
		#region Designer

		private IContainer components;
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

			this.AutoScaleMode = AutoScaleMode.Font;
		}

		#endregion Designer

		#region Constructor

		public IDETool()
		{
			InitializeComponent();
		}

		#endregion Constructor

		#region Edit Commands

		bool IEditCommands.CanDelete
		{
			get { return CanDeleteCore; }
		}
		bool IEditCommands.CanSelectAll
		{
			get { return CanSelectAllCore; }
		}

		void IEditCommands.Delete() { DeleteCore(); }
		void IEditCommands.SelectAll() { SelectAllCore(); }

		protected virtual bool CanDeleteCore
		{
			get { return false; }
		}
		protected virtual bool CanSelectAllCore
		{
			get { return false; }
		}

		protected virtual void DeleteCore() { }
		protected virtual void SelectAllCore() { }

		#endregion Edit Commands

		#region File Commands

		bool IFileCommands.CanPrint
		{
			get { return CanPrintCore; }
		}

		PageSettings IFileCommands.PageSettings
		{
			get { return PageSettingsCore; }
		}
		void IFileCommands.Print() { PrintCore(); }

		protected virtual bool CanPrintCore
		{
			get { return false; }
		}

		/// <summary>
		/// Null means the tool supplies no page settings.
		/// </summary>
		protected virtual PageSettings PageSettingsCore
		{
			get { return null; }
		}
		protected virtual void PrintCore() { }

		#endregion File Commands
	}
}
