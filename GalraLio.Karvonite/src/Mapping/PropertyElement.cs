/*
 * Describes one mapped member of a class. The constructor binds it by reflection to a property and
 * an optional backing field, and Initialize later decides how its value is stored. Initialize
 * classifies the property type as an enumeration, a predefined type, a domain class or a
 * collection; for collections it also classifies the item type and records the id of the
 * predefined mapper or mapped class involved. GetValue reads through the property getter, while
 * SetValue writes through the backing field when one is named.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

namespace GalraLio.Karvonite.Mapping {
	public sealed class PropertyElement : ModelElement {
		private static BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.NonPublic;
		private static Type genericCollectionType = typeof(ICollection<>);
		private Type collectionItemType;
		private MappingKind collectionItemMappingKind;
		private PredefinedTypeMapper collectionItemTypeMapper;
		private ClassElement declaringClass;
		private FieldInfo fieldInfo;
		private MappingKind mappingKind;
		private int mappedTypeId;
		private bool propagateRemove;
		private PropertyInfo propertyInfo;
		private PredefinedTypeMapper predefinedTypeMapper;

		internal PropertyElement(ClassElement declaringClass, XmlNode propertyNode) : base(declaringClass.Model, propertyNode) {
			this.declaringClass = declaringClass;
			// DeclaredOnly means the property must be declared on this exact class, not inherited;
			// any visibility is accepted.
			this.propertyInfo = declaringClass.MappedType.GetProperty(this.Name, PropertyElement.bindingFlags);
			if (this.propertyInfo == null) {
				throw new ModelException(String.Format(CultureInfo.InvariantCulture, "The type '{0}' does not contain a property named '{1}'.", declaringClass.MappedType.FullName, this.Name));
			}
			// The Field attribute must be present because its Value is read unconditionally; an
			// empty value means there is no backing field.
			XmlAttribute fieldAttribute = propertyNode.Attributes["Field"];
			if (!String.IsNullOrEmpty(fieldAttribute.Value)) {
				this.fieldInfo = declaringClass.MappedType.GetField(fieldAttribute.Value, PropertyElement.bindingFlags);
				if (this.fieldInfo == null) {
					throw new ModelException(String.Format(CultureInfo.InvariantCulture, "The type '{0}' does not contain a field named '{1}'.", declaringClass.MappedType.FullName, fieldAttribute.Value));
				}
			}
			// XmlConvert.ToBoolean accepts true, false, 1 and 0 and throws on anything else.
			this.propagateRemove = XmlConvert.ToBoolean(propertyNode.Attributes["PropagateRemove"].Value);
		}

		internal PredefinedTypeMapper CollectionItemPredefinedTypeMapper {
			get {
				return this.collectionItemTypeMapper;
			}
		}

		internal object GetValue(object obj) {
			return this.propertyInfo.GetValue(obj, null);
		}

		internal int MappedTypeId {
			get {
				return this.mappedTypeId;
			}
		}

		/// <summary>
		/// Must run after every ClassElement has been constructed, because domain-class lookups go
		/// through Model.Classes.
		/// </summary>
		internal override void Initialize() {
			base.Initialize();
			// Enums are checked first and carry id 0.
			if (this.PropertyType.IsEnum) {
				this.mappingKind = MappingKind.Enumeration;
				this.mappedTypeId = 0;
				return;
			}
			if (Model.IsPredefinedType(this.PropertyType)) {
				this.predefinedTypeMapper = PredefinedTypeMapper.GetTypeMapper(this.PropertyType);
				this.mappingKind = MappingKind.PredefinedType;
				this.mappedTypeId = this.predefinedTypeMapper.Id;
				return;
			}
			if (this.PropertyType.IsClass || this.PropertyType.IsGenericType) {
				Type collectionType = null;
				foreach (Type interfaceType in this.PropertyType.GetInterfaces()) {
					// Matches any closed ICollection<T> by comparing the namespace plus generic
					// name with the open type's FullName. For example, List<Order> implements
					// ICollection<Order>, whose Name is ICollection`1 in
					// System.Collections.Generic; that gives
					// System.Collections.Generic.ICollection`1, which matches, with item type
					// Order. Only the first match is used.
					if (interfaceType.Assembly == PropertyElement.genericCollectionType.Assembly && interfaceType.Namespace + "." + interfaceType.Name == PropertyElement.genericCollectionType.FullName) {
						collectionType = interfaceType;
						break;
					}
				}
				// The type is not a collection, so it must itself be a mapped class; Find matches
				// exact types only.
				if (collectionType == null) {
					ClassElement element = this.Model.Classes.Find(this.PropertyType);
					if (element == null) {
						throw new ModelException(String.Format(CultureInfo.InvariantCulture, "The type '{0}' could not be found.", this.PropertyType.FullName));
					}
					this.mappingKind = MappingKind.DomainClass;
					this.mappedTypeId = element.Id;
					return;
				}
				// For collections, mappedTypeId describes the item type and not the property type;
				// enum items leave it at 0.
				this.mappingKind = MappingKind.Collection;
				this.collectionItemType = collectionType.GetGenericArguments()[0];
				if (this.CollectionItemType.IsEnum) {
					this.collectionItemMappingKind = MappingKind.Enumeration;
					return;
				}
				// Item types are tested directly against the mapper registry rather than through
				// Model.IsPredefinedType.
				PredefinedTypeMapper mapper = PredefinedTypeMapper.GetTypeMapper(this.CollectionItemType);
				if (mapper == null) {
					ClassElement element = this.Model.Classes.Find(this.CollectionItemType);
					if (element == null) {
						throw new ModelException(String.Format(CultureInfo.InvariantCulture, "The type '{0}' could not be found.", this.CollectionItemType.FullName));
					}
					this.mappedTypeId = element.Id;
					this.collectionItemMappingKind = MappingKind.DomainClass;
					return;
				}
				this.mappedTypeId = mapper.Id;
				this.collectionItemMappingKind = MappingKind.PredefinedType;
				this.collectionItemTypeMapper = PredefinedTypeMapper.GetTypeMapper(this.CollectionItemType);
			}
		}

		internal PredefinedTypeMapper PredefinedTypeMapper {
			get {
				return this.predefinedTypeMapper;
			}
		}

		/// <summary>
		/// A named backing field takes precedence, which lets properties without a setter be
		/// assigned; with no field and no setter, the value is dropped without error.
		/// </summary>
		internal void SetValue(object obj, object value) {
			if (this.fieldInfo != null) {
				this.fieldInfo.SetValue(obj, value);
				return;
			}
			if (this.propertyInfo.CanWrite) {
				this.propertyInfo.SetValue(obj, value, null);
			}
		}

		public MappingKind CollectionItemMappingKind {
			get {
				return this.collectionItemMappingKind;
			}
		}

		public Type CollectionItemType {
			get {
				return this.collectionItemType;
			}
		}

		public ClassElement DeclaringClass {
			get {
				return this.declaringClass;
			}
		}

		public MappingKind MappingKind {
			get {
				return this.mappingKind;
			}
		}

		public bool PropagateRemove {
			get {
				return this.propagateRemove;
			}
		}

		public Type PropertyType {
			get {
				if (this.propertyInfo != null) {
					return this.propertyInfo.PropertyType;
				}
				return null;
			}
		}
	}
}
