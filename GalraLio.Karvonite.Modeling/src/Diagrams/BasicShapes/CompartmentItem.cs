using System;
using System.Drawing;

namespace GalraLio.Karvonite.Modeling.Diagrams.BasicShapes
{
	/// <summary>
	/// One row of a compartment as it was last drawn: the element it shows, the row bounds used for
	/// hit tests, the bounds of the in-place editor and the measured text size used for error
	/// lines. Rows are rebuilt on every draw.
	/// </summary>
	internal sealed class CompartmentItem
	{
		private static Font regularFont = new Font(Diagram.DefaultFontName, 8.25f, FontStyle.Regular);
		private static Brush selectedBrush = new SolidBrush(Color.FromArgb(0, 0, 128));

		private Rectangle bounds;
		private Rectangle editBounds;
		private ModelElement element;
		private Size textSize;

		internal CompartmentItem(string name, Size textSize, Rectangle bounds, ModelElement element, Rectangle editBounds)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			this.textSize = textSize;
			this.bounds = bounds;
			this.element = element;
			this.editBounds = editBounds;
		}

		internal Rectangle Bounds
		{
			get { return bounds; }
		}

		internal Rectangle EditBounds
		{
			get { return editBounds; }
		}

		internal ModelElement Element
		{
			get { return element; }
		}

		/// <summary>
		/// The font item text is drawn and edited with.
		/// </summary>
		internal static Font RegularFont
		{
			get { return regularFont; }
		}

		/// <summary>
		/// The text brush of a selected or highlighted item.
		/// </summary>
		internal static Brush SelectedBrush
		{
			get { return selectedBrush; }
		}

		internal Size TextSize
		{
			get { return textSize; }
		}
	}
}
