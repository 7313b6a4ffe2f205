using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalraLio.Karvonite.Modeling.Diagrams.BasicShapes;

namespace GalraLio.Karvonite.Modeling.Diagrams.ClassDiagram
{
	/// <summary>
	/// Represents a class shape node in the inheritance tree used to lay out a class diagram.
	/// </summary>
	internal sealed class ClassShapeLayoutNode
	{
		internal sealed class Comparer : IComparer<ClassShapeLayoutNode>
		{
			/// <summary>
			/// Children are ordered by element name so sibling placement is stable between layouts.
			/// </summary>
			int IComparer<ClassShapeLayoutNode>.Compare(ClassShapeLayoutNode x, ClassShapeLayoutNode y)
			{
				return x.Shape.Element.Name.CompareTo(y.Shape.Element.Name);
			}
		}

		private static Comparer comparer = new Comparer();

		private ReadOnlyCollection<ClassShapeLayoutNode> children;

		private int childrenWidth;

		private ClassNodeShape shape;

		private ClassShapeLayoutNode parent;

		private ClassShapeLayoutNode root;

		/// <summary>
		/// Gets the children.
		/// </summary>
		/// <value></value>
		internal ReadOnlyCollection<ClassShapeLayoutNode> Children => children;

		/// <summary>
		/// Gets the children width.
		/// </summary>
		/// <value></value>
		internal int ChildrenWidth => childrenWidth;

		/// <summary>
		/// Gets the parent.
		/// </summary>
		/// <value></value>
		internal ClassShapeLayoutNode Parent => parent;

		/// <summary>
		/// Gets the root.
		/// </summary>
		/// <value></value>
		internal ClassShapeLayoutNode Root => root;

		/// <summary>
		/// Gets the shape.
		/// </summary>
		/// <value></value>
		internal ClassNodeShape Shape => shape;

		/// <summary>
		/// Initializes a new instance of the ClassShapeLayoutNode class.
		/// </summary>
		/// <param name="root"></param>
		/// <param name="parent"></param>
		/// <param name="shape"></param>
		internal ClassShapeLayoutNode(ClassShapeLayoutNode root, ClassShapeLayoutNode parent, ClassNodeShape shape)
		{
			// Building a node recursively builds the whole subtree below it, so constructing the
			// root yields the full inheritance tree.
			if (shape == null)
			{
				throw new ArgumentNullException("shape");
			}
			// A null root makes this node the root, and that root is passed down to every
			// descendant.
			this.root = ((root == null) ? this : root);
			this.parent = parent;
			this.shape = shape;
			List<ClassShapeLayoutNode> childrenList = new List<ClassShapeLayoutNode>();
			foreach (Shape aShape in shape.Diagram.AllShapes)
			{
				ClassNodeShape child = aShape as ClassNodeShape;
				if (child != null && child != shape)
				{
					// Assumes every class shape's element is a ClassElement; any other element
					// type would throw here.
					ClassElement element = child.Element as ClassElement;
					if (element.Ancestor == shape.Element)
					{
						childrenList.Add(new ClassShapeLayoutNode(this.root, this, child));
                        // Sums only direct children's widths, with no spacing between them.
                        childrenWidth = childrenWidth + child.Width;
					}
				}
			}
			childrenList.Sort(comparer);
			children = new ReadOnlyCollection<ClassShapeLayoutNode>(childrenList);
		}
	}
}
