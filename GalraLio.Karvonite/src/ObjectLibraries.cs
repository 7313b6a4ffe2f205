namespace GalraLio.Karvonite
{
    /// <summary>
    /// Indicates how the <see cref="ObjectLibrary"/> will be shared among multiple match engines or clients.
    /// </summary>
    public enum ObjectLibraryAccessMode
    {
        /// <summary>
        /// Enables both read and write access to the <see cref="ObjectLibrary"/>. This is the default value.
        /// </summary>
        ReadWrite = 0,

        /// <summary>
        /// Enables shared read and write access to the <see cref="ObjectLibrary"/> by this process or other processes.
        /// </summary>
        Read = 1,

        /// <summary>
        /// Enables read access to the <see cref="ObjectLibrary"/> by this process or other processes.
        /// </summary>
        ExclusiveRead = 2
    }

    /// <summary>
    /// Specifies the state of an <see cref="ObjectLibrary"/>.
    /// </summary>
    internal enum ObjectLibraryState
    {
        /// <summary>
        /// The <see cref="ObjectLibrary"/> is closed.
        /// </summary>
        Closed = 0,

        /// <summary>
        /// The <see cref="ObjectLibrary"/> is open.
        /// </summary>
        Open = 1
    }
}
