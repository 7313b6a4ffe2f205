/*
 * A named, collapsible section of a shape that lists the owning element's child elements of chosen
 * runtime types as CompartmentItem rows. Elements is recomputed from the owner on every read,
 * while Items, NameBounds and TextSize are filled in from outside, so Bounds, hit tests and
 * lookups reflect only the last items stored. Toggle flips the expanded state and asks the diagram
 * to repaint; Write persists only the name and the expanded flag.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace GalraLio.Karvonite.Modeling.Diagrams.BasicShapes
{
	public sealed class Compartment
	{
		private CompartmentContainer container;
		private Boolean isExpanded = true;
		private ReadOnlyCollection<Type> elementTypes;
		private String name;
		/// <summary>
		/// GetItem matches items by reference and GetItemAt scans them in order, so where bounds
		/// overlap the earliest item wins.
		/// </summary>
		private Collection<CompartmentItem> items = new Collection<CompartmentItem>();
		private Rectangle nameBounds;
		private Size textSize;

		internal Compartment(CompartmentContainer container, String name, params Type[] elementTypes)
		{
			if(container == null)
			{
				throw new ArgumentNullException("container");
			}

			if(name == null)
			{
				throw new ArgumentNullException("name");
			}

			if(name.Trim().Length == 0)
			{
				throw new ArgumentException("A compartment must have a name.", "name");
			}

			if(elementTypes == null)
			{
				throw new ArgumentNullException("elementTypes");
			}

			this.container = container;
			this.name = name;
			this.elementTypes = new ReadOnlyCollection<Type>(elementTypes);
		}

		internal Rectangle Bounds
		{
			get
			{
				// Starts from the name row and grows to cover every item; with no items the result
				// is just NameBounds.
				Rectangle rectangle = nameBounds;

				foreach(CompartmentItem item in items)
				{
					rectangle = Rectangle.Union(rectangle, item.Bounds);
				}

				return rectangle;
			}
		}

		internal void Clear()
		{
			items.Clear();
		}

		internal void Collapse()
		{
			isExpanded = false;
		}

		internal CompartmentContainer Container
		{
			get
			{
				return container;
			}
		}

		internal int ElementCount
		{
			get
			{
				int count = 0;

				// Counts by walking Elements, so each read rescans all of the owner's elements.
				foreach(ModelElement element in Elements)
				{
					count++;
				}

				return count;
			}
		}

		internal IEnumerable<ModelElement> Elements
		{
			get
			{
				foreach(ModelElement element in container.Owner.Element.Elements)
				{
					// The match is on exact runtime type: an element whose type derives from a
					// listed type is not included.
					if(elementTypes.Contains(element.GetType()))
					{
						yield return element;
					}
				}
			}
		}

		internal ReadOnlyCollection<Type> ElementTypes
		{
			get
			{
				return elementTypes;
			}
		}

		internal void Expand()
		{
			isExpanded = true;
		}

		internal CompartmentItem FirstItem
		{
			get
			{
				// Requires at least one item; on an empty list this throws
				// ArgumentOutOfRangeException, as LastItem does.
				return items[0];
			}
		}

		internal DragDescriptor GetDragInfo(ModelElement element)
		{
			// Returns null when the element has no item in this compartment.
			CompartmentItem item = GetItem(element);

			if(item != null)
			{
				return new DragDescriptor(item.Bounds);
			}
			else
			{
				return null;
			}
		}

		internal Rectangle GetBounds(ModelElement element)
		{
			CompartmentItem item = GetItem(element);

			if(item != null)
			{
				return item.Bounds;
			}
			else
			{
				// Rectangle.Empty is returned when the element has no item in this compartment.
				return Rectangle.Empty;
			}
		}

		internal Rectangle GetEditBounds(ModelElement element)
		{
			CompartmentItem item = GetItem(element);

			if(item != null)
			{
				return item.EditBounds;
			}
			else
			{
				return Rectangle.Empty;
			}
		}

		internal ModelElement GetElementAt(Int32 x, Int32 y)
		{
			CompartmentItem item = GetItemAt(x, y);

			if(item != null)
			{
				return item.Element;
			}
			else
			{
				return null;
			}
		}

		internal CompartmentItem GetItem(ModelElement element)
		{
			foreach (CompartmentItem item in items)
			{
				if (item.Element == element)
				{
					return item;
				}
			}

			return null;
		}

		internal CompartmentItem GetItemAt(Int32 x, Int32 y)
		{
			foreach(CompartmentItem item in items)
			{
				if(item.Bounds.Contains(x, y))
				{
					return item;
				}
			}

			return null;
		}

		internal Boolean HitTestCollapseExpandSymbol(Int32 x, Int32 y)
		{
			return NameBounds.Contains(x, y);
		}

		internal Collection<CompartmentItem> Items
		{
			get
			{
				return items;
			}
		}

		internal Boolean IsExpanded
		{
			get
			{
				return isExpanded;
			}
		}

		internal CompartmentItem LastItem
		{
			get
			{
				return items[items.Count - 1];
			}
		}

		internal String Name
		{
			get
			{
				return name;
			}
		}

		internal Rectangle NameBounds
		{
			get
			{
				return nameBounds;
			}
			set
			{
				nameBounds = value;
			}
		}

		internal Size TextSize
		{
			get
			{
				return textSize;
			}
			set
			{
				textSize = value;
			}
		}

		internal void Toggle()
		{
			isExpanded = !isExpanded;

			// Expand and Collapse only set the flag, but Toggle also invalidates the owning
			// diagram so the new state is redrawn.
			container.Owner.Diagram.Invalidate();
		}

		internal void Write(XmlWriter writer)
		{
			// Only the name and expanded state are written; items and element types are not
			// persisted.
			writer.WriteStartElement("Compartment");
			
			writer.WriteAttributeString("Name",       Name);
			writer.WriteAttributeString("IsExpanded", XmlConvert.ToString(IsExpanded));

			writer.WriteEndElement();
		}
	}
}
