namespace GalraLio.Karvonite
{
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// The index at the end of a library file: one root element with a Count attribute and one
    /// "e" element per stored object, as read by ObjectLibraryOperations.GetObjectSlots.
    /// </summary>
    internal sealed class ObjectLibraryIndex
    {
        private List<IndexEntry> entries = new List<IndexEntry>();

        internal ObjectLibraryIndex()
        {
        }

        /// <summary>
        /// Lists every slot that has a record in the file; deleted slots and slots never written
        /// are left out.
        /// </summary>
        internal static void WriteFromObjectSpace(ObjectSpace objectSpace, Stream output)
        {
            ObjectLibraryIndex index = new ObjectLibraryIndex();
            foreach (ObjectSlot slot in objectSpace.Slots)
            {
                if (slot.IsDeleted || slot.Position < 0)
                {
                    continue;
                }
                index.entries.Add(new IndexEntry(slot.Position, slot.Length, slot.Capacity, slot.GetHeader()));
            }
            index.Write(output);
        }

        internal void Write(Stream output)
        {
            using (XmlWriter writer = XmlManager.CreateWriter(output, false))
            {
                writer.WriteStartElement("Index");
                writer.WriteAttributeString("Count", XmlConvert.ToString(this.entries.Count));
                foreach (IndexEntry entry in this.entries)
                {
                    writer.WriteStartElement("e");
                    writer.WriteAttributeString("h", entry.Header);
                    writer.WriteAttributeString("l", XmlConvert.ToString(entry.Length));
                    writer.WriteAttributeString("p", XmlConvert.ToString(entry.Position));
                    writer.WriteAttributeString("c", XmlConvert.ToString(entry.Capacity));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.Flush();
            }
        }
    }
}
