using System;
using System.ComponentModel;
using System.Xml;
using GalraLio.Karvonite.Modeling.Diagrams.ClassDiagram;

namespace GalraLio.Karvonite.Modeling {
	/// <summary>
	/// A namespace of an assembly, holding classes and comments, with the class diagram that shows
	/// them. Its name may be dotted, e.g. "Shop.Orders".
	/// </summary>
	[DisplayName("Namespace")]
	public sealed class NamespaceElement : ModelElement {
		private ClassDiagram classDiagram;
		private XmlNode diagramNode;

		/// <summary>
		/// The element registers itself once its diagram exists, so handlers of ElementAdded find
		/// the diagram.
		/// </summary>
		public NamespaceElement(AssemblyElement parent)
			: base(parent) {
			this.classDiagram = new ClassDiagram(this);
			Model.AddElement(this);
		}

		/// <summary>
		/// The diagram is read in OnResurrectCore, because its shapes need every element of the
		/// model registered.
		/// </summary>
		internal NamespaceElement(Model model, AssemblyElement parent, XmlNode node)
			: base(model, parent, node) {
		}

		internal override void AcceptChanges() {
			if(this.classDiagram != null) {
				this.classDiagram.AcceptChanges();
			}
		}

		protected override bool IsValidName(string name) {
			foreach(string part in name.Split('.')) {
				if(!NameService.IsValidName(part)) {
					return false;
				}
			}
			return true;
		}

		protected override void OnRead(XmlNode node) {
			base.OnRead(node);
			foreach(XmlNode classNode in node["Classes"]) {
				new ClassElement(Model, this, classNode);
			}
			foreach(XmlNode commentNode in node["Comments"]) {
				new CommentElement(Model, this, commentNode);
			}
			this.diagramNode = node["Diagram"];
		}

		protected override void OnResurrectCore() {
			if(this.diagramNode != null) {
				this.classDiagram = new ClassDiagram(this, this.diagramNode);
				this.diagramNode = null;
			}
			else {
				this.classDiagram = new ClassDiagram(this);
			}
		}

		/// <summary>
		/// Classes go alone under Classes, where the object space reads every child as a class;
		/// comments and the diagram are written after them.
		/// </summary>
		protected override void OnWrite(XmlWriter writer) {
			base.OnWrite(writer);
			writer.WriteStartElement("Classes");
			foreach(ClassElement classElement in Elements.GetItems(typeof(ClassElement))) {
				classElement.Write(writer);
			}
			writer.WriteEndElement();
			writer.WriteStartElement("Comments");
			foreach(CommentElement comment in Elements.GetItems(typeof(CommentElement))) {
				comment.Write(writer);
			}
			writer.WriteEndElement();
			this.classDiagram.Write(writer);
		}

		protected override bool PerformDefaultRegistration {
			get {
				return false;
			}
		}

		[Browsable(false)]
		public AssemblyElement Assembly {
			get {
				return Parent as AssemblyElement;
			}
		}

		public override bool CanParent(Type type) {
			return type == typeof(ClassElement) || type == typeof(CommentElement);
		}

		[Browsable(false)]
		public ClassDiagram ClassDiagram {
			get {
				return this.classDiagram;
			}
		}
	}
}
