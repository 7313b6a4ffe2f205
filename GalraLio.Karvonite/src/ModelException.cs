using System;
using System.Runtime.Serialization;

namespace GalraLio.Karvonite
{
    /// <summary>
    /// Thrown when a domain model file cannot be read or does not match the mapped types.
    /// Needed so the exception can cross application boundaries.
    /// </summary>
    [Serializable]
    public class ModelException : Exception, ISerializable
    {
        public ModelException(string message)
            : base(message)
        { }

        /// <summary>
        /// Runtime serialization calls this constructor to rebuild the exception; removing it makes
        /// deserialization fail.
        /// </summary>
        protected ModelException(
            SerializationInfo info,
            StreamingContext context
        ) : base(info, context)
        { }

    }
}
