/*
 * Buffers serialized chunks for object slots, writes them to the library stream on Commit, and
 * disposes them when the transaction is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GalraLio.Karvonite {
	internal sealed class ObjectLibraryTransaction : IDisposable {
		private List<Chunk> chunks = new List<Chunk>();

		internal ObjectLibraryTransaction() { }

		internal IEnumerable<Chunk> Chunks {
			get {
				return this.chunks;
			}
		}

		internal void Commit(Stream output) {
			for (int i = 0; i < this.chunks.Count; i++) {
				// A chunk that outgrew its slot is appended at the current end of the stream. With
				// output at 1000 bytes and two such chunks writing 200 and 300 bytes, they land at
				// 1000 and 1200. Other chunks overwrite their slot's old position.
				if (this.chunks[i].CapacityExceeded) {
					this.chunks[i].Position = output.Length;
				} else {
					this.chunks[i].Position = this.chunks[i].Slot.Position;
				}
				output.Position = this.chunks[i].Position;
				StreamManager.CopyStream(this.chunks[i].Data, output);
			}
			// Slots are updated only after every chunk has been written, so an exception during
			// writing leaves all slots unchanged.
			foreach (Chunk chunk in this.chunks) {
				chunk.Slot.UpdateChunkData(chunk.Position, chunk.Length, chunk.Capacity);
			}
		}

		public void Dispose() {
			foreach (Chunk chunk in this.chunks) {
				chunk.Dispose();
			}
			this.chunks.Clear();
		}

		internal void RegisterChunk(ObjectSlot slot, MemoryStream serializedData) {
			Chunk chunk = new Chunk(slot, serializedData);
			this.chunks.Add(chunk);
		}
	}
}
