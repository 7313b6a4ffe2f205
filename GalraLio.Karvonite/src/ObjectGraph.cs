/*
 * Collects an object and every mapped object reachable from it through domain-class properties and
 * domain-class collections. For each one it records whether it was reached through a
 * PropagateRemove property. The root is recorded with false, and an unmapped root yields an empty
 * graph.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GalraLio.Karvonite {
	using GalraLio.Karvonite.Mapping;

	internal sealed class ObjectGraph {
		private Dictionary<object, ObjectGraphItem> items = new Dictionary<object, ObjectGraphItem>();

		internal ObjectGraph(ObjectSpace objectSpace, object obj) {
			if (!objectSpace.Model.Classes.Contains(obj.GetType())) {
				return;
			}
			this.SearchReferences(objectSpace, obj, false);
		}

		private void SearchReferences(ObjectSpace objectSpace, object obj, bool propagateRemove) {
			// The visited check stops cycles, and the first path to reach an object fixes its
			// propagateRemove flag. Keys are compared with the objects' Equals and GetHashCode.
			if (this.items.ContainsKey(obj)) {
				return;
			}
			// Every reached object's exact runtime type must be a mapped class, since classElement
			// is used without a null check.
			ClassElement classElement = objectSpace.Model.Classes.Find(obj.GetType());
			this.items.Add(obj, new ObjectGraphItem(obj, classElement, propagateRemove));
			if (!classElement.HasDomainTypes) {
				return;
			}
			foreach (PropertyElement property in classElement.Properties) {
				if (property.MappingKind == MappingKind.DomainClass) {
					object item = property.GetValue(obj);
					if (item != null) {
						this.SearchReferences(objectSpace, item, property.PropagateRemove);
					}
				} else if (property.MappingKind == MappingKind.Collection && property.CollectionItemMappingKind == MappingKind.DomainClass) {
					IEnumerable collection = property.GetValue(obj) as IEnumerable;
					if (collection != null) {
						foreach (object item in collection) {
							if (item != null) {
								this.SearchReferences(objectSpace, item, property.PropagateRemove);
							}
						}
					}
				}
			}
		}

		internal IEnumerable<ObjectGraphItem> Items {
			get {
				return this.items.Values;
			}
		}
	}
}
