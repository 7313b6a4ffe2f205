/*
 * Maps a Char to and from XML text under id -3; Parse keeps only the first character and throws on
 * an empty string.
 */
using System;
using System.Xml;

namespace GalraLio.Karvonite {
	internal sealed class CharMapper : PredefinedTypeMapper {
		internal CharMapper() : base(-3, typeof(Char)) { }

		internal override object Parse(string value) {
			return value[0];
		}

		internal override string Serialize(object obj) {
			return XmlConvert.ToString((Char)obj);
		}
	}
}
