/*
 * Abstract base for one undoable step. It stores the owning engine and a display name, subclasses
 * supply the work in Execute and report IsEmpty, and Dispose does nothing unless it is overridden.
 */
using System;

namespace GalraLio.UndoSystem
{
    public abstract class UndoBlock : IDisposable
    {
        private string actionName;
        private UndoEngine undoEngine;

        protected UndoBlock(UndoEngine undoEngine, string actionName)
        {
            if (undoEngine == null)
                throw new ArgumentNullException("undoEngine");

            // A null name becomes empty, so ActionName never returns null.
            if (actionName == null)
                actionName = "";

            this.undoEngine = undoEngine;
            this.actionName = actionName;
        }

        public string ActionName
        {
            get
            {
                return actionName;
            }
        }

        public abstract void Execute();

        public abstract bool IsEmpty
        {
            get;
        }

        public UndoEngine UndoEngine
        {
            get
            {
                return undoEngine;
            }
        }

        public virtual void Dispose()
        {

        }
    }
}
