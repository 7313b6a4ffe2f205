/*
 * Maps DateTime under type id -5 to XML text in round-trip mode, so Kind survives. UTC values end
 * in Z, and local ones carry their offset.
 */
using System;
using System.Xml;

namespace GalraLio.Karvonite
{
  internal sealed class DateTimeMapper : PredefinedTypeMapper
  {
    internal DateTimeMapper()
      : base(-5, typeof(DateTime))
    {
    }

    internal override object Parse(string value)
    {
      return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind);
    }

    internal override string Serialize(object obj)
    {
      DateTime d = (DateTime)obj;
      return XmlConvert.ToString(d, XmlDateTimeSerializationMode.RoundtripKind);
    }
  }
}
