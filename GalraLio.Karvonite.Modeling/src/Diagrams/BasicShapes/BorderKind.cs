namespace GalraLio.Karvonite.Modeling.Diagrams.BasicShapes
{
	/// <summary>
	/// The border a compartmentized shape is drawn with.
	/// </summary>
	internal enum BorderKind
	{
		Default,
		Dash,
		Bold,
		BoldDash
	}
}
