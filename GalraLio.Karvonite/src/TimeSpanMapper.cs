/*
 * Converts TimeSpan values to and from XML Schema duration strings under id -17, so 90 minutes is
 * written as PT1H30M.
 */
using System;
using System.Xml;

namespace GalraLio.Karvonite {
	internal sealed class TimeSpanMapper : PredefinedTypeMapper {
		internal TimeSpanMapper() : base(-17, typeof(TimeSpan)) { }

		internal override object Parse(string value) {
			return XmlConvert.ToTimeSpan(value);
		}

		internal override string Serialize(object obj) {
			TimeSpan timeSpan = (TimeSpan)obj;
			return XmlConvert.ToString(timeSpan);
		}
	}
}
