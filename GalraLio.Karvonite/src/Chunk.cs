/*
 * Pairs a memory stream of data with its ObjectSlot and pads the stream to the slot's capacity, or
 * to a newly computed capacity when the data is larger than the slot.
 */
using System;
using System.IO;

namespace GalraLio.Karvonite
{
	internal class Chunk : IDisposable
	{
		#region Fields
		long capacity;
		bool capacityExceeded;
		MemoryStream data;
		long length;
		long position;
		ObjectSlot slot;
		#endregion

		#region Construction
		internal Chunk(ObjectSlot slot, MemoryStream data)
		{
			this.slot = slot;
			this.data = data;
			// The length is read before SetLength pads the stream, so it keeps the true data size.
			length = data.Length;
			capacity = slot.Capacity;
			// For example, with a slot capacity of 100 and 150 bytes of data, the flag is set and
			// GetOptimalCapacity(150) picks the new capacity.
			capacityExceeded = capacity < length;
			if(capacityExceeded)
				capacity = ObjectLibraryOperations.GetOptimalCapacity(length);

			data.SetLength(capacity);
		}
		#endregion

		#region Finalization
		public void Dispose()
		{
			// Repeated Dispose calls do nothing because data is nulled, after which Data returns
			// null.
			if(data != null)
			{
				data.Close();
				data = null;
			}
		}
		#endregion

		#region Internal properties
		internal long Capacity
		{
			get {return capacity;}
		}

		internal bool CapacityExceeded
		{
			get {return capacityExceeded;}
		}

		internal MemoryStream Data
		{
			get {return data;}
		}
		
		internal long Length
		{
			get {return length;}
		}

		internal long Position
		{
			get {return position;}
			set {position = value;}
		}

		internal ObjectSlot Slot
		{
			get {return slot;}
		}
		#endregion
	}
}
