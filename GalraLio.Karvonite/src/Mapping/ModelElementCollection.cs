/*
 * Read-only collection of model elements that builds an Id index once at construction, so Find by
 * Id is a dictionary lookup that returns null when no element has that Id.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GalraLio.Karvonite.Mapping {
	public abstract class ModelElementCollection<TElement> : ReadOnlyCollection<TElement> where TElement : ModelElement {
		private Dictionary<int, TElement> elementsById = new Dictionary<int, TElement>();

		internal ModelElementCollection(IList<TElement> list) : base(list) {
			foreach (TElement item in this) {
				// Duplicate Ids make Dictionary.Add throw ArgumentException.
				elementsById.Add(item.Id, item);
			}
		}

		internal TElement Find(int id) {
			TElement element;
			elementsById.TryGetValue(id, out element);
			return element;
		}
	}
}
