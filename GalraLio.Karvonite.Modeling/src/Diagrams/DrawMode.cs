namespace GalraLio.Karvonite.Modeling.Diagrams
{
	/// <summary>
	/// The target a diagram is drawn for. Surface is the interactive modeling surface, which shows
	/// focus frames, resize handles and selected compartment items; Export is an image or a printed
	/// page, which leaves them out.
	/// </summary>
	internal enum DrawMode
	{
		Surface,
		Export
	}
}
