/*
 * Stores a System.Drawing rectangle as four comma-separated invariant-culture integers under
 * mapper id -13, and Parse reads back the text Serialize writes.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace GalraLio.Karvonite {
	internal sealed class RectangleMapper : PredefinedTypeMapper {
		internal RectangleMapper() : base(-13, typeof(Rectangle)) { }

		internal override object Parse(string value) {
			// Expects "x,y,width,height", for example "10,20,300,200"; Serialize writes Left and
			// Top as x and y.
			string[] values = value.Split(',');
			// With fewer than four parts this throws IndexOutOfRangeException, and any parts after
			// the fourth are ignored. Each part must parse as an Int32, or Int32.Parse throws.
			int x = Int32.Parse(values[0], CultureInfo.InvariantCulture);
			int y = Int32.Parse(values[1], CultureInfo.InvariantCulture);
			int width = Int32.Parse(values[2], CultureInfo.InvariantCulture);
			int height = Int32.Parse(values[3], CultureInfo.InvariantCulture);
			return new Rectangle(x, y, width, height);
		}

		internal override string Serialize(object obj) {
			Rectangle rectangle = (Rectangle)obj;
			return String.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
		}
	}
}
