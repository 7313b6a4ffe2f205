/*
 * Converts Decimal values to and from XML text under id -6 through XmlConvert, so the format does
 * not depend on culture; for example, 1.5 is written as "1.5".
 */
using System;
using System.Xml;

namespace GalraLio.Karvonite {
	internal sealed class DecimalMapper : PredefinedTypeMapper {
		internal DecimalMapper() : base(-6, typeof(Decimal)) { }

		internal override object Parse(string value) {
			return XmlConvert.ToDecimal(value);
		}

		internal override string Serialize(object obj) {
			return XmlConvert.ToString((Decimal)obj);
		}
	}
}
