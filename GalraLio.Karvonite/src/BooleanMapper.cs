/*
 * Converts bool values to and from text for the predefined Boolean type.
 */
namespace GalraLio.Karvonite
{
    using System.Xml;

    internal sealed class BooleanMapper : PredefinedTypeMapper
    {
        internal BooleanMapper()
            : base((int) PredefinedType.Boolean, typeof(bool))
        {
        }

        internal override object Parse(string value)
        {
            // bool.Parse ignores case, so it accepts the lowercase text Serialize writes, but it
            // rejects "1" and "0".
            return bool.Parse(value);
        }

        internal override string Serialize(object obj)
        {
            return System.Xml.XmlConvert.ToString((bool) obj);
        }
    }
}
