using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GalraLio.Karvonite.Modeling {
	/// <summary>
	/// A read-only view of a list of elements; it follows later changes of the list it wraps.
	/// </summary>
	public sealed class ReadOnlyModelElementCollection<T> : ReadOnlyCollection<T> where T : ModelElement {
		internal ReadOnlyModelElementCollection(IList<T> list)
			: base(list) {
		}
	}
}
