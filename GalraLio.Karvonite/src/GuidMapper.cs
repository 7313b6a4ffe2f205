/*
 * Maps Guid under type id -8. Values are written in the hyphenated 32-digit form and parsed with
 * the Guid constructor.
 */
using System;
using System.Xml;

namespace GalraLio.Karvonite
{
  internal sealed class GuidMapper : PredefinedTypeMapper
  {
    internal GuidMapper()
      : base(-8, typeof(System.Guid))
    {
    }

    internal override object Parse(string value)
    {
      return new Guid(value);
    }

    internal override string Serialize(object obj)
    {
      return XmlConvert.ToString((Guid)obj);
    }
  }
}
