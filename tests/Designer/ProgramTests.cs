/*
 * Exercises the main window as a user would: tool windows docked at start, the environment saved
 * when the window closes and read back, File New, Save, Close and Recent Files, the Window menu
 * commands and the About box. Private handlers of the main form are invoked by name through the
 * fixture's Call, and modal boxes are answered through Modal. The tests change static IDE state,
 * so the environment test puts each option it touched back in a finally block.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GalraLio.Karvonite.Modeling;
using TD.SandDock;
using Xunit;

namespace ModelDesigner.Tests.Designer
{
	/// <summary>
	/// The main window's start and environment, the File menu, the Window menu and Help > About.
	/// </summary>
	[Collection("Designer")]
	public class ProgramTests
	{
		private readonly DesignerFixture ide;

		public ProgramTests(DesignerFixture ide)
		{
			this.ide = ide;
		}

		/// <summary>
		/// Sorted, so assertions do not depend on the order the model keeps its classes in.
		/// </summary>
		private string[] ClassNames()
		{
			return IDE.Model.GetElements(typeof(ClassElement)).Select(c => c.Name).OrderBy(n => n).ToArray();
		}

		/// <summary>File > Recent Files, as the menu lists them when the menu bar is activated.</summary>
		private ToolStripItem[] RecentFilesMenu()
		{
			// The Recent Files items are built when the File menu is prepared, so the handler runs
			// before reading them; tests call this again after each change to get fresh items.
			DesignerFixture.Call(ide.Form, "PrepareFileMenuHandler", null, EventArgs.Empty);
			return ide.Get<ToolStripMenuItem>("tsmiFileRecentFiles").DropDownItems.Cast<ToolStripItem>().ToArray();
		}

		[Fact]
		public void Start_DocksTheToolWindows_AndTheEnvironmentIsSavedOnClosingAndRestored()
		{
			DockableWindow errorList = ide.Get<DockableWindow>("dwErrorList");
			// All three tool windows start docked.
			Assert.True(ide.Get<DockableWindow>("dwPropertiesWindow").IsDocked && ide.Get<DockableWindow>("dwModelView").IsDocked && errorList.IsDocked);
			try
			{
				// Values other than the defaults for each setting, then the closing handler, which
				// saves them.
				ide.Form.Size = new Size(700, 500);
				IDE.ErrorList.ShowHints = false;
				IDE.PropertiesWindow.PropertySort = PropertySort.Alphabetical;
				errorList.Collapsed = true;
				IDE.RecentFiles.Clear();
				IDE.RecentFiles.Add("a.kvtmodel");
				IDE.RecentFiles.Add("b.kvtmodel");
				DesignerFixture.Call(ide.Form, "formIDE_FormClosing", ide.Form, new FormClosingEventArgs(CloseReason.UserClosing, false));

				// Different values again, so the restore below has something to change back.
				ide.Form.Size = new Size(600, 400);
				IDE.ErrorList.ShowHints = true;
				IDE.PropertiesWindow.PropertySort = PropertySort.Categorized;
				IDE.RecentFiles.Clear();
				DesignerFixture.Call(ide.Form, "RestoreEnvironmentSettings");

				Assert.Equal(new Size(700, 500), ide.Form.Size);
				Assert.False(IDE.ErrorList.ShowHints);
				Assert.Equal(PropertySort.Alphabetical, IDE.PropertiesWindow.PropertySort);
				Assert.True(errorList.Collapsed);
				// Recent files come back most recent first: b was added after a.
				Assert.Equal(new[] { "b.kvtmodel", "a.kvtmodel" }, IDE.RecentFiles.GetFileNames());
			}
			finally
			{
				// Removes the saved environment and resets each setting so other tests start from
				// defaults.
				DesignerFixture.DeleteEnvironment();
				IDE.ErrorList.ShowHints = true;
				IDE.PropertiesWindow.PropertySort = PropertySort.Categorized;
				IDE.RecentFiles.Clear();
				DesignerFixture.Call(ide.Form, "ResetWindowLayout");
			}
		}

		[Fact]
		public void New()
		{
			IDE.Close();
			// Idle lets the window update command states after the close, so tsmiModel shows as
			// unavailable.
			ide.Idle();
			Assert.False(ide.Get<ToolStripItem>("tsmiModel").Available);
			ide.Click("tsbFileNew");
			Assert.NotNull(IDE.Model);
			Assert.False(IDE.Model.Modified);
			Assert.True(ide.Get<ToolStripItem>("tsmiModel").Available);
			// The tree's first root carries the model in its Tag.
			Assert.Same(IDE.Model, DesignerFixture.Get<TreeView>(IDE.ModelView, "tvModelView").Nodes[0].Tag);
		}

		[Fact]
		public void SaveThenOpenFromTheFirstArgument_WithItsDiagrams()
		{
			NamespaceElement ns = ide.NewModel("Vehicle");
			// A class diagram is left open so reopening can show it is restored.
			IDE.DocumentManager.OpenDocument(ns.ClassDiagram);
			string file = Path.Combine(ide.Dir, "Save.kvtmodel");
			// Save As, from the name its dialog returns.
			IDE.Model.Save(file);
			// A change after the first save, so Save has something to write.
			IDE.Model.AddNewClass(ns).Name = "Car";
			ide.Click("tsbFileSave");
			Assert.False(IDE.Model.Modified);
			// Saving also writes a .kvtmodelsettings file beside the model.
			Assert.True(File.Exists(Path.ChangeExtension(file, "kvtmodelsettings")));
			Assert.Equal(file, IDE.RecentFiles.GetFileNames()[0]);

			ide.Click("tsmiFileClose");
			Assert.Null(IDE.Model);
			Assert.Equal(0, IDE.DocumentManager.Count);
			// The file is passed as the first command line argument and the load handler run by
			// hand; Args is emptied after so later loads do not reopen it.
			IDE.Args = new[] { file };
			DesignerFixture.Call(ide.Form, "formIDE_Load", ide.Form, EventArgs.Empty);
			IDE.Args = new string[0];

			Assert.Equal(file, IDE.Model.FileName);
			Assert.Equal(new[] { "Car", "Vehicle" }, ClassNames());
			// The diagram open at save is open again, matched by Guid.
			Assert.Equal(ns.ClassDiagram.Guid, IDE.Diagram.Guid);
		}

		[Fact]
		public void Close_AsksToSaveChanges()
		{
			ide.NewModel("Vehicle");
			// Cancel in the save prompt keeps the model open; No closes it without saving.
			DesignerFixture.Modal(() => ide.Click("tsmiFileClose"), DialogResult.Cancel);
			Assert.NotNull(IDE.Model);
			DesignerFixture.Modal(() => ide.Click("tsmiFileClose"), DialogResult.No);
			Assert.Null(IDE.Model);

			NamespaceElement ns = ide.NewModel();
			string file = Path.Combine(ide.Dir, "Close.kvtmodel");
			// Saved once so it has a file name, then changed; Yes saves to that file without a
			// Save As box.
			IDE.Model.Save(file);
			IDE.Model.AddNewClass(ns).Name = "Car";
			DesignerFixture.Modal(() => ide.Click("tsmiFileClose"), DialogResult.Yes);
			Assert.Null(IDE.Model);
			// Reading the file into a fresh Model shows the change was written.
			Assert.Equal("Car", new Model(file).GetElements(typeof(ClassElement)).Single().Name);

			// Yes to saving a model never saved, then Cancel in Save As: the model stays open.
			ide.NewModel("Vehicle");
			// The inner Modal answers the save prompt with Yes; the outer one waits for the box
			// titled 'Save Model As' and cancels it.
			DesignerFixture.Modal(() => DesignerFixture.Modal(() => ide.Click("tsmiFileClose"), DialogResult.Yes),
				box => box.DialogResult = DialogResult.Cancel, "Save Model As");
			Assert.NotNull(IDE.Model);
		}

		[Fact]
		public void RecentFiles_OpenOne_OrOfferToRemoveAMissingOne()
		{
			ide.NewModel("Vehicle");
			string file = Path.Combine(ide.Dir, "Recent.kvtmodel");
			string missing = Path.Combine(ide.Dir, "Missing.kvtmodel");
			IDE.Model.Save(file);
			IDE.Close();
			// missing is added last, so it is the first menu item.
			IDE.RecentFiles.Add(file);
			IDE.RecentFiles.Add(missing);
			// Clicking a missing file offers to remove it; No keeps it and the order stays.
			DesignerFixture.Modal(() => RecentFilesMenu()[0].PerformClick(), DialogResult.No);
			Assert.Equal(new[] { missing, file }, IDE.RecentFiles.GetFileNames().Take(2));
			// Yes removes it, leaving the saved file first.
			DesignerFixture.Modal(() => RecentFilesMenu()[0].PerformClick(), DialogResult.Yes);
			Assert.Equal(file, IDE.RecentFiles.GetFileNames()[0]);

			// Items are numbered with an '&' mnemonic before the path.
			Assert.Equal("&1 " + file, RecentFilesMenu()[0].Text);
			RecentFilesMenu()[0].PerformClick();
			Assert.Equal(file, IDE.Model.FileName);
			Assert.Equal(new[] { "Vehicle" }, ClassNames());
		}

		[Fact]
		public void WindowCommands()
		{
			ide.NewModel();
			DockableWindow view = ide.Get<DockableWindow>("dwModelView");
			// Shows the Model View; the Window commands that follow are expected to act on it.
			ide.Run("View.ModelView");
			ide.Run("Window.Floating");
			Assert.True(view.IsFloating);
			// The command's Checked state follows the window's floating state.
			Assert.True(IDE.Commands["Window.Floating"].Checked);
			ide.Run("Window.Dockable");
			Assert.True(view.AllowDockRight);
			ide.Run("Window.Hide");
			// Hidden means neither floating nor docked.
			Assert.False(view.IsFloating || view.IsDocked);
			// Reset layout docks the window again and expands it.
			ide.Run("Window.ResetWindowLayout");
			Assert.True(view.IsDocked && !view.Collapsed);
			ide.Run("View.ModelView");
			// AutoHide collapses this window; AutoHideAll collapses the other tool windows too.
			ide.Run("Window.AutoHide");
			Assert.True(view.Collapsed);
			ide.Run("Window.AutoHideAll");
			Assert.True(ide.Get<DockableWindow>("dwPropertiesWindow").Collapsed && ide.Get<DockableWindow>("dwErrorList").Collapsed);
			ide.Run("Window.ResetWindowLayout");
			Assert.False(view.Collapsed || ide.Get<DockableWindow>("dwErrorList").Collapsed);

			// Opens a document so CloseAllDocuments has one to close.
			IDE.DocumentManager.OpenDocument(((NamespaceElement)IDE.Model.GetElements(typeof(NamespaceElement))[0]).ClassDiagram);
			ide.Run("Window.CloseAllDocuments");
			Assert.Equal(0, IDE.DocumentManager.Count);
		}

		[Fact]
		public void About()
		{
			DesignerFixture.Modal(() => ide.Run("Help.About"), box => {
				Assert.IsType<AboutForm>(box);
				// The box must show a control whose text is 'Version ' followed by the program
				// assembly's version.
				Assert.Contains("Version " + typeof(IDE).Assembly.GetName().Version, box.Controls.Cast<Control>().Select(c => c.Text));
				box.Close();
			});
		}
	}
}
