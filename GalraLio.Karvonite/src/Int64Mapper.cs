/*
 * Converts 64-bit integers to and from culture-independent XML schema text, registered under
 * predefined mapper id -11.
 */
using System;
using System.Xml;

namespace GalraLio.Karvonite {
	internal sealed class Int64Mapper : PredefinedTypeMapper {
		internal Int64Mapper() : base(-11, typeof(Int64)) {
		}

		internal override object Parse(string value) {
			return XmlConvert.ToInt64(value);
		}

		internal override string Serialize(object obj) {
			return XmlConvert.ToString((Int64)obj);
		}
	}
}
