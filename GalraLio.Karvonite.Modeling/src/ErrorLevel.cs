namespace GalraLio.Karvonite.Modeling {
	/// <summary>
	/// Severity of a <see cref="ModelElementError"/>, from the mildest to the most severe; errors
	/// sort in this order.
	/// </summary>
	public enum ErrorLevel {
		Hint,
		Warning,
		Error,
		FatalError
	}
}
