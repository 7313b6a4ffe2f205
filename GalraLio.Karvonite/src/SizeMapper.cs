/*
 * Stores a System.Drawing size as "width,height" text under mapper id -15, and Parse reads back
 * what Serialize writes.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace GalraLio.Karvonite {
	internal sealed class SizeMapper : PredefinedTypeMapper {
		internal SizeMapper() : base(-15, typeof(Size)) { }

		internal override object Parse(string value) {
			// Expects "width,height", for example "640,480". Parse and Serialize both use the
			// invariant culture.
			string[] values = value.Split(',');
			// A value with no comma throws IndexOutOfRangeException, and any third or later part
			// is ignored.
			int width = Int32.Parse(values[0], CultureInfo.InvariantCulture);
			int height = Int32.Parse(values[1], CultureInfo.InvariantCulture);
			return new Size(width, height);
		}

		internal override string Serialize(object obj) {
			Size size = (Size)obj;
			return String.Format(CultureInfo.InvariantCulture, "{0},{1}", size.Width, size.Height);
		}
	}
}
