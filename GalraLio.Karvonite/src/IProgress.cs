namespace GalraLio.Karvonite
{
	/// <summary>
	/// Enables receiving notifications of progress.
	/// </summary>
	public interface IProgress
	{
		/// <summary>
		/// Specifies the method triggered when progress changes.
		/// </summary>
		ProgressResult OnProgress(int percent);
	}
}
