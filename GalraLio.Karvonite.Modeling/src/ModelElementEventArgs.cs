/*
 * Event data carrying the element an event concerns; only this assembly can create instances.
 */
using System;

namespace GalraLio.Karvonite.Modeling
{
    public class ModelElementEventArgs : EventArgs
    {
        ModelElement element;

        internal ModelElementEventArgs(ModelElement element)
        {
            this.element = element;
        }

        public ModelElement Element
        {
            get { return element; }
        }
    }
}
