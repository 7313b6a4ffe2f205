namespace GalraLio.Karvonite
{
    using System.Drawing;
    using System.Globalization;

    internal sealed class PointMapper : PredefinedTypeMapper
    {
        internal PointMapper()
            : base((int) PredefinedType.Point, typeof(Point))
        {
        }

        /// <summary>
        /// Expects "x,y"; more than two fragments are ignored, fewer throw. Both Parse and
        /// Serialize use the invariant culture.
        /// </summary>
        internal override object Parse(string value)
        {
            string[] fragments = value.Split(',');
            int x = int.Parse(fragments[0], CultureInfo.InvariantCulture);
            int y = int.Parse(fragments[1], CultureInfo.InvariantCulture);
            return new Point(x, y);
        }

        internal override string Serialize(object obj)
        {
            Point value = (Point) obj;
            // Example: Point(3, -4) is written as "3,-4".
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0},{1}",
                value.X,
                value.Y);
        }
    }
}
