/*
 * Read-only list of class elements, indexed both by Id (through the base collection) and by mapped
 * Type for exact-type lookup.
 */
using System;
using System.Collections.Generic;

namespace GalraLio.Karvonite.Mapping {
	public sealed class ClassElementCollection : ModelElementCollection<ClassElement> {
		private Dictionary<Type, ClassElement> elementsByType = new Dictionary<Type, ClassElement>();

		internal ClassElementCollection(IList<ClassElement> list) : base(list) {
			foreach (ClassElement item in list) {
				// Dictionary.Add throws ArgumentException if two elements map the same Type.
				elementsByType.Add(item.MappedType, item);
			}
		}

		internal bool Contains(Type mappedType) {
			if (mappedType == null) {
				throw new ArgumentNullException("type");
			}
			return this.elementsByType.ContainsKey(mappedType);
		}

		internal ClassElement Find(Type mappedType) {
			if (mappedType == null) {
				throw new ArgumentNullException("mappedType");
			}
			ClassElement element = null;
			// Returns null when the type is not mapped; subclasses and base types of a mapped type
			// do not match.
			this.elementsByType.TryGetValue(mappedType, out element);
			return element;
		}
	}
}
