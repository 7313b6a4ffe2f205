using System;
using System.Drawing;

namespace GalraLio.Karvonite.Modeling.Diagrams.BasicShapes
{
	/// <summary>
	/// The size a node shape gets when it is created. Inherited, so a derived shape class gets its
	/// base class's size unless it declares its own.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public sealed class DefaultSizeAttribute : Attribute
	{
		private Size defaultSize;

		public DefaultSizeAttribute(int width, int height)
		{
			this.defaultSize = new Size(width, height);
		}

		public Size DefaultSize
		{
			get { return defaultSize; }
		}
	}
}
