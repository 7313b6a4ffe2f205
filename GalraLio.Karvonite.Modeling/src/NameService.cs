using System;
using System.Collections.Generic;
using System.Globalization;

namespace GalraLio.Karvonite.Modeling {
	internal static class NameService {
		internal const Int32 MaximumLength = 255;

		/// <summary>
		/// Tries serial numbers from 1 upward and rescans after each clash; for prefix "Table" with
		/// Table1 and Table2 taken, it returns Table3, and with no elements, Table1.
		/// </summary>
		internal static String CreateName(IEnumerable<ModelElement> elements, String prefix) {
			Int32 serial = 1;
			Boolean found = false;
			String result = "";
			while (false == found) {
				found = true;
				result = prefix + serial.ToString();
				foreach (ModelElement element in elements) {
					if(0 == String.Compare(element.Name, result, StringComparison.OrdinalIgnoreCase)) {
						found = false;
						serial++;
						break;
					}
				}
			}
			return result;
		}

		internal static Boolean IsValidName(String name) {
			if(null == name) {
				throw new ArgumentNullException("name");
			}		
			//check maximum length
			if(name.Length < 1 || name.Length > MaximumLength) {
				return false;
			}
			//check all characters are allowed
			for(Int32 index = 0; index < name.Length; index++) {
				UnicodeCategory category = Char.GetUnicodeCategory(name[index]);
				//inspect special location: the initial place
				if(0 == index && UnicodeCategory.DecimalDigitNumber == category) {
					return false;
				}
				//according to this C# language specification: http://msdn.microsoft.com/en-us/library/aa664670(vs.71).aspx						
				if(UnicodeCategory.UppercaseLetter != category && 
					UnicodeCategory.LowercaseLetter != category && 
					UnicodeCategory.TitlecaseLetter != category && 
					UnicodeCategory.DecimalDigitNumber != category && '_' != name[index]) {
					// Only letters, decimal digits and underscore are accepted.
					return false;
				}
			}
			return true;
		}
	}
}
