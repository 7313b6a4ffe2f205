/*
 * Holds an open or closed state and a read-write flag around abstract storage operations: each
 * internal entry point checks them and then calls the matching Core member that a subclass
 * implements. Access mode, file name and timeout are taken from the connection settings once, at
 * construction. Create and Compact need a closed library, while reading objects, allocating ids,
 * reading the model GUID and Update need an open one.
 */
namespace GalraLio.Karvonite
{
    using System;
    using System.Collections.Generic;

    internal abstract class ObjectLibrary
    {
        private ObjectLibraryAccessMode accessMode;

        private string fileName;

        private ObjectSpace objectSpace;

        private ObjectLibraryState state;

        private int timeout;

        protected abstract void CloseCore();

        protected abstract void CompactCore(IProgress progress);

        protected abstract void CreateCore();

        protected abstract BinaryObject GetBinaryObjectCore(ObjectSlot slot);

        protected abstract int GetNextIdCore();

        protected abstract Guid ModelGuidCore { get; }

        protected abstract List<ObjectSlot> OpenCore();

        protected abstract void UpdateCore(SaveSession session);

        internal abstract void Delete();

        internal abstract int Evolution { get; }

        internal abstract bool Exists();

        protected ObjectLibrary(ObjectSpace objectSpace)
        {
            if (objectSpace == null)
            {
                throw new ArgumentNullException("objectSpace");
            }
            this.objectSpace = objectSpace;
            // Later changes to the connection settings do not affect these stored values.
            this.accessMode = objectSpace.ConnectionSettings.AccessMode;
            this.fileName = objectSpace.ConnectionSettings.FileName;
            this.timeout = objectSpace.ConnectionSettings.Timeout;
        }

        protected void CheckClosed()
        {
            if (this.State != ObjectLibraryState.Closed)
            {
                throw new System.InvalidOperationException("Object library is open.");
            }
        }

        protected void CheckOpen()
        {
            if (this.State != ObjectLibraryState.Open)
            {
                throw new System.InvalidOperationException("Object library is not open.");
            }
        }

        protected void CheckReadWriteAccessMode()
        {
            if (this.accessMode != ObjectLibraryAccessMode.ReadWrite)
            {
                throw new System.InvalidOperationException("Object library is read-only.");
            }
        }

        internal ObjectLibraryAccessMode AccessMode
        {
            get
            {
                return accessMode;
            }
        }

        internal bool CanWrite
        {
            get { return this.AccessMode == ObjectLibraryAccessMode.ReadWrite; }
        }

        internal void Close()
        {
            // Closing a library that is not open does nothing; the state changes only after
            // CloseCore returns, so if it throws the library stays Open.
            if (this.State == ObjectLibraryState.Open)
            {
                this.CloseCore();
                this.state = ObjectLibraryState.Closed;
            }
        }

        internal void Compact()
        {
            this.Compact(null);
        }

        internal void Compact(IProgress progress)
        {
            // Compaction and creation work on the file while it is closed.
            this.CheckClosed();
            this.CompactCore(progress);
        }

        internal void Create()
        {
            this.CheckClosed();
            this.CreateCore();
        }

        internal string FileName
        {
            get { return this.fileName; }
        }

        internal BinaryObject GetBinaryObject(ObjectSlot slot)
        {
            // GetBinaryObject and GetNextId both require the open state before delegating.
            this.CheckOpen();
            return this.GetBinaryObjectCore(slot);
        }

        internal int GetNextId()
        {
            this.CheckOpen();
            return this.GetNextIdCore();
        }

        internal ObjectSpace ObjectSpace
        {
            get { return this.objectSpace; }
        }

        internal Guid ModelGuid
        {
            get
            {
                this.CheckOpen();
                return this.ModelGuidCore;
            }
        }

        internal List<ObjectSlot> Open()
        {
            this.CheckClosed();
            List<ObjectSlot> slots = this.OpenCore();
            // State is set to Open before the GUID check because ModelGuid calls CheckOpen and
            // would throw otherwise.
            this.state = ObjectLibraryState.Open;

            // A file created for a different object model is rejected: the library is closed again
            // before the exception, so callers never receive its slots.
            if (this.ModelGuid != this.objectSpace.Model.Guid)
            {
                this.Close();
                throw new ObjectLibraryException("The object library belongs to another object model.");
            }
            return slots;
        }

        internal ObjectLibraryState State
        {
            get
            {
                return this.state;
            }
        }

        internal int Timeout
        {
            get
            {
                return this.timeout;
            }
        }

        internal void Update(SaveSession session)
        {
            this.CheckOpen();
            // The access check comes before the empty-session shortcut, so a read-only library
            // rejects even an update with nothing to save.
            this.CheckReadWriteAccessMode();
            // A session with no changed slots returns without touching the file, so no transaction
            // is started.
            if (session.ChangedSlotCount > 0)
            {
                this.UpdateCore(session);
            }
        }
    }
}
