/*
 * Two interfaces expose print, delete and select-all commands, each paired with a property saying
 * whether it is available.
 */
using System.Drawing.Printing;
using System.Windows.Forms;

namespace ModelDesigner {
	public interface IFileCommands {
		bool CanPrint { get;}
		PageSettings PageSettings { get;}
		void Print();
	}

	public interface IEditCommands {
		bool CanDelete { get;}
		bool CanSelectAll { get;}
		void Delete();
		void SelectAll();
	}

}
