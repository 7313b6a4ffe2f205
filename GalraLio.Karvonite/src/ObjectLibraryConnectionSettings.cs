/*
 * Immutable connection options (file name, access mode and timeout), validated once in the full
 * constructor; the shorter constructors chain to it with ReadWrite and a timeout of 0.
 */
using System;

namespace GalraLio.Karvonite {
	public sealed class ObjectLibraryConnectionSettings {
		private ObjectLibraryAccessMode accessMode;
		private string fileName;
		private int timeout;

		public ObjectLibraryConnectionSettings(string fileName) : this(fileName, ObjectLibraryAccessMode.ReadWrite) { }

		public ObjectLibraryConnectionSettings(string fileName, ObjectLibraryAccessMode accessMode) : this(fileName, accessMode, 0) { }

		public ObjectLibraryConnectionSettings(string fileName, ObjectLibraryAccessMode accessMode, int timeout) {
			if (fileName == null) {
				throw new ArgumentNullException("fileName");
			}
			// The range check assumes ReadWrite and ExclusiveRead are the lowest and highest enum
			// values.
			if (accessMode < ObjectLibraryAccessMode.ReadWrite || accessMode > ObjectLibraryAccessMode.ExclusiveRead) {
				throw new ArgumentOutOfRangeException("accessMode");
			}
			// Zero is accepted; only negative values are rejected.
			if (timeout < 0) {
				throw new ArgumentOutOfRangeException("timeout", "The value in the timeout parameter is less than zero.");
			}
			this.accessMode = accessMode;
			// Trimming happens after the null check, so a whitespace-only name is stored as an
			// empty string rather than rejected.
			this.fileName = fileName.Trim();
			this.timeout = timeout;
		}

		public ObjectLibraryAccessMode AccessMode {
			get {
				return this.accessMode;
			}
		}

		public string FileName {
			get {
				return this.fileName;
			}
		}

		public int Timeout {
			get {
				return this.timeout;
			}
		}
	}
}
