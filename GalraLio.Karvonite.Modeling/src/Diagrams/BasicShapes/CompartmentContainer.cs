using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Xml;

namespace GalraLio.Karvonite.Modeling.Diagrams.BasicShapes
{
	/// <summary>
	/// The compartments of a compartmentized shape, in the order they were added, which is the
	/// order they are drawn in. Lookups by element go through the compartments in that order and
	/// the first hit wins.
	/// </summary>
	public sealed class CompartmentContainer
	{
		private Collection<Compartment> compartments = new Collection<Compartment>();
		private CompartmentizedNodeShape owner;
		private ReadOnlyCollection<Compartment> readOnlyCompartments;

		internal CompartmentContainer(CompartmentizedNodeShape owner)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}
			this.owner = owner;
			this.readOnlyCompartments = new ReadOnlyCollection<Compartment>(compartments);
		}

		/// <summary>
		/// The new compartment lists the owner element's children whose exact type is one of
		/// elementTypes.
		/// </summary>
		internal Compartment AddCompartment(string name, params Type[] elementTypes)
		{
			Compartment compartment = new Compartment(this, name, elementTypes);
			compartments.Add(compartment);
			return compartment;
		}

		/// <summary>
		/// The union of the compartments drawn last, that is those with elements while the owner
		/// is expanded; empty when none is.
		/// </summary>
		internal Rectangle Bounds
		{
			get
			{
				Rectangle bounds = Rectangle.Empty;
				if (!owner.IsExpanded)
				{
					return bounds;
				}
				foreach (Compartment compartment in compartments)
				{
					if (compartment.ElementCount == 0)
					{
						continue;
					}
					bounds = bounds.IsEmpty ? compartment.Bounds : Rectangle.Union(bounds, compartment.Bounds);
				}
				return bounds;
			}
		}

		/// <summary>
		/// Drops the drawn rows of every compartment; the next draw lays them out again.
		/// </summary>
		internal void Clear()
		{
			foreach (Compartment compartment in compartments)
			{
				compartment.Clear();
			}
		}

		internal ReadOnlyCollection<Compartment> Compartments
		{
			get { return readOnlyCompartments; }
		}

		/// <summary>
		/// Looks at the model, not at the drawn rows, so it also finds elements of collapsed
		/// compartments and shapes.
		/// </summary>
		internal bool ContainsElement(ModelElement element)
		{
			foreach (Compartment compartment in compartments)
			{
				foreach (ModelElement compartmentElement in compartment.Elements)
				{
					if (compartmentElement == element)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The rows of every compartment in drawing order.
		/// </summary>
		internal CompartmentItem[] GetAllItems()
		{
			List<CompartmentItem> items = new List<CompartmentItem>();
			foreach (Compartment compartment in compartments)
			{
				items.AddRange(compartment.Items);
			}
			return items.ToArray();
		}

		internal Rectangle GetBounds(ModelElement element)
		{
			foreach (Compartment compartment in compartments)
			{
				Rectangle bounds = compartment.GetBounds(element);
				if (!bounds.IsEmpty)
				{
					return bounds;
				}
			}
			return Rectangle.Empty;
		}

		internal DragDescriptor GetDragInfo(ModelElement element)
		{
			foreach (Compartment compartment in compartments)
			{
				DragDescriptor descriptor = compartment.GetDragInfo(element);
				if (descriptor != null)
				{
					return descriptor;
				}
			}
			return null;
		}

		internal Rectangle GetEditBounds(ModelElement element)
		{
			foreach (Compartment compartment in compartments)
			{
				Rectangle bounds = compartment.GetEditBounds(element);
				if (!bounds.IsEmpty)
				{
					return bounds;
				}
			}
			return Rectangle.Empty;
		}

		internal ModelElement GetElementAt(int x, int y)
		{
			foreach (Compartment compartment in compartments)
			{
				ModelElement element = compartment.GetElementAt(x, y);
				if (element != null)
				{
					return element;
				}
			}
			return null;
		}

		internal CompartmentizedNodeShape Owner
		{
			get { return owner; }
		}

		/// <summary>
		/// Restores the expanded state of each compartment by name; names that no compartment has
		/// are skipped.
		/// </summary>
		internal void Read(XmlNode node)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node");
			}
			if (node.Name != "CompartmentContainer")
			{
				throw new InvalidOperationException("Invalid node.");
			}
			foreach (XmlNode compartmentNode in node.ChildNodes)
			{
				string name = compartmentNode.Attributes["Name"].Value;
				foreach (Compartment compartment in compartments)
				{
					if (compartment.Name == name)
					{
						if (XmlConvert.ToBoolean(compartmentNode.Attributes["IsExpanded"].Value))
						{
							compartment.Expand();
						}
						else
						{
							compartment.Collapse();
						}
					}
				}
			}
		}

		internal void Write(XmlWriter writer)
		{
			writer.WriteStartElement("CompartmentContainer");
			foreach (Compartment compartment in compartments)
			{
				compartment.Write(writer);
			}
			writer.WriteEndElement();
		}
	}
}
