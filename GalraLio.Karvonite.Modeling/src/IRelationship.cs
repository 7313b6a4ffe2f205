namespace GalraLio.Karvonite.Modeling {
	/// <summary>
	/// An element that links two classes; diagrams draw it as a link from the source to the target.
	/// </summary>
	public interface IRelationship {
		ClassElement Source {
			get;
		}

		ClassElement Target {
			get;
		}
	}
}
