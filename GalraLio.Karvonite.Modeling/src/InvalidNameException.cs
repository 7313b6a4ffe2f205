using System;

namespace GalraLio.Karvonite.ModelDesigner {
	/// <summary>
	/// Thrown when an element is given a name that is not valid, already used, or cannot be changed.
	/// </summary>
	[Serializable]
	public class InvalidNameException : Exception {
		public InvalidNameException(string message)
			: base(message) {
		}
	}
}
