using System;
using System.Drawing;

namespace GalraLio.Karvonite.Modeling.Diagrams.BasicShapes
{
	/// <summary>
	/// A color with a solid brush and a one-pixel pen of that color, created together and disposed
	/// together.
	/// </summary>
	public sealed class PaintSet : IDisposable
	{
		private SolidBrush brush;
		private Color color;
		private Pen pen;

		public PaintSet(Color color)
		{
			this.color = color;
			this.brush = new SolidBrush(color);
			this.pen = new Pen(color);
		}

		public Brush Brush
		{
			get { return brush; }
		}

		public Color Color
		{
			get { return color; }
		}

		public void Dispose()
		{
			brush.Dispose();
			pen.Dispose();
		}

		public Pen Pen
		{
			get { return pen; }
		}
	}
}
