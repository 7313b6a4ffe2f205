using System;

namespace GalraLio.Karvonite.Modeling
{
	/// <summary>
	/// Event data that carries a single ModelElementError to error event handlers.
	/// </summary>
	public class ModelElementErrorEventArgs : EventArgs
	{
		private ModelElementError error;

		internal ModelElementErrorEventArgs(ModelElementError error)
		{
			this.error = error;
		}
		
		public ModelElementError Error
		{
			get
			{
				return error;
			}
		}
	}
}
