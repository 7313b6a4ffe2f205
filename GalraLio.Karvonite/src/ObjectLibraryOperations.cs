/*
 * Helpers for the object library: sizing storage, reading the slot index and opening the library
 * file with sharing that matches the access mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;

namespace GalraLio.Karvonite
{
  internal static class ObjectLibraryOperations
  {
    /// <summary>
    /// Rounds up to the next multiple of 256, with 256 as the minimum. For example, 0 and 256 give
    /// 256, and 300 gives 512.
    /// </summary>
    internal static long GetOptimalCapacity(long length)
    {
      long capacity = 256;
      while (capacity < length)
      {
        capacity += 256;
      }
      return capacity;
    }

    /// <summary>
    /// Reads the index element's Count, then builds one ObjectSlot per consecutive e element from
    /// its h, l, p and c attributes. Reading stops at the first node not named e, and with Count 0
    /// no entries are read at all.
    /// </summary>
    internal static List<ObjectSlot> GetObjectSlots(ObjectSpace objectSpace, Stream input)
    {
      using (XmlReader reader = XmlManager.CreateReader(input, false))
      {
        reader.MoveToContent();
        int slotCount = XmlConvert.ToInt32(reader.GetAttribute("Count"));
        List<ObjectSlot> list = new List<ObjectSlot>(slotCount);

        if (slotCount > 0)
        {
          while (true)
          {
            reader.Read();
            if (reader.Name != "e") break;

            long position, length, capacity;
            string header = reader.GetAttribute("h");
            length = XmlConvert.ToInt64(reader.GetAttribute("l"));
            position = XmlConvert.ToInt64(reader.GetAttribute("p"));
            capacity = XmlConvert.ToInt64(reader.GetAttribute("c"));
            ObjectSlot slot = ObjectSlot.Parse(objectSpace, header, position, length, capacity);
            list.Add(slot);
          }
        }
        return list;
      }
    }

    /// <summary>
    /// Read shares the file with other readers; ExclusiveRead and every other mode share with no
    /// one, and only non-read modes open for writing. timeout is the number of attempts, made one
    /// second apart, and zero or less means a single attempt. A failure on the last attempt
    /// surfaces as a TimeoutException wrapping the original exception.
    /// </summary>
    internal static FileStream Open(string fileName, ObjectLibraryAccessMode accessMode, int timeout)
    {
      FileAccess fileAccess;
      FileShare fileShare;
      if (accessMode == ObjectLibraryAccessMode.Read)
      {
        fileAccess = FileAccess.Read;
        fileShare = FileShare.Read;
      }
      else if (accessMode == ObjectLibraryAccessMode.ExclusiveRead)
      {
        fileAccess = FileAccess.Read;
        fileShare = FileShare.None;
      }
      else
      {
        fileAccess = FileAccess.ReadWrite;
        fileShare = FileShare.None;
      }

      FileStream fs = null;
      int tries = Math.Max(timeout, 1);
      for (int attempt = 0; attempt < tries; attempt++)
      {
        try
        {
          fs = new FileStream(fileName, FileMode.Open, fileAccess, fileShare);
          break;
        }
        catch (Exception ex)
        {
          if (timeout > 0 && attempt < tries - 1)
          {
            Thread.Sleep(1000);
          }
          else
          {
            throw new TimeoutException("Cannot connect to object library.", ex);	
          }
        }
      }
      return fs;
    }
  }
}
