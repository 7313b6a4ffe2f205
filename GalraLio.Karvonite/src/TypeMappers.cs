using System;
using System.Xml;

namespace GalraLio.Karvonite
{
    /// <summary>
    /// Provides a mapping between a <see cref="String"/> data type and the built-in .NET <see cref="String"/> class.
    /// </summary>
    internal sealed class StringMapper : PredefinedTypeMapper
    {
        internal StringMapper()
            : base(PredefinedTypeId.String, typeof(string))
        {
        }

        internal override object Parse(string value)
        {
            // Strings map through unchanged, so null parses to null.
            return value;
        }

        internal override string Serialize(object obj)
        {
            // A non-string argument yields null instead of throwing.
            return obj as string;
        }
    }

    /// <summary>
    /// Provides a mapping between a byte data type and the built-in .NET byte structure.
    /// </summary>
    internal sealed class ByteMapper : PredefinedTypeMapper
    {
        internal ByteMapper()
            : base(PredefinedTypeId.Byte, typeof(byte))
        {
        }

        internal override object Parse(string value)
        {
            // Culture-sensitive parse, while Serialize uses invariant XmlConvert; out-of-range
            // text such as "256" throws OverflowException.
            return Byte.Parse(value);
        }

        internal override string Serialize(object obj)
        {
            // Unboxing requires a boxed byte; any other boxed type throws InvalidCastException.
            return XmlConvert.ToString((byte) obj);
        }
    }
}
