/*
 * Exercises class diagrams built over the sample classes in this test assembly. A helper builds a
 * model with one namespace mapped to the assembly, names classes after the sample types and
 * returns the namespace's class diagram. The tests then query, lay out, draw, zoom and export that
 * diagram, edit it through simulated mouse input, and round-trip it through a saved file. Each
 * test instance gets its own temp folder, created in the constructor and deleted with its contents
 * on Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GalraLio.Karvonite.Modeling;
using GalraLio.Karvonite.Modeling.Diagrams;
using GalraLio.Karvonite.Modeling.Diagrams.BasicShapes;
using GalraLio.Karvonite.Modeling.Diagrams.ClassDiagram;
using GalraLio.Karvonite.Modeling.Diagrams.Presentation;
using ModelDesigner.Tests.Modeling.DiagramSamples;
using Xunit;

namespace ModelDesigner.Tests.Modeling.DiagramSamples
{
	/// <summary>
	/// Car and Truck derive from Vehicle, which gives the diagrams their inheritance links: with
	/// all three present the layout test expects two.
	/// </summary>
	public class Vehicle
	{
		/// <summary>
		/// Wheels is the property name the tests add to Vehicle's class element when a shape needs
		/// a compartment with content.
		/// </summary>
		public int Wheels { get; set; }
	}

	public class Car : Vehicle
	{
	}

	public class Truck : Vehicle
	{
	}

	/// <summary>
	/// Garage has no base class, so its shape has no link; the routing test uses it as an obstacle.
	/// </summary>
	public class Garage
	{
	}
}

namespace ModelDesigner.Tests.Modeling
{
	/// <summary>
	/// Drives a namespace's class diagram the way the Designer does: through the model's AddNew
	/// calls, the diagram's public commands, a ModelingSurface and a DiagramOverview fed with
	/// mouse events, and Save and reopen. The mapped classes are in this test assembly's
	/// DiagramSamples namespace.
	/// </summary>
	public class DiagramTests : IDisposable
	{
		/// <summary>
		/// xUnit creates a new instance per test, so each test gets its own folder; the "N" format
		/// writes the Guid as 32 hex digits without hyphens.
		/// </summary>
		private string dir = Path.Combine(Path.GetTempPath(), "kvtd" + Guid.NewGuid().ToString("N"));

		public DiagramTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			// The recursive delete also removes any exported image or saved model the test wrote.
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// The assembly element points at this assembly's file and the namespace takes the sample
		/// namespace's name, so each class name resolves to a sample type. Tests find a shape for
		/// each class straight away without adding one, so the returned diagram already holds the
		/// classes added here.
		/// </summary>
		private static ClassDiagram NewDiagram(out Model model, params string[] classNames)
		{
			model = new Model();
			NamespaceElement ns = model.AddNewNamespace(model.AddNewAssembly(typeof(Vehicle).Assembly.Location));
			ns.Name = typeof(Vehicle).Namespace;
			foreach (string name in classNames)
			{
				model.AddNewClass(ns).Name = name;
			}
			return ns.ClassDiagram;
		}

		private static NodeShape Node(Diagram diagram, string name)
		{
			// Single throws if no shape, or more than one, has that element name, so a missing or
			// duplicated shape fails the test here.
			return diagram.GetNodeShapes().Single(shape => shape.Element.Name == name);
		}

		private static void Draw(Diagram diagram)
		{
			// Renders at scale 1 and disposes the bitmap at once; only the side effects of drawing
			// are wanted.
			diagram.GetImage(1f).Dispose();
		}

		/// <summary>
		/// True only for points exactly on the outline, corners included; Right and Bottom are Left
		/// + Width and Top + Height. For bounds (240, 36, 120, 48), (300, 84) lies on the bottom
		/// edge, while (300, 60) is inside and fails.
		/// </summary>
		private static bool OnBorder(Point point, Rectangle bounds)
		{
			bool onSide = (point.X == bounds.Left || point.X == bounds.Right) && point.Y >= bounds.Top && point.Y <= bounds.Bottom;
			bool onTopOrBottom = (point.Y == bounds.Top || point.Y == bounds.Bottom) && point.X >= bounds.Left && point.X <= bounds.Right;
			return onSide || onTopOrBottom;
		}

		/// <summary>
		/// A link passes when each pair of neighbouring points shares an X or a Y, so every segment
		/// is horizontal or vertical, and when it starts on the source shape's outline and ends on
		/// the target's.
		/// </summary>
		private static void AssertRouted(LinkShape link)
		{
			Point[] points = link.Points;
			Assert.True(points.Length >= 2);
			for (int i = 0; i < points.Length - 1; i++)
			{
				Assert.True(points[i].X == points[i + 1].X || points[i].Y == points[i + 1].Y, "segment " + i + " is not orthogonal");
			}
			Assert.True(OnBorder(points[0], link.SourceNode.Bounds));
			Assert.True(OnBorder(points[points.Length - 1], link.TargetNode.Bounds));
		}

		[Fact]
		public void ClassDiagramShowsClassesCommentAndInheritanceLink()
		{
			Model model;
			ClassDiagram diagram = NewDiagram(out model, "Vehicle", "Car", "Garage");
			model.AddNewComment((NamespaceElement)diagram.Owner);

			Assert.Equal(3, diagram.GetNodeShapes().OfType<ClassNodeShape>().Count());
			Assert.Single(diagram.GetNodeShapes().OfType<CommentNodeShape>());
			// The only link runs from Car to Vehicle; Garage has no base class and the comment
			// shape takes no link.
			LinkShape link = Assert.IsType<InheritanceLinkShape>(Assert.Single(diagram.GetLinkShapes()));
			Assert.Same(Node(diagram, "Car"), link.SourceNode);
			Assert.Same(Node(diagram, "Vehicle"), link.TargetNode);

			ModelElement vehicle = Node(diagram, "Vehicle").Element;
			// Removing Vehicle's shape takes its link with it; adding the element back creates a
			// new shape, and the link returns attached to that shape.
			diagram.Remove(Node(diagram, "Vehicle"));
			Assert.Empty(diagram.GetLinkShapes());
			diagram.Add(vehicle);
			Assert.Same(Node(diagram, "Vehicle"), Assert.Single(diagram.GetLinkShapes()).TargetNode);
		}

		[Fact]
		public void LayoutSeparatesShapesAndRoutesLinksOrthogonally()
		{
			Model model;
			ClassDiagram diagram = NewDiagram(out model, "Vehicle", "Car", "Truck", "Garage");
			model.AddNewComment((NamespaceElement)diagram.Owner);
			model.AddNewProperty((ClassElement)Node(diagram, "Vehicle").Element).Name = "Wheels";

			diagram.Layout();
			Draw(diagram);

			NodeShape[] nodes = diagram.GetNodeShapes();
			// j starts past i, so each pair is checked once: five shapes give ten checks.
			for (int i = 0; i < nodes.Length; i++)
			{
				for (int j = i + 1; j < nodes.Length; j++)
				{
					Assert.False(nodes[i].Bounds.IntersectsWith(nodes[j].Bounds), nodes[i].Text + " overlaps " + nodes[j].Text);
				}
			}
			// Car to Vehicle and Truck to Vehicle.
			Assert.Equal(2, diagram.GetLinkShapes().Length);
			foreach (LinkShape link in diagram.GetLinkShapes())
			{
				AssertRouted(link);
			}
		}

		[Fact]
		public void LinkIsRoutedAroundShapeInTheWay()
		{
			Model model;
			ClassDiagram diagram = NewDiagram(out model, "Vehicle", "Car", "Garage");
			// Garage (X 180 to 420, Y 180 to 228) lies between Vehicle (bottom 84) and Car (top
			// 324) and is wider than both (X 240 to 360), so any straight vertical link between
			// them would cross it.
			Node(diagram, "Vehicle").SetBounds(new Rectangle(240, 36, 120, 48));
			Node(diagram, "Garage").SetBounds(new Rectangle(180, 180, 240, 48));
			Node(diagram, "Car").SetBounds(new Rectangle(240, 324, 120, 48));

			Draw(diagram);

			LinkShape link = diagram.GetLinkShapes()[0];
			AssertRouted(link);
			Rectangle garage = Node(diagram, "Garage").Bounds;
			for (int i = 0; i < link.Points.Length - 1; i++)
			{
				// Each segment becomes a rectangle from its smaller to its larger corner, grown by
				// one pixel so a line has area and includes its last point; (300, 84) to (300,
				// 150) becomes X 300 to 301, Y 84 to 151.
				Rectangle segment = Rectangle.FromLTRB(
					Math.Min(link.Points[i].X, link.Points[i + 1].X), Math.Min(link.Points[i].Y, link.Points[i + 1].Y),
					Math.Max(link.Points[i].X, link.Points[i + 1].X) + 1, Math.Max(link.Points[i].Y, link.Points[i + 1].Y) + 1);
				Assert.False(segment.IntersectsWith(garage), "segment " + i + " crosses Garage");
			}
		}

		[Fact]
		public void CollapseAndExpandChangeShapeHeight()
		{
			Model model;
			ClassDiagram diagram = NewDiagram(out model, "Vehicle");
			model.AddNewProperty((ClassElement)Node(diagram, "Vehicle").Element).Name = "Wheels";
			NodeShape shape = Node(diagram, "Vehicle");
			int expandedHeight = shape.Height;

			shape.Collapse();
			Assert.False(shape.IsExpanded);
			Assert.True(shape.Height < expandedHeight);

			shape.Expand();
			// Expand has to restore exactly the height from before Collapse, not merely a larger
			// one.
			Assert.Equal(expandedHeight, shape.Height);
		}

		[Fact]
		public void ZoomStopsAtItsLimits()
		{
			Model model;
			ClassDiagram diagram = NewDiagram(out model, "Vehicle", "Garage");

			// The loop ends only when CanZoomIn turns false; the asserts expect that at 400, with
			// ZoomScale as the matching factor of 4.
			while (diagram.CanZoomIn)
			{
				diagram.ZoomIn();
			}
			Assert.Equal(400, diagram.Zoom);
			Assert.Equal(4f, diagram.ZoomScale);
			while (diagram.CanZoomOut)
			{
				diagram.ZoomOut();
			}
			Assert.Equal(10, diagram.Zoom);
			// Setting Zoom past the limit is clamped to 400 rather than rejected.
			diagram.Zoom = 1000;
			Assert.Equal(400, diagram.Zoom);

			// Wider than tall, narrower than the surface but taller: the height decides.
			Node(diagram, "Vehicle").SetBounds(new Rectangle(0, 0, 300, 60));
			// Before margins the content is 300 by 230: the 400-pixel width would allow about
			// 133%, but the 200-pixel height allows only about 87%.
			Node(diagram, "Garage").SetBounds(new Rectangle(0, 170, 300, 60));
			using (ModelingSurface surface = new ModelingSurface())
			{
				surface.Bounds = new Rectangle(0, 0, 400, 200);
				surface.Diagram = diagram;
				Draw(diagram);
				surface.FitToWindow();
				// Zoom is a percentage, so the scaled height is Height * Zoom / 100; the failure
				// message shows the zoom that was chosen.
				Assert.True(diagram.Height * diagram.Zoom / 100 <= surface.Height, diagram.Zoom + "%");
			}
		}

		[Fact]
		public void ExportOfDiagramNeverShownHasDiagramSize()
		{
			Model model;
			ClassDiagram diagram = NewDiagram(out model, "Vehicle", "Car");
			// Shape edges are read from a diagram that has never been drawn or shown on a surface.
			int right = diagram.GetNodeShapes().Max(shape => shape.Right);
			int bottom = diagram.GetNodeShapes().Max(shape => shape.Bottom);
			string fileName = Path.Combine(dir, "diagram.png");

			// The asserts read 200 as a factor of 2 on the furthest shape edge plus
			// Diagram.Margin: a right edge of 360 with a margin of 20 would give 760 pixels.
			diagram.ExportToImage(fileName, ImageFormat.Png, 200);

			using (Bitmap bitmap = new Bitmap(fileName))
			{
				Assert.Equal((right + Diagram.Margin) * 2, bitmap.Width);
				Assert.Equal((bottom + Diagram.Margin) * 2, bitmap.Height);
			}
		}

		/// <summary>
		/// Calls the protected mouse handlers directly, so tests can send a left-button press, one
		/// move and a release without real input or a shown window.
		/// </summary>
		private sealed class TestSurface : ModelingSurface
		{
			internal void PressAndRelease(Point point, Point releasePoint)
			{
				OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
				OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, releasePoint.X, releasePoint.Y, 0));
				OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, releasePoint.X, releasePoint.Y, 0));
			}
		}

		[Fact]
		public void ShapesCompartmentsAndLinkBendsSurviveSaveAndReopen()
		{
			Model model;
			ClassDiagram diagram = NewDiagram(out model, "Vehicle", "Car");
			model.AddNewProperty((ClassElement)Node(diagram, "Vehicle").Element).Name = "Wheels";
			// Layout and Draw come first so the shapes and the link have positions before the
			// clicks land on them.
			diagram.Layout();
			Draw(diagram);
			NodeShape vehicle = Node(diagram, "Vehicle");
			int expandedHeight = vehicle.Height;

			using (TestSurface surface = new TestSurface())
			{
				surface.Diagram = diagram;
				// The sign of the Properties compartment, just below the two-line class header.
				Point sign = new Point(vehicle.Left + 8, vehicle.Top + 54 + 6);
				// Press and release at one point is a click; on the sign it collapses the
				// compartment. The fixed 54 + 6 offset moves if the header layout changes.
				surface.PressAndRelease(sign, sign);
				Assert.True(vehicle.Height < expandedHeight);

				Draw(diagram);
				LinkShape link = diagram.GetLinkShapes()[0];
				// Two points make a straight line, so its middle shares the first point's X and
				// sits halfway between the two Ys.
				Assert.Equal(2, link.Points.Length);
				Point middle = new Point(link.Points[0].X, (link.Points[0].Y + link.Points[1].Y) / 2);
				// A one-pixel drag leaves the link routed automatically.
				surface.PressAndRelease(middle, new Point(middle.X + 1, middle.Y));
				Assert.True(diagram.GetLinkShapes()[0].IsRouted);
				// A 60-pixel sideways drag bends the link: afterwards it is no longer routed and
				// has three points.
				surface.PressAndRelease(middle, new Point(middle.X + 60, middle.Y));
			}
			// Read after the surface is disposed: the bend lives on the diagram, not on the
			// surface.
			LinkShape bent = diagram.GetLinkShapes()[0];
			Assert.False(bent.IsRouted);
			Assert.Equal(3, bent.Points.Length);

			string fileName = Path.Combine(dir, "model.kvtmodel");
			model.Save(fileName);
			Model reopened = new Model(fileName);
			// The reopened model holds one namespace; its class diagram is compared shape by shape
			// with the original, matched by element name.
			Diagram copy = ((NamespaceElement)reopened.GetElements(typeof(NamespaceElement))[0]).ClassDiagram;

			foreach (NodeShape shape in diagram.GetNodeShapes())
			{
				Assert.Equal(shape.Bounds, Node(copy, shape.Element.Name).Bounds);
			}
			LinkShape copyLink = Assert.Single(copy.GetLinkShapes());
			Assert.False(copyLink.IsRouted);
			// The manual bend points come back exactly, and the link is not rerouted.
			Assert.Equal(bent.Points, copyLink.Points);
		}

		private sealed class TestOverview : DiagramOverview
		{
			/// <summary>
			/// Press and release at the same point with no move in between, as a single click on
			/// the overview.
			/// </summary>
			internal void Press(Point point)
			{
				OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
				OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
			}
		}

		[Fact]
		public void OverviewClickScrollsSurfaceThere()
		{
			Model model;
			ClassDiagram diagram = NewDiagram(out model, "Vehicle", "Car", "Truck", "Garage");
			diagram.Layout();
			// At 300% the laid-out diagram becomes larger than the 200 by 200 surface, so the
			// surface has room to scroll.
			diagram.Zoom = 300;

			using (Form form = new Form())
			{
				form.ClientSize = new Size(400, 200);
				ModelingSurface surface = new ModelingSurface();
				surface.Bounds = new Rectangle(0, 0, 200, 200);
				TestOverview overview = new TestOverview();
				overview.Bounds = new Rectangle(200, 0, 200, 200);
				form.Controls.Add(surface);
				form.Controls.Add(overview);
				surface.Diagram = diagram;
				overview.Surface = surface;
				// Showing the form and pumping messages creates and lays out the controls before
				// any scroll position is read.
				form.Show();
				Application.DoEvents();
				Assert.Equal(Point.Empty, surface.AutoScrollPosition);

				// The bottom-right corner of the overview, which maps to the far end of the
				// diagram.
				overview.Press(new Point(195, 195));
				Application.DoEvents();

				// WinForms reports AutoScrollPosition as negative offsets, so both values below
				// zero mean the surface scrolled right and down.
				Assert.True(surface.AutoScrollPosition.X < 0 && surface.AutoScrollPosition.Y < 0, surface.AutoScrollPosition.ToString());
			}
		}
	}
}
