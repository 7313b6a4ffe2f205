/*
 * Converts Double values to and from XML text under id -7 through XmlConvert, which writes
 * infinities and NaN as INF, -INF and NaN.
 */
using System;
using System.Xml;

namespace GalraLio.Karvonite {
	internal sealed class DoubleMapper : PredefinedTypeMapper {
		internal DoubleMapper() : base(-7, typeof(Double)) { }

		internal override object Parse(string value) {
			return XmlConvert.ToDouble(value);
		}

		internal override string Serialize(object obj) {
			return XmlConvert.ToString((Double)obj);
		}
	}
}
