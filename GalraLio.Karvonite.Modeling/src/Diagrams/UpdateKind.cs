namespace GalraLio.Karvonite.Modeling.Diagrams
{
	/// <summary>
	/// What Diagram.Update redoes when a batch of changes ends: Refresh only invalidates the
	/// shapes and raises Updated; Full also adds and removes link shapes first.
	/// </summary>
	internal enum UpdateKind
	{
		Refresh,
		Full
	}
}
