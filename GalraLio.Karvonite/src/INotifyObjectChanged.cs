using System;

namespace GalraLio.Karvonite
{
    /// <summary>
    /// Notifies clients of object changes.
    /// </summary>
    public interface INotifyObjectChanged
    {
        /// <summary>
        /// Event fired when an object is changed.
        /// </summary>
        event EventHandler ObjectChanged;
    }
}
