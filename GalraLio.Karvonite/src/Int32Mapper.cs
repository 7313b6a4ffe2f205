/*
 * Maps Int32 under type id -10 using culture-independent XML number text. Malformed or
 * out-of-range text makes Parse throw.
 */
using System;
using System.Xml;

namespace GalraLio.Karvonite
{
  internal sealed class Int32Mapper : PredefinedTypeMapper
  {
    internal Int32Mapper()
      : base(-10, typeof(System.Int32))
    {
    }

    internal override object Parse(string value)
    {
      return XmlConvert.ToInt32(value);
    }

    internal override string Serialize(object obj)
    {
      return XmlConvert.ToString((int)obj);
    }
  }
}
