/*
 * Common base for model nodes: it reads the Id and Name attributes, registers the element with its
 * model during construction, and offers Initialize and Prepare as empty hooks for subclasses to
 * override.
 */
using System.Xml;

namespace GalraLio.Karvonite.Mapping {
	public abstract class ModelElement {
		private int id;
		private Model model;
		private string name;

		internal ModelElement(Model model, XmlNode node) {
			this.model = model;
			this.id = XmlConvert.ToInt32(node.Attributes["Id"].Value);
			this.name = node.Attributes["Name"].Value;
			model.RegisterElement(this);
		}

		internal virtual void Initialize() { }

		internal virtual void Prepare() { }

		public int Id {
			get {
				return this.id;
			}
		}

		public Model Model {
			get {
				return this.model;
			}
		}

		public string Name {
			get {
				return this.name;
			}
		}
	}
}
