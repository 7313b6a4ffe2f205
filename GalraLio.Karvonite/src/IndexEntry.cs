/*
 * Holds one index record for a stored object: its header text plus the position, length and
 * capacity of its storage. The values are either passed in directly or read from the h, l, p and c
 * attributes of the reader's current element. XmlConvert throws if a numeric attribute is missing
 * or malformed.
 */
using System.Xml;

namespace GalraLio.Karvonite
{
  internal sealed class IndexEntry
  {
    long capacity;
    string header;
    long length;
    long position;

    internal IndexEntry(long position, long length, long capacity, string header)
    {
      this.position = position;
      this.length = length;
      this.capacity = capacity;
      this.header = header;
    }

    internal IndexEntry(XmlReader input)
    {
      this.header = input.GetAttribute("h");
      this.length = XmlConvert.ToInt64(input.GetAttribute("l"));
      this.position = XmlConvert.ToInt64(input.GetAttribute("p"));
      this.capacity = XmlConvert.ToInt64(input.GetAttribute("c"));
    }

    internal long Capacity
    {
      get { return capacity; }
    }

    internal string Header
    {
      get { return header; }
    }

    internal long Length
    {
      get { return length; }
    }

    internal long Position
    {
      get { return position; }
    }
  }
}
