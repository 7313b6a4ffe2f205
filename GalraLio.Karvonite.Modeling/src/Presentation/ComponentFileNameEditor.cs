using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GalraLio.Karvonite.Modeling.Presentation {
	/// <summary>
	/// Property grid editor for a path to a component (assembly) file: the dialog lists
	/// <c>.dll</c> and <c>.exe</c> files.
	/// </summary>
	public class ComponentFileNameEditor : FileNameEditor {
		protected override void InitializeDialog(OpenFileDialog openFileDialog) {
			base.InitializeDialog(openFileDialog);
			openFileDialog.DefaultExt = "dll";
			openFileDialog.Filter = "Component Files (*.exe;*.dll)|*.exe;*.dll";
			openFileDialog.Title = "Select Component";
		}
	}
}
