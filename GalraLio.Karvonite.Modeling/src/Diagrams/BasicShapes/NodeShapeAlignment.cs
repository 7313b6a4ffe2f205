namespace GalraLio.Karvonite.Modeling.Diagrams.BasicShapes
{
	/// <summary>
	/// The edge NodeShape.AlignTo lines a shape up with.
	/// </summary>
	public enum NodeShapeAlignment
	{
		Left,
		Top,
		Right,
		Bottom
	}
}
