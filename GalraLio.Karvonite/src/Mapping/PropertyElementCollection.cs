/*
 * Read-only, Id-indexed collection of property elements with no behavior beyond its base.
 */
using System.Collections.Generic;

namespace GalraLio.Karvonite.Mapping {
	public sealed class PropertyElementCollection : ModelElementCollection<PropertyElement> {
		internal PropertyElementCollection(IList<PropertyElement> list) : base(list) { }
	}
}
