/*
 * Carries one save operation: a fixed array of the slots to write, an optional progress manager
 * and a cancellation flag set from outside. SerializeSlot builds a record from the slot's current
 * instance and writes it to the given stream as one XML element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GalraLio.Karvonite
{
  internal sealed class SaveSession
  {
    bool cancelled;
    ProgressManager progressManager;
    ObjectSlot[] changedSlots;

    internal SaveSession(List<ObjectSlot> changedSlots, IProgress progress)
    {
      if (changedSlots == null) throw new ArgumentNullException("changedSlots");
      // Copied, so later changes to the caller's list do not alter this session.
      this.changedSlots = changedSlots.ToArray();
      // With no sink or nothing to save, no progress manager is created and ProgressManager
      // returns null.
      if (progress != null && changedSlots.Count > 0)
      {
        progressManager = new ProgressManager(progress, changedSlots.Count);
      }
    }

    /// <summary>
    /// Set when the progress sink cancelled the save; nothing was written then.
    /// </summary>
    internal bool Cancelled
    {
      get { return cancelled; }
      set { cancelled = value; }
    }

    internal int ChangedSlotCount
    {
      get { return changedSlots.Length; }
    }

    internal IEnumerable<ObjectSlot> ChangedSlots
    {
      get { return changedSlots; }
    }

    internal ProgressManager ProgressManager
    {
      get { return progressManager; }
    }

    internal void SerializeSlot(ObjectSlot slot, Stream output)
    {
      BinaryObject binaryObject = new BinaryObject(slot);

      using (XmlWriter writer = XmlManager.CreateWriter(output, false))
      {
        binaryObject.WriteXml(writer);
        writer.Flush();
      }
    }
  }
}
