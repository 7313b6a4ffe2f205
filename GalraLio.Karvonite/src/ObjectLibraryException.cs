/*
 * Exception type for the library; every constructor only forwards its arguments to the matching
 * Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace GalraLio.Karvonite
{
    [Serializable]
    public class ObjectLibraryException : Exception, ISerializable
    {
        public ObjectLibraryException()
        { }

        public ObjectLibraryException(string message)
            : base(message)
        { }

        public ObjectLibraryException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Deserialization constructor; the base restores the message and inner exception from the
        /// stored data.
        /// </summary>
        protected ObjectLibraryException(
            SerializationInfo info,
            StreamingContext context
        ) : base(info, context)
        { }

    }
}
