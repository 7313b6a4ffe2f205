namespace GalraLio.Karvonite
{
    /// <summary>
    /// Indicates what changes have been done to an object since the object was last read from this library.
    /// </summary>
    public enum ObjectState
    {
        /// <summary>
        /// Indicates that an object has not been changed since it was last read from this library.
        /// </summary>
        Unchanged = 0,

        /// <summary>
        /// Indicates that an object is newly added since it was last read from the library.
        /// </summary>
        New = 1,

        /// <summary>
        /// Indicates that changes have been made to an object since it was read from the library.
        /// </summary>
        Modified = 2,

        /// <summary>
        /// Indicates that an object has been deleted since it was read from this library.
        /// </summary>
        Deleted = 3,

        /// <summary>
        /// Indicates that the state information for the object is unknown.
        /// </summary>
        Unknown = 4
    }
}
