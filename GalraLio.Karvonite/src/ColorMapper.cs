/*
 * Turns a Color into the invariant-culture decimal text of its packed ARGB integer and back, as
 * the predefined mapper with type id -4.
 */
using System.Drawing;
using System.Globalization;

namespace GalraLio.Karvonite
{
  internal sealed class ColorMapper : PredefinedTypeMapper
  {
    internal ColorMapper()
      : base(-4, typeof(Color))
    {
    }

    internal override object Parse(string value)
    {
      // Non-numeric text throws here, and the binary object's predefined-type paths catch that, so
      // the property keeps its current value.
      int argb = int.Parse(value, CultureInfo.InvariantCulture);
      return Color.FromArgb(argb);
    }

    internal override string Serialize(object obj)
    {
      return ((Color)obj).ToArgb().ToString(CultureInfo.InvariantCulture);
    }
  }
}
