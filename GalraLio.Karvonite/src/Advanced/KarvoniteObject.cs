using System;

namespace GalraLio.Karvonite.Advanced
{
    /// <summary>
    /// Provides base implementation of data mapping interface implementers and notifies clients of object changes.
    /// </summary>
    public abstract class KarvoniteObject : INotifyObjectChanged
    {
        EventHandler objectChanged;
        event EventHandler INotifyObjectChanged.ObjectChanged
        {
            add { objectChanged += value; }
            remove { objectChanged -= value; }
        }

        /// <summary>
        /// Notifies clients that an object has been changed.
        /// </summary>
        protected void OnObjectChanged()
        {
            // Copies the delegate first so a handler removed on another thread between check and
            // call cannot cause a null invocation.
            EventHandler handler = objectChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
