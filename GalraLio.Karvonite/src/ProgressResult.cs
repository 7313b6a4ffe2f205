namespace GalraLio.Karvonite
{
	/// <summary>
	/// Represents a result of progress notification.
	/// </summary>
	public enum ProgressResult
	{
		/// <summary>
		/// Continues the current action.
		/// </summary>
		Continue = 0,

		/// <summary>
		/// Cancels the current action.
		/// </summary>
		Cancel = 1
	}
}
