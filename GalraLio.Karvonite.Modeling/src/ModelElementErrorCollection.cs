using System;
using System.Collections;
using System.Collections.Generic;

namespace GalraLio.Karvonite.Modeling {
	/// <summary>
	/// The errors of one element, at most one per error number, kept sorted by level and number.
	/// </summary>
	public sealed class ModelElementErrorCollection : IEnumerable<ModelElementError> {
		private List<ModelElementError> errors = new List<ModelElementError>();

		internal ModelElementErrorCollection() {
		}

		internal void Add(ModelElementError error) {
			if(error == null) {
				throw new ArgumentNullException("error");
			}
			this.errors.Add(error);
			this.errors.Sort();
		}

		internal ModelElementError Find(int errorNumber) {
			foreach(ModelElementError error in this.errors) {
				if(error.ErrorNumber == errorNumber) {
					return error;
				}
			}
			return null;
		}

		internal void Remove(ModelElementError error) {
			this.errors.Remove(error);
		}

		public int Count {
			get {
				return this.errors.Count;
			}
		}

		public IEnumerator<ModelElementError> GetEnumerator() {
			return this.errors.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		public int GetCount(ErrorLevel errorLevel) {
			int result = 0;
			foreach(ModelElementError error in this.errors) {
				if(error.ErrorLevel == errorLevel) {
					result++;
				}
			}
			return result;
		}

		/// <summary>
		/// True when any error is of level Error or FatalError; hints and warnings do not make a
		/// model invalid.
		/// </summary>
		public bool HasErrors {
			get {
				return GetCount(ErrorLevel.Error) > 0 || GetCount(ErrorLevel.FatalError) > 0;
			}
		}
	}
}
