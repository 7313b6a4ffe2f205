/*
 * Drives a namespace's class diagram through the one shared main window. Each test builds a new
 * model through the fixture and opens its diagram by calling the Model View's double-click
 * handler. It then works on the ModelingSurface in three ways: commands run through the fixture,
 * which idles afterwards so commands and menus update; the surface's protected mouse and key
 * handlers, called by reflection; and modal dialogs answered by DesignerFixture.Modal. Open sets
 * the ns, diagram and surface fields that the helpers read, so every test calls it first.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GalraLio.Karvonite.Modeling;
using GalraLio.Karvonite.Modeling.Diagrams;
using GalraLio.Karvonite.Modeling.Diagrams.BasicShapes;
using GalraLio.Karvonite.Modeling.Diagrams.Presentation;
using ModelDesigner.Presentation;
using Xunit;

namespace ModelDesigner.Tests.Designer
{
	/// <summary>
	/// A namespace's class diagram opened from the Model View and edited through the Diagram menu
	/// and mouse and key events on its surface.
	/// </summary>
	[Collection("Designer")]
	public class DiagramDocumentTests
	{
		/// <summary>
		/// The collection fixture, so the window and IDE state carry over from test to test;
		/// NewModel starts each test on a new model.
		/// </summary>
		private readonly DesignerFixture ide;
		/// <summary>
		/// These three are null until Open sets them; Node, Mouse, Middle and Type all rely on
		/// them.
		/// </summary>
		private NamespaceElement ns;
		private Diagram diagram;
		private ModelingSurface surface;

		public DiagramDocumentTests(DesignerFixture ide)
		{
			this.ide = ide;
		}

		/// <summary>Opens the class diagram of a new model's namespace by double-clicking it in the Model View.</summary>
		private void Open(params string[] classNames)
		{
			ns = ide.NewModel(classNames);
			IDE.ModelView.Select(ns);
			TreeView tree = DesignerFixture.Get<TreeView>(IDE.ModelView, "tvModelView");
			// Moves the selection to the child node whose Tag is a Diagram; Single fails the test
			// unless exactly one child has one.
			tree.SelectedNode = tree.SelectedNode.Nodes.Cast<TreeNode>().Single(n => n.Tag is Diagram);
			// Invoked by reflection as a double-click would, with null for the event arguments.
			DesignerFixture.Call(IDE.ModelView, "tvModelView_NodeMouseDoubleClick", tree, null);
			diagram = IDE.Diagram;
			// The surface is taken to be the first child control of the active document.
			surface = (ModelingSurface)IDE.DocumentManager.ActiveDocument.Controls[0];
			// Lets the window update its commands and menus for the opened diagram before the test
			// checks them.
			ide.Idle();
		}

		private NodeShape Node(string name)
		{
			// Single throws unless exactly one node shape has an element of that name.
			return diagram.GetNodeShapes().Single(s => s.Element.Name == name);
		}

		/// <summary>
		/// A left press at down, one move straight to up, then release; equal points make a plain
		/// click. With control, Ctrl goes down before the press and up after the release, as a
		/// Ctrl-click would.
		/// </summary>
		private void Mouse(Point down, Point up, bool control = false)
		{
			if (control)
				DesignerFixture.Call(surface, "OnKeyDown", new KeyEventArgs(Keys.ControlKey | Keys.Control));
			DesignerFixture.Call(surface, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, down.X, down.Y, 0));
			DesignerFixture.Call(surface, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, up.X, up.Y, 0));
			DesignerFixture.Call(surface, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, up.X, up.Y, 0));
			if (control)
				DesignerFixture.Call(surface, "OnKeyUp", new KeyEventArgs(Keys.ControlKey));
			// Runs the messages the handlers queued before the test reads the diagram.
			Application.DoEvents();
		}

		private static Point Middle(LinkShape link)
		{
			// Midpoint of the link's first segment with integer division: for (10,20) and (51,21)
			// it gives (30,20).
			return new Point((link.Points[0].X + link.Points[1].X) / 2, (link.Points[0].Y + link.Points[1].Y) / 2);
		}

		/// <summary>Types text into the surface's in-place editor and ends the edit.</summary>
		private ModelElement Type(string text)
		{
			// An edit must already be open, as Diagram.AddClass or Diagram.Rename leave it; the
			// element is read before EndEdit ends the edit.
			Assert.True(surface.IsEditing);
			ModelElement element = surface.EditingElement;
			DesignerFixture.Get<TextBox>(surface, "tbEdit").Text = text;
			surface.EndEdit();
			return element;
		}

		[Fact]
		public void ClassDiagramOpensAsATab_AndTheOverviewFollowsIt()
		{
			Open("Vehicle");
			Assert.Same(ns.ClassDiagram, diagram);
			Assert.Equal(ns.Name + "*", IDE.DocumentManager.FindTabbedDocument(IDE.DocumentManager.ActiveDocument).TabText);
			Assert.True(ide.Get<ToolStripMenuItem>("tsmiDiagram").Available);
			DiagramOverview overview = ide.Get<DiagramOverview>("diagramOverview1");
			Assert.Same(surface, overview.Surface);
			ide.Run("Window.CloseAllDocuments");
			Assert.Null(overview.Surface);
			Assert.False(ide.Get<ToolStripMenuItem>("tsmiDiagram").Available);

			// An undo after closing leaves the closed document's surface alone.
			IDE.ModelView.Select(ns);
			DesignerFixture.Get<ToolStripItem>(IDE.ModelView, "tsmiAddComment").PerformClick();
			// Undoes the comment added after the document closed; the closed surface must keep its
			// old diagram.
			ide.Run("Edit.Undo");
			Assert.Same(diagram, surface.Diagram);
		}

		[Fact]
		public void AddRenameAndDeleteFromView()
		{
			Open("Vehicle");
			ide.Run("Diagram.AddClass");
			ClassElement car = (ClassElement)Type("Car");
			Assert.Equal("Car", car.Name);
			Assert.Same(Node("Vehicle"), diagram.GetLinkShapes().Single().TargetNode);
			diagram.SelectElement(car);
			ide.Run("Diagram.Rename");
			Type("Truck");
			Assert.Equal("Truck", car.Name);
			ide.Run("Diagram.AddProperty");
			Assert.Equal("Wheels", Type("Wheels").Name);
			Assert.Same(car, diagram.SelectedElement.Parent);
			diagram.ClearSelection();
			ide.Run("Diagram.AddComment");
			Assert.Equal("Garage", ((CommentElement)Type("Garage")).Text);

			NamespaceElement other = IDE.Model.AddNewNamespace((AssemblyElement)ns.Parent);
			ClassElement garage = IDE.Model.AddNewClass(other);
			IDE.ModelView.Select(garage);
			DesignerFixture.Get<ToolStripItem>(IDE.ModelView, "tsmiAddAsShortcut").PerformClick();
			Assert.True(diagram.FindShape(garage).IsShortcut);
			diagram.SelectShape(diagram.FindShape(garage));
			// The command asks first; with Yes only the shape goes, and the class stays in the
			// model, found by its Id.
			DesignerFixture.Modal(() => ide.Run("Diagram.DeleteFromView"), DialogResult.Yes);
			Assert.False(diagram.ContainsShape(garage));
			Assert.NotNull(IDE.Model.FindElement(garage.Id));
		}

		[Fact]
		public void WithALinkSelected_CollapseExpandAndMoveTheNodes()
		{
			Open("Vehicle", "Car");
			ide.Run("Diagram.Layout.DoLayout");
			// With the layout done, Select All counts two shapes.
			ide.Run("Edit.SelectAll");
			Assert.Equal(2, diagram.SelectedShapes.Count);
			// A click on the link, then Ctrl and a click on each class.
			diagram.SelectShape(diagram.GetLinkShapes()[0]);
			foreach (string name in new[] { "Vehicle", "Car" })
				Mouse(new Point(Node(name).Left + 10, Node(name).Top + 10), new Point(Node(name).Left + 10, Node(name).Top + 10), true);
			// Three: the link plus the two classes.
			Assert.Equal(3, diagram.SelectedShapes.Count);

			ide.Run("Diagram.Collapse");
			// Collapse and Expand on this mixed selection each count two shapes.
			Assert.Equal(2, diagram.GetCollapsedShapeCount(true));
			ide.Run("Diagram.Expand");
			Assert.Equal(2, diagram.GetExpandedShapeCount(true));

			Point car = Node("Car").Location;
			DesignerFixture.Call(surface, "OnKeyUp", new KeyEventArgs(Keys.Right));
			// An arrow moves the selection one grid step, 12.
			Assert.Equal(car.X + 12, Node("Car").Left);
			Point grip = new Point(Node("Vehicle").Left + 10, Node("Vehicle").Top + 10);
			// Dragging Vehicle 48 down moves Car as well, both being selected: a Car top of 100
			// becomes 148.
			Mouse(grip, new Point(grip.X, grip.Y + 48));
			Assert.Equal(car.Y + 48, Node("Car").Top);
		}

		[Theory]
		[InlineData("Diagram.Layout.DoLayout", "Layout")]
		[InlineData("Diagram.Layout.OptimizeSizes", "Optimize Sizes")]
		[InlineData("Diagram.Layout.RerouteLinks", "Reroute Links")]
		[InlineData("Diagram.OptimizeSize", "Optimize Size")]
		[InlineData("Diagram.RerouteLink", "Reroute Link")]
		public void LayoutCommands_AreOneUndoStep(string command, string action)
		{
			Open("Vehicle", "Car");
			// Below Vehicle and wider, so that the link is one straight line to bend.
			Rectangle vehicle = Node("Vehicle").Bounds;
			// Car sits 240 below Vehicle and 96 wider on each side: Vehicle at (0,0,120,60) puts
			// Car at (-96,300,312,240).
			Node("Car").SetBounds(new Rectangle(vehicle.Left - 96, vehicle.Bottom + 240, vehicle.Width + 192, 240));
			Application.DoEvents();
			LinkShape link = diagram.GetLinkShapes()[0];
			Point middle = Middle(link);
			// Dragging the middle of the link by 40,40 bends it by hand, so it is no longer routed
			// and each command has something to change.
			Mouse(middle, new Point(middle.X + 40, middle.Y + 40));
			Assert.False(link.IsRouted);
			// Diagram.RerouteLink works on the selected link; the other commands work on the Car
			// node.
			diagram.SelectShape(command == "Diagram.RerouteLink" ? (Shape)link : Node("Car"));
			Rectangle car = Node("Car").Bounds;
			Point[] points = link.Points;

			ide.Run(command);

			Assert.Equal(action, IDE.Model.UndoEngine.UndoActionName);
			// Either Car's bounds or the link's points must have changed.
			Assert.True(Node("Car").Bounds != car || !link.Points.SequenceEqual(points));
		}

		[Fact]
		public void Zoom()
		{
			Open("Vehicle");
			ide.Run("Diagram.Zoom.ZoomIn");
			Assert.Equal(100 + Diagram.ZoomStep, diagram.Zoom);
			Assert.True(IDE.Commands["Diagram.Zoom.ActualSize"].Enabled);
			ide.Run("Diagram.Zoom.ActualSize");
			Assert.Equal(100, diagram.Zoom);
			ide.Run("Diagram.Zoom.ZoomOut");
			Assert.Equal(100 - Diagram.ZoomStep, diagram.Zoom);
			ide.Run("Diagram.Zoom.FitToWindow");
			Assert.Equal(surface.GetFitToWindowValue(), diagram.Zoom);
		}

		[Fact]
		public void ExportAllDiagramsInTheModel()
		{
			Open("Vehicle");
			NamespaceElement other = IDE.Model.AddNewNamespace((AssemblyElement)ns.Parent);
			string folder = Directory.CreateDirectory(Path.Combine(ide.Dir, "export.to")).FullName;
			// The test expects item 2 of comboDiagrams to export the diagrams of both namespaces,
			// as the two files checked below show.
			DesignerFixture.Modal(() => ide.Run("Diagram.ExportToImage"), form => {
				form.Controls.Find("tbExportLocation", true)[0].Text = folder;
				((ComboBox)form.Controls.Find("comboDiagrams", true)[0]).SelectedIndex = 2;
				((ComboBox)form.Controls.Find("comboZoom", true)[0]).SelectedItem = "200%";
				((Button)form.Controls.Find("btnExport", true)[0]).PerformClick();
			});
			// The file name is the namespace name with dots replaced by underscores; its width
			// must match the diagram drawn at zoom 2.
			using (Bitmap image = new Bitmap(Path.Combine(folder, ns.Name.Replace('.', '_') + ".Png")))
				Assert.Equal(diagram.GetImage(2f).Width, image.Width);
			Assert.True(File.Exists(Path.Combine(folder, other.Name + ".Png")));
		}

		/// <summary>The bounds of what is drawn on white.</summary>
		private static Rectangle Drawn(Bitmap bitmap)
		{
			// Starts empty, so an all-white bitmap yields Rectangle.Empty.
			Rectangle drawn = Rectangle.Empty;
			// Checks every pixel and unions a 1×1 rectangle for each pixel that is not white.
			for (int y = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width; x++)
					if (bitmap.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
						drawn = drawn.IsEmpty ? new Rectangle(x, y, 1, 1) : Rectangle.Union(drawn, new Rectangle(x, y, 1, 1));
			return drawn;
		}

		[Fact]
		public void PageSetupAndPrint_DrawTheDiagramAtActualSize()
		{
			Open("Vehicle");
			Assert.True(IDE.Commands["File.PageSetup"].Enabled);
			DesignerFixture.Modal(() => ide.Run("File.PageSetup"), DialogResult.Cancel);
			DesignerFixture.Modal(() => ide.Run("File.Print"), form => {
				Assert.IsType<PrintDiagramForm>(form);
				// The printer's path: the form's print document, rendered to page images.
				PrintDocument document = DesignerFixture.Get<PrintPreviewControl>(form, "ppcPreview").Document;
				// Renders the pages to images in memory instead of sending them to a printer.
				PreviewPrintController controller = new PreviewPrintController();
				document.PrintController = controller;
				document.Print();
				// Equal bounds of what is drawn mean the page holds the diagram at the same size
				// and offset as its zoom-1 image.
				using (Bitmap image = diagram.GetImage(1f))
					Assert.Equal(Drawn(image), Drawn((Bitmap)controller.GetPreviewPageInfo().Single().Image));
				// Print... and OK in the print dialog print the page, here to a file.
				string file = Path.Combine(ide.Dir, "print.ps");
				// The inner modal is the print dialog: it is answered by printing to a file and
				// OK.
				DesignerFixture.Modal(() => DesignerFixture.Get<Button>(form, "btnPrint").PerformClick(), box => {
					document.PrinterSettings.PrintToFile = true;
					document.PrinterSettings.PrintFileName = file;
					box.DialogResult = DialogResult.OK;
				});
				Assert.True(File.Exists(file));
			});
		}

		[Fact]
		public void SelectOnModelView_AndOnDiagram()
		{
			Open("Vehicle");
			// A property of Vehicle that exists only in the model, for the Model View to select.
			PropertyElement wheels = IDE.Model.AddNewProperty((ClassElement)ns.Elements.Find("Vehicle"));
			diagram.SelectElement(ns.Elements.Find("Vehicle"));
			ide.Run("Diagram.SelectOnModelView");
			Assert.Same(ns.Elements.Find("Vehicle"), IDE.ModelView.SelectedElement);

			IDE.ModelView.Select(wheels);
			// The Model View's menu item selects the same element on the open diagram.
			DesignerFixture.Get<ToolStripItem>(IDE.ModelView, "tsmiSelectOnDiagram").PerformClick();
			Assert.Same(wheels, diagram.SelectedElement);
		}
	}
}
