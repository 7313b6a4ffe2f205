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

    #region TheTypes
    internal sealed class Int16Mapper : PredefinedTypeMapper
    {
        internal Int16Mapper() : base(-9, typeof(Int16)) { }
        internal override object Parse(string value) { return XmlConvert.ToInt16(value); }
        internal override string Serialize(object obj) { return XmlConvert.ToString((Int16)obj); }
    }
    internal sealed class SingleMapper : PredefinedTypeMapper
    {
        internal SingleMapper() : base(-14, typeof(Single)) { }
        /// <summary>
        /// XmlConvert is culture-invariant, so the same text round-trips on any machine locale,
        /// including INF and NaN.
        /// </summary>
        internal override object Parse(string value) { return XmlConvert.ToSingle(value); }
        internal override string Serialize(object obj) { return XmlConvert.ToString((Single)obj); }
    }
    #endregion
}
