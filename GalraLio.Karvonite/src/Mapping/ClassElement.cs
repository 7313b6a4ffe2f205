/*
 * Describes one mapped class read from a model XML node: it resolves the named type, its
 * parameterless constructor and its declared properties, then links itself into the class
 * hierarchy. The model drives three stages. The constructor reads the XML, Initialize links the
 * base class, the derived classes and the full property list, and Prepare derives flags from the
 * properties' mapping kinds. Each stage reads state that earlier stages set on other elements, so
 * every element must finish one stage before any element starts the next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace GalraLio.Karvonite.Mapping {
	public sealed class ClassElement : ModelElement {
		private static readonly Type[] EmptyTypes = new Type[0];
		private ClassElement baseClass;
		private ConstructorInfo constructorInfo;
		private PropertyElementCollection declaredProperties;
		private ClassElementCollection derivedClasses;
		private bool hasCascadeDelete;
		private bool hasDomainTypes;
		private Type mappedType;
		private PropertyElementCollection properties;
		private bool supportsChangeTracking;

		internal ClassElement(Model model, XmlNode classNode)
			: base(model, classNode) {
			string typeName = classNode.Attributes["Type"].Value;
			// Type.GetType resolves an unqualified name only in the calling assembly and mscorlib,
			// so types from other assemblies need an assembly-qualified name in the Type
			// attribute.
			this.mappedType = Type.GetType(typeName);
			if (this.mappedType == null) {
				throw new ModelException(String.Format(CultureInfo.InvariantCulture, "The type '{0}' could not be found.", typeName));
			}
			// Abstract types are never instantiated, so they skip the constructor check and keep a
			// null ConstructorInfo; for other types a non-public parameterless constructor is
			// accepted.
			if (!this.mappedType.IsAbstract) {
				this.constructorInfo = this.mappedType.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, ClassElement.EmptyTypes, null);
				if (this.constructorInfo == null) {
					throw new ModelException(String.Format(CultureInfo.InvariantCulture, "The type '{0}' has no default constructor.", typeName));
				}
			}
			this.supportsChangeTracking = typeof(INotifyObjectChanged).IsAssignableFrom(this.mappedType);
			// mappedType must be set before this call because each PropertyElement constructor
			// reflects over its declaring class's MappedType; a missing Properties child gives a
			// null node and makes the loop throw.
			this.PopulateDeclaredProperties(classNode["Properties"]);
		}

		private void InitializeDerivedClasses() {
			List<ClassElement> elements = new List<ClassElement>();
			foreach (ClassElement element in this.Model.Classes) {
				// Matches every mapped descendant, direct or indirect, and also any mapped class
				// that implements this type when it is an interface; the class itself is excluded.
				if (element != this && this.MappedType.IsAssignableFrom(element.MappedType)) {
					elements.Add(element);
				}
			}
			this.derivedClasses = new ClassElementCollection(elements);
		}

		private void InitializeProperties() {
			List<PropertyElement> elements = new List<PropertyElement>();
			// The walk follows each ancestor's own BaseClass, which stays null until that
			// ancestor's Initialize has run, so an ancestor initialized later cuts the chain
			// short. Inserting at index 0 puts base-class properties first but reverses each
			// class's declared order: if A declares a1, a2 and B : A declares b1, b2, B gets a2,
			// a1, b2, b1.
			for (ClassElement declaringClass = this; declaringClass != null; declaringClass = declaringClass.BaseClass) {
				foreach (PropertyElement element in declaringClass.DeclaredProperties) {
					elements.Insert(0, element);
				}
			}
			this.properties = new PropertyElementCollection(elements);
		}

		private void PopulateDeclaredProperties(XmlNode propertyNodes) {
			List<PropertyElement> elements = new List<PropertyElement>();
			foreach (XmlNode node in propertyNodes.ChildNodes) {
				PropertyElement element = new PropertyElement(this, node);
				elements.Add(element);
			}
			this.declaredProperties = new PropertyElementCollection(elements);
		}

		internal bool SupportsChangeTracking {
			get {
				return this.supportsChangeTracking;
			}
		}

		internal ConstructorInfo ConstructorInfo {
			get {
				return this.constructorInfo;
			}
		}

		internal bool HasCascadeDelete {
			get {
				return this.hasCascadeDelete;
			}
		}

		internal bool HasDomainTypes {
			get {
				return this.hasDomainTypes;
			}
		}

		internal override void Initialize() {
			base.Initialize();
			// Only the immediate .NET base type is looked up, so an unmapped intermediate class
			// leaves BaseClass null even if a further ancestor is mapped; Find throws when
			// BaseType is null.
			this.baseClass = this.Model.Classes.Find(this.MappedType.BaseType);
			this.InitializeDerivedClasses();
			this.InitializeProperties();
		}

		internal override void Prepare() {
			base.Prepare();
			// Depends on each property's MappingKind, which PropertyElement.Initialize sets, so
			// Prepare must follow the Initialize of all properties; inherited properties count
			// too.
			foreach (PropertyElement property in this.Properties) {
				this.hasDomainTypes = property.MappingKind == MappingKind.DomainClass ||
					(property.MappingKind == MappingKind.Collection && property.CollectionItemMappingKind == MappingKind.DomainClass);
				if (this.hasDomainTypes) {
					break;
				}
			}
			foreach (PropertyElement property in this.Properties) {
				if (property.PropagateRemove) {
					this.hasCascadeDelete = true;
					break;
				}
			}
		}

		public ClassElement BaseClass {
			get {
				return this.baseClass;
			}
		}

		public PropertyElementCollection DeclaredProperties {
			get {
				return this.declaredProperties;
			}
		}

		public ClassElementCollection DerivedClasses {
			get {
				return this.derivedClasses;
			}
		}

		public Type MappedType {
			get {
				return this.mappedType;
			}
		}

		public PropertyElementCollection Properties {
			get {
				return this.properties;
			}
		}
	}
}
