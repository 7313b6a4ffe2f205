/*
 * Describes one validation error of a model element: the element's id, a numeric code, a level and
 * a message. The codes are grouped, with 1000s for assembly and class problems and 2000s for
 * property problems. The explicit IComparable implementation orders errors by level first and then
 * by number. The message is set when the error is built and can be replaced later through
 * SetMessage.
 */
using System;
using System.Collections.Generic;

namespace GalraLio.Karvonite.Modeling
{
    public sealed class ModelElementError : IComparable<ModelElementError>
    {
        public static readonly int AssemblyNotFound = 1000;
        public static readonly int ClassNotFound = 1010;
        public static readonly int ClassHasNoParameterlessConstructor = 1020;
        public static readonly int InheritedNameConflict = 1030;

        public static readonly int PropertyNotFound = 2000;
        public static readonly int PropertyAlreadyDeclared = 2010;
        public static readonly int PropertyFieldRequired = 2020;
        public static readonly int PropertyFieldNotFound = 2030;
        public static readonly int PropertyCannotBeMapped = 2040;
        public static readonly int PropertyTypeCannotBeMapped = 2050;
        public static readonly int PropertyCannotBeWriteOnly = 2060;

        Dictionary<int, ModelElementError> cachedErrorsDictionary = new Dictionary<int, ModelElementError>();
        int elementId;
        ErrorLevel errorLevel;
        int errorNumber;
        string message = "";

        /// <summary>
        /// Element and message must be non-null; only the element's Id is kept, not the element
        /// itself.
        /// </summary>
        internal ModelElementError(ModelElement element, int errorNumber, ErrorLevel errorLevel, string message) {
            if (element == null) {
                throw new ArgumentNullException("element");
            }

            if (message == null) {
                throw new ArgumentNullException("message");
            }

            this.elementId = element.Id;
            this.errorNumber = errorNumber;
            this.errorLevel = errorLevel;
            this.message = message;
        }

        /// <summary>
        /// Reachable only through the interface, as sorting does. Within one level,
        /// PropertyNotFound (2000) sorts before PropertyAlreadyDeclared (2010).
        /// </summary>
        int IComparable<ModelElementError>.CompareTo(ModelElementError other)
        {
            if (other.ErrorLevel != this.ErrorLevel) {
                return this.ErrorLevel.CompareTo(other.ErrorLevel);
            }

            return this.ErrorNumber.CompareTo(other.ErrorNumber);
        }

        internal void SetMessage(string message)
        {
            this.message = message;
        }

        public int ElementId {
            get { return elementId; }
        }

        public ErrorLevel ErrorLevel
        {
            get { return errorLevel; }
        }

        public int ErrorNumber
        {
            get { return errorNumber; }
        }

        public string Message
        {
            get { return message; }
        }
    }
}
