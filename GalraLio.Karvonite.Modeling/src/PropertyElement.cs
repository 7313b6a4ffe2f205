using System;
using System.ComponentModel;
using System.Xml;

namespace GalraLio.Karvonite.Modeling {
	/// <summary>
	/// A mapped property of a class. It is validated by the rules the object space applies when it
	/// reads the model: the property must be declared by the class's type, readable, of a mappable
	/// type, and either writable or backed by a field.
	/// </summary>
	[DisplayName("Property")]
	public sealed class PropertyElement : ModelElement {
		private string field = "";
		private bool propagateRemove;

		public PropertyElement(ClassElement parent)
			: base(parent) {
		}

		internal PropertyElement(Model model, ClassElement parent, XmlNode node)
			: base(model, parent, node) {
		}

		/// <summary>
		/// The nearest ancestor class in the model whose type declares a property of this name, or
		/// null.
		/// </summary>
		private ClassElement FindDeclaringAncestor(ClassElement classElement) {
			for(ClassElement ancestor = classElement.Ancestor; ancestor != null; ancestor = ancestor.Ancestor) {
				if(ancestor.MappedType != null && ancestor.MappedType.GetDeclaredProperty(Name) != null) {
					return ancestor;
				}
			}
			return null;
		}

		protected override void OnRead(XmlNode node) {
			base.OnRead(node);
			this.field = node.Attributes["Field"].Value;
			this.propagateRemove = XmlConvert.ToBoolean(node.Attributes["PropagateRemove"].Value);
		}

		/// <summary>
		/// Field and PropagateRemove are always written; the object space requires both.
		/// </summary>
		protected override void OnWrite(XmlWriter writer) {
			base.OnWrite(writer);
			writer.WriteAttributeString("Field", this.field);
			writer.WriteAttributeString("PropagateRemove", XmlConvert.ToString(this.propagateRemove));
		}

		/// <summary>
		/// Without a mapped type for the class nothing can be checked (the class reports it), so
		/// every error is cleared. A collection is filled in place when read, so it needs no field
		/// even when it cannot be written.
		/// </summary>
		protected override void ValidateCore() {
			ClassElement declaringClass = Parent as ClassElement;
			IMappedType mappedType = declaringClass != null ? declaringClass.MappedType : null;
			IMappedProperty mappedProperty = MappedProperty;
			string notFound = null;
			string alreadyDeclared = null;
			string fieldRequired = null;
			string fieldNotFound = null;
			string cannotBeMapped = null;
			string typeCannotBeMapped = null;
			string writeOnly = null;
			if(mappedType != null && mappedProperty == null) {
				ClassElement ancestor = FindDeclaringAncestor(declaringClass);
				if(ancestor != null) {
					alreadyDeclared = string.Format("The property '{0}' is already declared in the base class '{1}'.", Name, ancestor.FullName);
				}
				else {
					notFound = string.Format("The property '{0}' could not be found in the class '{1}'.", Name, mappedType.FullDisplayName);
				}
			}
			if(mappedProperty != null) {
				IReflectedType propertyType = mappedProperty.PropertyType;
				if(!mappedProperty.CanRead) {
					writeOnly = string.Format("The property '{0}' cannot be write-only.", Name);
				}
				if(this.field.Length > 0) {
					if(mappedType.GetDeclaredField(this.field) == null) {
						fieldNotFound = string.Format("The field '{0}' could not be found in the class '{1}'.", this.field, mappedType.FullDisplayName);
					}
				}
				else if(!mappedProperty.CanWrite && !propertyType.IsCollection) {
					fieldRequired = string.Format("The property '{0}' is read-only: a field is required.", Name);
				}
				// Enums and predefined types map directly; any other array or collection is checked
				// before the type itself, because generic types are never mappable.
				if(!propertyType.IsEnum && !propertyType.IsPredefined) {
					if(propertyType.IsArray) {
						cannotBeMapped = string.Format("The property '{0}' cannot be mapped: arrays are not supported, use a collection.", Name);
					}
					else if(propertyType.IsCollection) {
						if(!Model.IsMappableType(propertyType.CollectionItemType)) {
							typeCannotBeMapped = string.Format("The item type '{0}' of the property '{1}' cannot be mapped.", propertyType.CollectionItemType.FullDisplayName, Name);
						}
					}
					else if(!Model.IsMappableType(propertyType)) {
						typeCannotBeMapped = string.Format("The type '{0}' of the property '{1}' cannot be mapped.", propertyType.FullDisplayName, Name);
					}
				}
			}
			UpdateError(ModelElementError.PropertyNotFound, notFound);
			UpdateError(ModelElementError.PropertyAlreadyDeclared, alreadyDeclared);
			UpdateError(ModelElementError.PropertyFieldRequired, fieldRequired);
			UpdateError(ModelElementError.PropertyFieldNotFound, fieldNotFound);
			UpdateError(ModelElementError.PropertyCannotBeMapped, cannotBeMapped);
			UpdateError(ModelElementError.PropertyTypeCannotBeMapped, typeCannotBeMapped);
			UpdateError(ModelElementError.PropertyCannotBeWriteOnly, writeOnly);
		}

		/// <summary>
		/// <para>Gets or sets the field that stores the value of the property.</para>
		/// </summary>
		[Category("Common")]
		[DefaultValue("")]
		[Description("The field that stores the value of the property; required when the property cannot be written.")]
		public string Field {
			get {
				return this.field;
			}
			set {
				if(value == null) {
					value = "";
				}
				if(value != this.field) {
					BeginChangeProperty("Field");
					this.field = value;
					EndChangeProperty();
				}
			}
		}

		/// <summary>
		/// The property declared by the mapped type of the class, or null.
		/// </summary>
		[Browsable(false)]
		public IMappedProperty MappedProperty {
			get {
				ClassElement declaringClass = Parent as ClassElement;
				if(declaringClass == null || declaringClass.MappedType == null) {
					return null;
				}
				return declaringClass.MappedType.GetDeclaredProperty(Name);
			}
		}

		/// <summary>
		/// <para>Gets or sets whether removing an object also removes the objects this property
		/// refers to.</para>
		/// </summary>
		[Category("Common")]
		[DefaultValue(false)]
		[DisplayName("Propagate Remove")]
		[Description("Indicates whether removing an object also removes the objects this property refers to.")]
		public bool PropagateRemove {
			get {
				return this.propagateRemove;
			}
			set {
				if(value != this.propagateRemove) {
					BeginChangeProperty("Propagate Remove");
					this.propagateRemove = value;
					EndChangeProperty();
				}
			}
		}
	}
}
