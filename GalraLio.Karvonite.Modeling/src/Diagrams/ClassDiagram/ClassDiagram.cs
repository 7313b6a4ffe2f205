/*
 * Lays out a class diagram and stores its member display format. OnLayout makes each class without
 * an ancestor the root of an inheritance tree and places the trees side by side through the
 * recursive ProcessNode. It then passes the right-most x and the deepest bottom to
 * LayoutNonClassShapes, which stacks the remaining node shapes in columns beside the trees, and
 * finally reroutes links. ProcessNode threads maxWidth and maxHeight by reference as a shared
 * cursor: maxWidth is the next free x, and maxHeight is the lowest bottom so far.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml;
using System.Xml.Serialization;
using GalraLio.Karvonite.Modeling.Diagrams.BasicShapes;

namespace GalraLio.Karvonite.Modeling.Diagrams.ClassDiagram
{
	[DisplayName("Class Diagram")]
	public sealed class ClassDiagram : Diagram
	{
		/// <summary>
		/// Static, so these drawing options apply to every class diagram at once.
		/// </summary>
		private static bool boldSealedClasses = true;
		private static bool dashAbstractClasses = true;
		private MemberDisplayFormat membersFormat =  MemberDisplayFormat.NameAndType;

		internal ClassDiagram(NamespaceElement owner) : base(owner)
		{
		}

		internal ClassDiagram(NamespaceElement owner, XmlNode node) : base(owner, node)
		{
		}

		/// <summary>
		/// Places every non-class node shape, such as a comment, in columns to the right of the
		/// inheritance trees, starting at left; class shapes are skipped because the trees already
		/// placed them.
		/// </summary>
		private void LayoutNonClassShapes(Int32 left, Int32 top, Int32 maxHeight, Int32 horzSpace, Int32 vertSpace)
		{
			Shape[] shapes = GetShapes();

			if(shapes.Length == 0)
			{
				return;
			}

			Array.Sort(shapes, new Shape.LayoutComparer());

			Int32 maxLeft = left;
			Int32 nextTop = top;

			// Seeded from the first sorted shape, so the first non-class group starts its column
			// at the initial left whether or not class shapes sort first.
			Type lastDrawnShapeElementType = shapes[0].Element.GetType();

			for(Int32 i = 0; i < shapes.Length; i++)
			{
				Shape shape = shapes[i];

				if(shape.Element.GetType() == typeof(ClassElement))
					continue;

				NodeShape nodeShape = shape as NodeShape;

				Boolean typeChanged = false;

				if(nodeShape != null)
				{
					// Each new element type opens a new column at the top. That column moves right
					// of the widest shape so far, except when the previous type was a class, whose
					// area already lies left of the start.
					if(shape.Element.GetType() != lastDrawnShapeElementType)
					{
						nextTop = top;

						if(lastDrawnShapeElementType != typeof(ClassElement))
						{
							maxLeft = left + horzSpace;
						}

						lastDrawnShapeElementType = shape.Element.GetType();

						typeChanged = true;
					}

					nodeShape.Left = maxLeft;
					nodeShape.Top = nextTop;

					// left tracks the farthest right edge placed; e.g. with horzSpace 40, a shape
					// ending at 520 puts the next column at 560.
					if(nodeShape.Right > left)
					{
						left = nodeShape.Right;
					}

					nextTop += nodeShape.Height + vertSpace;

					// A column wraps once it passes maxHeight, except on the shape that just
					// opened a new type column.
					if(nextTop > maxHeight && !typeChanged)
					{
						nextTop = top;
						maxLeft = left + horzSpace;
					}
				}
			}
		}

		private void ProcessNode(ClassShapeLayoutNode node, Int32 index, ref Int32 maxWidth, ref Int32 maxHeight, Int32 horzSpace, Int32 vertSpace)
		{
			node.Shape.Left = maxWidth;

			// When the first child's row is narrower than its parent, the row is centred under the
			// parent. For example, a parent of width 200 with two children of total width 120 and
			// horzSpace 20 gives a span of 140, so the first child moves right by 30. A lone child
			// is centred on the parent directly.
			if (index == 0 && node.Parent != null && node.Parent.ChildrenWidth <= node.Parent.Shape.Width)
			{
				if(node.Parent.Children.Count > 1)
				{
					Int32 shift = node.Parent.ChildrenWidth + (node.Parent.Children.Count - 1) * horzSpace;

					node.Shape.Left += (node.Parent.Shape.Width - shift) / 2;
				}
				else
				{
					node.Shape.Left = node.Parent.Shape.Left + (node.Parent.Shape.Width - node.Shape.Width) / 2;
				}
			}

			if(node.Parent == null)
			{
				node.Shape.Top = maxHeight;
			}
			else
			{
				Int32 newTop = node.Parent.Shape.Bottom + vertSpace;

				node.Shape.Top = newTop;
			}

			if(node.Shape.Bottom > maxHeight)
			{
				maxHeight = node.Shape.Bottom;
			}

			for(Int32 i = 0; i < node.Children.Count; i++)
			{
				ProcessNode(node.Children[i], i, ref maxWidth, ref maxHeight, horzSpace, vertSpace);
			}

			// Once its children are placed, the parent is re-centred over their span: children
			// from 100 to 300 and a parent of width 120 give Left 140.
			if(node.Children.Count > 0)
			{
				Int32 width = node.Children[node.Children.Count - 1].Shape.Right - node.Children[0].Shape.Left;
				Int32 shift = node.Children[0].Shape.Left + (width - node.Shape.Width) / 2;

				node.Shape.Left = shift;
			}

			// Advances the shared x cursor past this subtree, so the next sibling or tree starts
			// to its right.
			if(node.Shape.Right  + horzSpace > maxWidth)
			{
				maxWidth = node.Shape.Right + horzSpace;
			}
		}

		protected override void OnLayout(Int32 horzSpace, Int32 vertSpace)
		{
			List<ClassShapeLayoutNode> nodes = new List<ClassShapeLayoutNode>();
			ClassNodeShape classShape;

			foreach(Shape shape in this.AllShapes)
			{
				classShape = shape as ClassNodeShape;

				// Only classes without an ancestor become tree roots.
				if(classShape != null && ((ClassElement)classShape.Element).Ancestor == null)
				{
					nodes.Add(new ClassShapeLayoutNode(null, null, classShape));
				}
			}

			nodes.Sort(new ClassShapeLayoutNode.Comparer());

			// Layout starts five grid cells in from the top and the left.
			Int32 left = Diagram.GridSize * 5;
			Int32 top = Diagram.GridSize * 5;
			Int32 maxWidth = left;

			Int32 maxHeight;
			Int32 deepestBottom = 0;

			foreach(ClassShapeLayoutNode tree in nodes)
			{
				// Every tree starts at the same top; deepestBottom keeps the deepest tree so the columns
				// beside them wrap at that height.
				maxHeight = top;

				ProcessNode(tree, 0, ref maxWidth, ref maxHeight, horzSpace, vertSpace);

				if(maxHeight > deepestBottom)
				{
					deepestBottom = maxHeight;
				}
			}

			LayoutNonClassShapes(maxWidth, top, deepestBottom, horzSpace, vertSpace);

			RerouteLinks();
		}

		[System.ComponentModel.DefaultValue(MemberDisplayFormat.NameAndType)]
		[Description("Select the way to display members of types: member names only or member names and types.")]
		[DisplayName("Members Format")]
		public MemberDisplayFormat MembersFormat
		{
			get
			{
				return membersFormat;
			}
			set
			{
				// OnUpdated fires only when the format actually changes.
				if (value != MembersFormat)
				{
					membersFormat = value;
					OnUpdated();
				}
			}
		}

		public static bool BoldSealedClasses
		{
			get
			{
				return boldSealedClasses;
			}
			set
			{
				boldSealedClasses = value;
			}
		}

		public static bool DashAbstractClasses
		{
			get
			{
				return dashAbstractClasses;
			}
			set
			{
				dashAbstractClasses = value;
			}
		}

		protected override void OnRead(XmlNode node)
		{
			// Expects the MembersFormat attribute to hold an enum member name, which is how
			// OnWrite writes it with ToString.
			membersFormat = (MemberDisplayFormat)Enum.Parse(typeof (MemberDisplayFormat), node.Attributes["MembersFormat"].Value);
		}

		protected override void OnWrite(XmlWriter writer)
		{
			writer.WriteAttributeString("MembersFormat", MembersFormat.ToString());
		}
	}
}
