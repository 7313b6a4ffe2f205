using System;
using System.ComponentModel;
using System.Xml;
using GalraLio.Karvonite.ModelDesigner;

namespace GalraLio.Karvonite.Modeling {
	/// <summary>
	/// Base of every element of a model. An element is identified by an Id unique in its model, is
	/// named uniquely among its siblings, and writes itself to XML as an element named by its Kind.
	/// </summary>
	public abstract class ModelElement {
		private ModelElementCollection elements;
		private ModelElementErrorCollection errors = new ModelElementErrorCollection();
		private bool expanded;
		private int id;
		private Model model;
		private string name = "";
		private ModelElement parent;
		private bool validating;

		/// <summary>
		/// Creates a root element, such as an assembly.
		/// </summary>
		protected ModelElement(Model model) {
			if(model == null) {
				throw new ArgumentNullException("model");
			}
			this.model = model;
			this.elements = new ModelElementCollection(OnElementAdded, OnElementRemoved);
			this.id = model.GetNewId();
			if(PerformDefaultNameCreation) {
				this.name = NameService.CreateName(model.RootElements, Kind);
			}
			if(PerformDefaultRegistration) {
				model.AddElement(this);
			}
		}

		/// <summary>
		/// Creates a child of parent. The default name is made unique among the parent's elements
		/// before the element joins them.
		/// </summary>
		protected ModelElement(ModelElement parent) {
			if(parent == null) {
				throw new ArgumentNullException("parent");
			}
			this.model = parent.Model;
			this.elements = new ModelElementCollection(OnElementAdded, OnElementRemoved);
			this.id = this.model.GetNewId();
			if(PerformDefaultNameCreation) {
				this.name = NameService.CreateName(parent.Elements, Kind);
			}
			parent.Elements.Add(this);
			if(PerformDefaultRegistration) {
				this.model.AddElement(this);
			}
		}

		/// <summary>
		/// Reads an element; parent is null for root elements. The element always registers
		/// itself, before OnRead reads its children, because the model keeps no other reference.
		/// </summary>
		internal ModelElement(Model model, ModelElement parent, XmlNode node) {
			if(model == null) {
				throw new ArgumentNullException("model");
			}
			if(node == null) {
				throw new ArgumentNullException("node");
			}
			this.model = model;
			this.elements = new ModelElementCollection(OnElementAdded, OnElementRemoved);
			this.id = XmlConvert.ToInt32(node.Attributes["Id"].Value);
			this.name = node.Attributes["Name"].Value;
			XmlAttribute expandedAttribute = node.Attributes["Expanded"];
			if(expandedAttribute != null) {
				this.expanded = XmlConvert.ToBoolean(expandedAttribute.Value);
			}
			if(parent != null) {
				parent.Elements.Add(this);
			}
			model.AddElement(this);
			OnRead(node);
		}

		/// <summary>
		/// A parent change is reported only for registered elements, so an element being built
		/// is announced once, by ElementAdded.
		/// </summary>
		private void OnElementAdded(ModelElement item) {
			item.parent = this;
			if(this.model.FindElement(item.Id) == item) {
				this.model.OnElementParentChanged(new ModelElementEventArgs(item));
			}
		}

		private void OnElementRemoved(ModelElement item) {
			item.parent = null;
			if(this.model.FindElement(item.Id) == item) {
				this.model.OnElementParentChanged(new ModelElementEventArgs(item));
			}
		}

		#region Protected

		/// <summary>
		/// Opens an undo scope named "Set Property 'name'"; EndChangeProperty closes it.
		/// </summary>
		protected void BeginChangeProperty(string propertyName) {
			if(this.model.UndoEngine != null) {
				this.model.UndoEngine.BeginUndoScope(string.Format("Set Property '{0}'", propertyName));
			}
		}

		protected virtual bool CanRename {
			get {
				return true;
			}
		}

		protected void EndChangeProperty() {
			if(this.model.UndoEngine != null) {
				this.model.UndoEngine.EndUndoScope();
			}
			this.model.OnElementPropertyChanged(this);
		}

		/// <summary>
		/// Sets the name without validation or events, for names that come from elsewhere (a file
		/// name, a fixed name).
		/// </summary>
		protected void InitializeName(string name) {
			if(name == null) {
				throw new ArgumentNullException("name");
			}
			this.name = name;
		}

		protected virtual bool IsValidName(string name) {
			return NameService.IsValidName(name);
		}

		/// <summary>
		/// Gives a new name its final form before it is validated; the default keeps it as is.
		/// </summary>
		protected virtual string OnFormatName(string name) {
			return name;
		}

		/// <summary>
		/// Reads what the element adds to the Id, Name and Expanded attributes.
		/// </summary>
		protected virtual void OnRead(XmlNode node) {
		}

		/// <summary>
		/// Runs when the whole model has been read, so other elements can be looked up.
		/// </summary>
		protected virtual void OnResurrectCore() {
		}

		/// <summary>
		/// Writes the element's attributes and then its child nodes.
		/// </summary>
		protected virtual void OnWrite(XmlWriter writer) {
		}

		protected virtual bool PerformDefaultNameCreation {
			get {
				return true;
			}
		}

		protected virtual bool PerformDefaultRegistration {
			get {
				return true;
			}
		}

		/// <summary>
		/// Adds, replaces or, with a null message, clears the error with the given number.
		/// </summary>
		protected void UpdateError(int number, string message) {
			ModelElementError error = this.errors.Find(number);
			if(error != null) {
				if(error.Message == message) {
					return;
				}
				this.errors.Remove(error);
				this.model.OnErrorRemoved(error);
			}
			if(message != null) {
				error = new ModelElementError(this, number, ErrorLevel.Error, message);
				this.errors.Add(error);
				this.model.OnErrorAdded(error);
			}
		}

		protected virtual void ValidateCore() {
		}

		#endregion

		#region Internal

		internal virtual void AcceptChanges() {
		}

		internal virtual string NameKey {
			get {
				return Name;
			}
		}

		internal virtual void OnModelChanged() {
			Validate();
		}

		internal void OnResurrect() {
			OnResurrectCore();
		}

		/// <summary>
		/// Validation can add elements (an inheritance link), which notifies the model again; an
		/// element already validating is skipped then.
		/// </summary>
		internal void Validate() {
			if(this.validating) {
				return;
			}
			this.validating = true;
			try {
				ValidateCore();
			}
			finally {
				this.validating = false;
			}
		}

		internal void Write(XmlWriter writer) {
			writer.WriteStartElement(Kind);
			writer.WriteAttributeString("Id", XmlConvert.ToString(Id));
			writer.WriteAttributeString("Name", Name);
			writer.WriteAttributeString("Expanded", XmlConvert.ToString(Expanded));
			OnWrite(writer);
			writer.WriteEndElement();
		}

		#endregion

		#region Public

		public virtual bool CanParent(Type type) {
			return false;
		}

		/// <summary>
		/// True when element may be moved under this element: its type is accepted and no child
		/// has its name.
		/// </summary>
		public bool CanParent(ModelElement element) {
			if(element == null) {
				throw new ArgumentNullException("element");
			}
			return element != this && CanParent(element.GetType()) && this.elements.Find(element.Name) == null;
		}

		public void Delete() {
			this.model.RemoveElement(this);
		}

		[Browsable(false)]
		public virtual string DisplayName {
			get {
				return Name;
			}
		}

		[Browsable(false)]
		public ModelElementCollection Elements {
			get {
				return this.elements;
			}
		}

		[Browsable(false)]
		public ModelElementErrorCollection Errors {
			get {
				return this.errors;
			}
		}

		/// <summary>
		/// Whether the element's node is expanded in the Model View; saved with the element.
		/// </summary>
		[Browsable(false)]
		public bool Expanded {
			get {
				return this.expanded;
			}
			set {
				this.expanded = value;
			}
		}

		[Description("The identifier of the element, unique in the model.")]
		public virtual int Id {
			get {
				return this.id;
			}
		}

		/// <summary>
		/// The DisplayName attribute of the element's class, e.g. "Class".
		/// </summary>
		[Browsable(false)]
		public string Kind {
			get {
				DisplayNameAttribute attribute =
					(DisplayNameAttribute)Attribute.GetCustomAttribute(GetType(), typeof(DisplayNameAttribute));
				return attribute != null ? attribute.DisplayName : GetType().Name;
			}
		}

		[Browsable(false)]
		public Model Model {
			get {
				return this.model;
			}
		}

		/// <summary>
		/// A new name must be valid, and not used by a sibling; the rename is one undo step.
		/// </summary>
		[Description("The name of the element.")]
		public virtual string Name {
			get {
				return this.name;
			}
			set {
				if(value == null) {
					throw new ArgumentNullException("value");
				}
				string newName = OnFormatName(value);
				if(newName == this.name) {
					return;
				}
				if(!CanRename) {
					throw new InvalidNameException(string.Format("The {0} '{1}' cannot be renamed.", Kind, this.name));
				}
				if(!IsValidName(newName)) {
					throw new InvalidNameException(string.Format("'{0}' is not a valid name.", newName));
				}
				if(this.parent != null) {
					ModelElement other = this.parent.Elements.Find(newName);
					if(other != null && other != this) {
						throw new InvalidNameException(string.Format("The name '{0}' is already used by another element.", newName));
					}
				}
				string oldName = this.name;
				if(this.model.UndoEngine != null) {
					this.model.UndoEngine.BeginUndoScope(string.Format("Rename '{0}' to '{1}'", oldName, newName));
				}
				try {
					this.name = newName;
				}
				finally {
					if(this.model.UndoEngine != null) {
						this.model.UndoEngine.EndUndoScope();
					}
				}
				this.model.OnElementNameChanged(this, oldName, newName);
			}
		}

		[Browsable(false)]
		public ModelElement Parent {
			get {
				return this.parent;
			}
		}

		/// <summary>
		/// Applies the text of an in-place edit on a diagram; by default it renames the element.
		/// </summary>
		public virtual void SetText(string text) {
			Name = text;
		}

		/// <summary>
		/// The shape type that shows the element on a diagram, or null for no shape.
		/// </summary>
		[Browsable(false)]
		public virtual Type ShapeType {
			get {
				return null;
			}
		}

		public override string ToString() {
			return DisplayName;
		}

		#endregion
	}
}
