/*
 * Drives the designer's Model View, Error List, Properties window and Find Element window through
 * their controls, then checks the model, the tree and the undo engine. Every test starts from a
 * model built by the shared fixture, either with NewModel or with Close followed by File New, and
 * acts on the static IDE state. The Collection attribute makes xUnit run these tests one at a time
 * with the other classes of that collection. Menu, Type and Node wrap the three ways the tests
 * reach the tree: a context-menu click, a label edit that a menu item began, and selecting an
 * element to get its node.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GalraLio.Karvonite.Modeling;
using ModelDesigner.Tools;
using Xunit;

namespace ModelDesigner.Tests.Designer
{
	/// <summary>
	/// The model's jobs through the Model View's context menu, the Error List, the Properties
	/// window and the Find Element window.
	/// </summary>
	[Collection("Designer")]
	public class ModelViewTests
	{
		/// <summary>
		/// Shared fixture that xUnit injects through the constructor; it supplies the working
		/// folder, model setup and control lookup by name.
		/// </summary>
		private readonly DesignerFixture ide;
		/// <summary>
		/// xUnit creates a new instance for each test, so these initialisers read the static IDE
		/// afresh every time.
		/// </summary>
		private readonly ModelView view = IDE.ModelView;
		/// <summary>
		/// The Model View's tree is reached by its control name through the fixture's Get helper.
		/// </summary>
		private readonly TreeViewEx tree = DesignerFixture.Get<TreeViewEx>(IDE.ModelView, "tvModelView");

		public ModelViewTests(DesignerFixture ide)
		{
			this.ide = ide;
		}

		private void Menu(string item)
		{
			// The tool strip item is found by name; DoEvents then pumps pending messages so any
			// edit or refresh the click posted is done before the caller looks at the tree.
			DesignerFixture.Get<ToolStripItem>(view, item).PerformClick();
			Application.DoEvents();
		}

		/// <summary>Types name into the label edit that the Model View started, and ends it.</summary>
		private void Type(string name)
		{
			// Fails early if the menu command did not put the selected node into label edit;
			// Single below requires exactly one TextBox child of the tree, which the test takes to
			// be the label editor.
			Assert.True(tree.SelectedNode.IsEditing);
			tree.Controls.OfType<TextBox>().Single().Text = name;
			// EndEdit(false) commits rather than cancels the edit, so the typed text reaches the
			// view's label handling.
			tree.SelectedNode.EndEdit(false);
			Application.DoEvents();
		}

		private TreeNode Node(ModelElement element)
		{
			// The node returned is whatever the tree then has selected, so it is the element's
			// node only if Select found one.
			view.Select(element);
			return tree.SelectedNode;
		}

		[Fact]
		public void AddAssembly_ReadsItsTypes_OrShowsAnError()
		{
			// NewModel with class names returns the namespace that holds them; its parent is an
			// assembly element the test expects to be mapped and error free.
			NamespaceElement ns = ide.NewModel("Vehicle", "Car");
			AssemblyElement good = (AssemblyElement)ns.Parent;
			Assert.NotNull(good.MappedAssembly);
			// Image 2 marks a mapped assembly and image 3, below, one that could not be read.
			Assert.Equal(2, Node(good).ImageIndex);
			Assert.Empty(IDE.Model.Errors);

			// A text file with a .dll name: the path exists but it is not an assembly, and the
			// model still reports AssemblyNotFound.
			string junk = Path.Combine(ide.Dir, "Junk.dll");
			File.WriteAllText(junk, "not an assembly");
			AssemblyElement bad = IDE.Model.AddNewAssembly(junk);
			Assert.Null(bad.MappedAssembly);
			Assert.Equal(3, Node(bad).ImageIndex);
			Assert.Equal(ModelElementError.AssemblyNotFound, IDE.Model.Errors.Single().ErrorNumber);
			// tsslErrors is the main window's status item, expected to appear once the model has
			// an error.
			Assert.True(ide.Get<ToolStripItem>("tsslErrors").Available);
		}

		[Fact]
		public void Refresh_RereadsTheAssemblies()
		{
			// A closed IDE and a fresh model, so the error count below counts only this assembly.
			IDE.Close();
			ide.Click("tsmiFileNew");
			// A path in a 'later' subfolder that does not exist yet, so adding the assembly gives
			// exactly one error.
			string later = Path.Combine(ide.Dir, "later", Path.GetFileName(typeof(DesignerFixture).Assembly.Location));
			AssemblyElement assembly = IDE.Model.AddNewAssembly(later);
			Assert.Equal(1, IDE.ErrorList.ErrorCount);
			// The folder and the copy come after AddNewAssembly, so only a refresh can pick the
			// file up.
			Directory.CreateDirectory(Path.GetDirectoryName(later));
			File.Copy(typeof(DesignerFixture).Assembly.Location, later);

			// Refresh must map the assembly, clear its error and switch its node to image 2.
			Menu("tsbRefresh");

			Assert.NotNull(assembly.MappedAssembly);
			Assert.Equal(0, IDE.ErrorList.ErrorCount);
			Assert.Equal(2, Node(assembly).ImageIndex);
		}

		[Fact]
		public void AddRenameAndExpand()
		{
			// With no class names NewModel still returns a namespace, whose parent is the assembly
			// the new namespace goes under.
			NamespaceElement ns = ide.NewModel();
			view.Select(ns.Parent);
			// Each add starts a label edit on the new node and selects it, so Class goes under
			// Shop and Property under Order.
			Menu("tsmiAddNamespace");
			Type("Shop");
			Assert.Equal("Shop", tree.SelectedNode.Text);
			// The new node's Tag is its element; the diagram now open is expected to be owned by
			// that element, looked up again by Id.
			Assert.Same(IDE.Model.FindElement(((ModelElement)tree.SelectedNode.Tag).Id), IDE.Diagram.Owner);
			Menu("tsmiAddClass");
			Type("Order");
			Menu("tsmiAddProperty");
			Type("Number");
			// An unchanged name ends the edit with a null label.
			Menu("tsmiRename");
			Type("Number");
			// The unchanged rename keeps the name instead of clearing it.
			Assert.Equal("Number", view.SelectedElement.Name);
			ClassElement order = (ClassElement)view.SelectedElement.Parent;
			// Order holds exactly one element, Number, so neither the add nor the rename made a
			// duplicate.
			Assert.Equal(new[] { "Number" }, order.Elements.Cast<ModelElement>().Select(e => e.Name));

			// Collapsing and expanding the node must update the element's Expanded flag.
			Node(order).Collapse();
			Assert.False(order.Expanded);
			Node(order).Expand();
			Assert.True(order.Expanded);
		}

		[Fact]
		public void RenameToAnInvalidName_ShowsTheErrorAndTheNodeKeepsTheName()
		{
			NamespaceElement ns = ide.NewModel("Vehicle");
			// Elements.Find looks the class up by name within the namespace.
			view.Select(ns.Elements.Find("Vehicle"));
			Menu("tsmiRename");
			// Modal runs the action and answers the box it opens with OK; a name starting with a
			// digit and holding spaces is expected to raise that error.
			DesignerFixture.Modal(() => Type("9 bad name"), DialogResult.OK);
			// Both the element and the node still read Vehicle, so the rejected edit is undone in
			// the tree too.
			Assert.Equal("Vehicle", view.SelectedElement.Name);
			Assert.Equal("Vehicle", tree.SelectedNode.Text);
		}

		[Fact]
		public void Delete_AsksFirst()
		{
			NamespaceElement ns = ide.NewModel("Vehicle");
			ModelElement vehicle = ns.Elements.Find("Vehicle");
			view.Select(vehicle);
			// Answering No to the confirmation leaves the element in the model; Yes below removes
			// it.
			DesignerFixture.Modal(() => Menu("tsmiDelete"), DialogResult.No);
			Assert.NotNull(IDE.Model.FindElement(vehicle.Id));
			DesignerFixture.Modal(() => Menu("tsmiDelete"), DialogResult.Yes);
			Assert.Null(IDE.Model.FindElement(vehicle.Id));
			Assert.DoesNotContain(vehicle, tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Select(n => n.Tag));
			// The delete is one undo action named after the element.
			Assert.Equal("Remove Vehicle", IDE.Model.UndoEngine.UndoActionName);
		}

		[Fact]
		public void DragToAnotherParent()
		{
			NamespaceElement ns = ide.NewModel("Vehicle");
			NamespaceElement other = IDE.Model.AddNewNamespace((AssemblyElement)ns.Parent);
			ModelElement vehicle = ns.Elements.Find("Vehicle");
			// Drop point 2 pixels in from the node's left edge and at half its height, e.g. bounds
			// (20, 36, 60, 18) give (22, 45); DragEventArgs carries screen coordinates, hence
			// PointToScreen.
			Rectangle target = Node(other).Bounds;
			Point screen = tree.PointToScreen(new Point(target.X + 2, target.Y + target.Height / 2));
			// The data format is the full name of ModelElement, the format the drag handlers are
			// expected to read.
			DataObject data = new DataObject(typeof(ModelElement).FullName, vehicle);
			// Allowed effect Move, current effect None, so the assertion below shows DragOver
			// raising it to Move for this target.
			DragEventArgs drag = new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.None);
			// The handlers are private, so the fixture's Call invokes them by name with the tree
			// as sender.
			DesignerFixture.Call(view, "tvModelView_DragOver", tree, drag);
			Assert.Equal(DragDropEffects.Move, drag.Effect);
			DesignerFixture.Call(view, "tvModelView_DragDrop", tree, drag);

			// Both the model parent and the tree parent must change.
			Assert.Same(other, vehicle.Parent);
			Assert.Same(Node(other), Node(vehicle).Parent);
			IDE.Model.UndoEngine.Undo();
			// Undo must put the class back under the first namespace; the element is looked up
			// again by Id rather than through the held reference.
			Assert.Equal(ns.Id, IDE.Model.FindElement(vehicle.Id).Parent.Id);
		}

		[Fact]
		public void ErrorList_ListsFiltersAndGoesToTheElement()
		{
			// A class name the test expects the assembly not to contain, so the model reports
			// ClassNotFound.
			NamespaceElement ns = ide.NewModel("Nowhere");
			ClassElement nowhere = (ClassElement)ns.Elements.Find("Nowhere");
			ListView list = DesignerFixture.Get<ListView>(IDE.ErrorList, "lvErrors");
			Assert.Equal(ModelElementError.ClassNotFound, IDE.Model.Errors.Single().ErrorNumber);
			// Column 2 of the error row holds the element's full name.
			Assert.Equal(nowhere.FullName, list.Items.Cast<ListViewItem>().Single().SubItems[2].Text);
			Assert.True(ide.Get<ToolStripItem>("tsslErrors").Available);

			// tsbErrors toggles the error filter: the list empties while ErrorCount still counts
			// the hidden error.
			DesignerFixture.Get<ToolStripButton>(IDE.ErrorList, "tsbErrors").PerformClick();
			Assert.Empty(list.Items);
			Assert.Equal(1, IDE.ErrorList.ErrorCount);
			// Turned back on so the row exists for activation below.
			IDE.ErrorList.ShowErrors = true;

			list.Items[0].Selected = true;
			// Activating the row selects its element on the diagram.
			DesignerFixture.Call(IDE.ErrorList, "lvErrors_ItemActivate", list, EventArgs.Empty);
			Assert.Same(nowhere, IDE.Diagram.SelectedElement);

			// Renaming to a class the test expects to exist clears the error, the row and the
			// status item.
			nowhere.Name = "Vehicle";
			Assert.Empty(list.Items);
			Assert.False(ide.Get<ToolStripItem>("tsslErrors").Available);
		}

		[Fact]
		public void UndoAndRedo_NameTheAction()
		{
			NamespaceElement ns = ide.NewModel();
			view.Select(ns);
			Menu("tsmiAddComment");
			// Add Comment selects the new comment, which is how the test gets hold of it.
			ModelElement comment = view.SelectedElement;
			ToolStripMenuItem edit = ide.Get<ToolStripMenuItem>("tsmiEdit");
			// The Edit menu's item texts are set when it opens, so the handler is called before
			// reading them; '&' marks the mnemonic letter.
			DesignerFixture.Call(ide.Form, "DropDownOpeningHandler", edit, EventArgs.Empty);
			Assert.Equal("U&ndo Add Comment", ide.Get<ToolStripItem>("tsmiEditUndo").Text);

			// Undo goes through the tool strip and Redo below through the command name, and both
			// must act on the same undo stack.
			ide.Click("tsbEditUndo");
			Assert.Null(IDE.Model.FindElement(comment.Id));
			// Select returns false when no node shows the element.
			Assert.False(view.Select(comment));
			DesignerFixture.Call(ide.Form, "DropDownOpeningHandler", edit, EventArgs.Empty);
			Assert.Equal("Re&do Add Comment", ide.Get<ToolStripItem>("tsmiEditRedo").Text);

			ide.Run("Edit.Redo");
			Assert.True(view.Select(comment));
		}

		[Fact]
		public void PropertiesWindow_EditsTheSelection()
		{
			NamespaceElement ns = ide.NewModel();
			CommentElement comment = IDE.Model.AddNewComment(ns);
			view.Select(comment);
			// The grid is expected to follow the Model View's selection.
			PropertyGrid grid = DesignerFixture.Get<PropertyGrid>(IDE.PropertiesWindow, "propertyGrid1");
			Assert.Same(comment, grid.SelectedObject);
			// Walks up to the root item, then searches two levels down, category then property,
			// for Text.
			GridItem item = grid.SelectedGridItem;
			while (item.Parent != null)
				item = item.Parent;
			PropertyDescriptor text = item.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>())
				.Single(i => i.PropertyDescriptor != null && i.PropertyDescriptor.Name == "Text").PropertyDescriptor;
			// Setting through the grid's descriptor rather than the property records an undo
			// action with its own name.
			text.SetValue(comment, "Shop");
			Assert.Equal("Shop", comment.Text);
			Assert.Equal("Set Property 'Text'", IDE.Model.UndoEngine.UndoActionName);

			DesignerFixture.Get<ToolStripItem>(IDE.PropertiesWindow, "tsbSortAlphabetically").PerformClick();
			Assert.Equal(PropertySort.Alphabetical, grid.PropertySort);
			// ShowDescription and the sort are put back at the end so later tests see the
			// defaults.
			bool description = IDE.PropertiesWindow.ShowDescription;
			DesignerFixture.Get<ToolStripItem>(IDE.PropertiesWindow, "tsmiDescription").PerformClick();
			Assert.Equal(!description, IDE.PropertiesWindow.ShowDescription);
			Assert.Equal(!description, grid.HelpVisible);
			IDE.PropertiesWindow.ShowDescription = description;
			IDE.PropertiesWindow.PropertySort = PropertySort.Categorized;
		}

		[Fact]
		public void FindElement_ListsMatchesAndSelectsOne()
		{
			NamespaceElement ns = ide.NewModel("Vehicle", "Car");
			ide.Run("Edit.FindElement");
			FindElement find = ide.Get<FindElement>("findElement1");
			TextBox search = DesignerFixture.Get<TextBox>(find, "tbSearch");
			// Running the command puts focus in the search box.
			Assert.True(search.Focused);
			// CAR in capitals still finds Car, so the search ignores case, and Vehicle does not
			// match.
			search.Text = "CAR";
			ListView list = DesignerFixture.Get<ListView>(find, "lvElements");
			ListViewItem item = list.Items.Cast<ListViewItem>().Single();
			// Row columns: element kind, then namespace-qualified name.
			Assert.Equal(new[] { "Class", ns.Name + ".Car" }, item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));

			item.Selected = true;
			// Activating the row selects the element on the diagram.
			DesignerFixture.Call(find, "lvElements_ItemActivate", list, EventArgs.Empty);
			Assert.Same(ns.Elements.Find("Car"), IDE.Diagram.SelectedElement);
		}
	}
}
