/*
 * Keeps the object space in one file: a reserved header region at offset 0, object data chunks
 * after it, and an index whose offset the header records. Opening reads the header and then the
 * index to build the object slots, and reading an object copies its slot's byte range into memory.
 * Saving runs as a transaction: the header is flagged, the changed slots become chunks, the old
 * index is cut off and the chunks are appended, and then a new index and header are written. Each
 * header change is written back to offset 0 at once.
 */
namespace GalraLio.Karvonite
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    internal sealed class LTObjectLibrary : ObjectLibrary
    {
        /// <summary>
        /// Bytes reserved for the header at the start of a new file; the first index is written
        /// right after them, so the header has to fit within this size.
        /// </summary>
        private const int HeaderCapacity = 8124;

        private ObjectLibraryHeader header;

        private FileStream mainStream;

        private ObjectLibraryTransaction transaction;

        internal LTObjectLibrary(ObjectSpace objectSpace)
            : base(objectSpace)
        {
        }

        private void BeginTransaction()
        {
            if (this.InTransaction)
            {
                throw new InvalidOperationException("A transaction is already active.");
            }
            // The flag is written to disk before any chunk is appended, so a file left mid-save
            // carries TransactionActive in its header.
            this.transaction = new ObjectLibraryTransaction();
            this.header.TransactionActive = true;
            this.mainStream.Position = 0;
            this.header.Write(this.mainStream);
        }

        private void CancelTransaction()
        {
            if (!this.InTransaction)
            {
                return;
            }
            this.transaction.Dispose();
            this.transaction = null;
            this.header.TransactionActive = false;
            this.mainStream.Position = 0;
            this.header.Write(this.mainStream);
        }

        private void CheckInTransaction()
        {
            if (!this.InTransaction)
            {
                throw new InvalidOperationException("Transaction not active.");
            }
        }

        private void CloseLibrary()
        {
            // Repeated calls do nothing once the stream is null; an active transaction is
            // cancelled first, which rewrites the header with the flag cleared before the file is
            // closed.
            if (this.mainStream != null)
            {
                if (this.InTransaction)
                {
                    this.CancelTransaction();
                }
                if (this.mainStream != null)
                {
                    this.mainStream.Close();
                    this.mainStream = null;
                }
                this.header = null;
            }
        }

        /// <summary>
        /// The old index is cut off at IndexPosition, the new chunks are appended after the
        /// existing data, and then a fresh index is appended and the header is pointed at it.
        /// Should the chunks fail to be written, the old index is put back where the header points.
        /// </summary>
        private void EndTransaction()
        {
            this.CheckInTransaction();
            // Saves the current index bytes, from IndexPosition to the end of the file, so they
            // can be put back if the commit fails.
            byte[] oldIndex = new byte[this.mainStream.Length - this.header.IndexPosition];
            this.mainStream.Position = this.header.IndexPosition;
            StreamManager.CopyStream(this.mainStream, oldIndex.Length, new MemoryStream(oldIndex));
            // After truncation the chunks are written where the old index was, while the header
            // still points at that offset.
            this.mainStream.SetLength(this.header.IndexPosition);
            this.mainStream.Flush();
            this.mainStream.Position = this.mainStream.Length;
            try
            {
                this.transaction.Commit(this.mainStream);
            }
            catch
            {
                // Restores the old data plus the saved index, so the header's IndexPosition is
                // valid again; UpdateCore's catch then cancels the transaction.
                this.mainStream.SetLength(this.header.IndexPosition);
                this.mainStream.Position = this.header.IndexPosition;
                this.mainStream.Write(oldIndex, 0, oldIndex.Length);
                throw;
            }
            this.transaction.Dispose();
            this.transaction = null;
            this.header.TransactionActive = false;
            this.mainStream.Position = this.mainStream.Length;
            // The new index begins where the committed chunks end; the header is rewritten last,
            // after the index is in place.
            this.header.IndexPosition = this.mainStream.Position;
            ObjectLibraryIndex.WriteFromObjectSpace(this.ObjectSpace, this.mainStream);
            this.mainStream.Position = 0;
            this.header.Write(this.mainStream);
        }

        private MemoryStream GetObjectData(ObjectSlot slot)
        {
            // Capacity is the slot length cast to int; Position is reset so callers read from the
            // first byte.
            MemoryStream data = new MemoryStream((int) slot.Length);
            this.mainStream.Position = slot.Position;
            StreamManager.CopyStream(this.mainStream, slot.Length, data);
            data.Position = 0;
            return data;
        }

        private bool InTransaction
        {
            get { return this.transaction != null; }
        }

        protected override void CompactCore(IProgress progress)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override void CloseCore()
        {
            this.CloseLibrary();
        }

        protected override void CreateCore()
        {
            using (FileStream stream = new FileStream(this.FileName, FileMode.Create))
            {
                stream.SetLength(HeaderCapacity);
                stream.Position = stream.Length;
                ObjectLibraryIndex index = new ObjectLibraryIndex();
                index.Write(stream);
                ObjectLibraryHeader libraryHeader = new ObjectLibraryHeader(this.ObjectSpace);
                libraryHeader.IndexPosition = HeaderCapacity;
                stream.Position = 0;
                libraryHeader.Write(stream);
                stream.Flush();
            }
        }

        protected override BinaryObject GetBinaryObjectCore(ObjectSlot slot)
        {
            // The buffer is disposed as soon as the BinaryObject constructor returns.
            using (MemoryStream data = this.GetObjectData(slot))
            {
                return new BinaryObject(data);
            }
        }

        protected override int GetNextIdCore()
        {
            int result;
            // The header is rewritten right after GetNextId, so whatever that call changed reaches
            // the file immediately. When not open, the file is opened read-write just for this
            // call, using the configured timeout.
            if (this.State == ObjectLibraryState.Open)
            {
                result = this.header.GetNextId();
                this.mainStream.Position = 0;
                this.header.Write(this.mainStream);
            }
            else
            {
                using (FileStream stream = ObjectLibraryOperations.Open(this.FileName,
                                                                        ObjectLibraryAccessMode.ReadWrite, this.Timeout)
                    )
                {
                    ObjectLibraryHeader fileHeader = new ObjectLibraryHeader(stream);
                    result = fileHeader.GetNextId();
                    stream.Position = 0;
                    fileHeader.Write(stream);
                }
            }
            return result;
        }

        protected override Guid ModelGuidCore
        {
            get
            {
                this.CheckOpen();
                return this.header.ModelGuid;
            }
        }

        protected override List<ObjectSlot> OpenCore()
        {
            try
            {
                // If opening, reading the header or reading the index throws, CloseLibrary
                // releases whatever was opened and the exception propagates.
                this.mainStream = ObjectLibraryOperations.Open(this.FileName, this.AccessMode, this.Timeout);
                this.mainStream.Position = 0;
                this.header = new ObjectLibraryHeader(this.mainStream);
                this.mainStream.Position = this.header.IndexPosition;
                return ObjectLibraryOperations.GetObjectSlots(this.ObjectSpace, this.mainStream);
            }
            catch
            {
                this.CloseLibrary();
                throw;
            }
        }

        protected override void UpdateCore(SaveSession session)
        {
            this.BeginTransaction();
            try
            {
                int slotIndex = 0;
                foreach (ObjectSlot slot in session.ChangedSlots)
                {
                    // Progress gets the count of slots handled so far; on Cancel the session is
                    // marked cancelled and the registered chunks are discarded without a commit.
                    if (session.ProgressManager != null && session.ProgressManager.Update(slotIndex) == ProgressResult.Cancel)
                    {
                        session.Cancelled = true;
                        this.CancelTransaction();
                        return;
                    }
                    // Deleted slots are not serialized; only live slots get a chunk.
                    if (slot.IsDeleted == false)
                    {
                        MemoryStream data = new MemoryStream();
                        session.SerializeSlot(slot, data);
                        data.Position = 0;
                        this.transaction.RegisterChunk(slot, data);
                    }
                    slotIndex++;
                }
                this.EndTransaction();
            }
            catch
            {
                // Any failure, including one from EndTransaction after it restored the old index,
                // disposes the transaction and clears the header flag.
                this.CancelTransaction();
                throw;
            }
        }

        internal override void Delete()
        {
            // Delete and Exists read the file name from the connection settings at call time and
            // do not check the library's state.
            File.Delete(this.ObjectSpace.ConnectionSettings.FileName);
        }

        internal override int Evolution
        {
            get
            {
                this.CheckOpen();
                return this.header.Evolution;
            }
        }

        internal override bool Exists()
        {
            return File.Exists(this.ObjectSpace.ConnectionSettings.FileName);
        }

        private enum IndexAction
        {
            Read,
            Ignore,
        }
    }
}
