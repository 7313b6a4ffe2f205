/*
 * Converts a domain object to and from a flat, text-valued record. The record holds the object's
 * id, its class id and an ordered list of properties, each with a property id, mapping kind,
 * mapped type id and string value. A record is built either from a live slot, by reading every
 * mapped property, or from a stream, by parsing one XML element; WriteXml writes that same element
 * shape back. Deserialize then pushes stored values into the slot's instance, matching properties
 * by id and skipping any whose mapping kind no longer fits the model. Domain references are stored
 * as slot ids and resolved through the slot's object space.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using GalraLio.Karvonite.Mapping;

namespace GalraLio.Karvonite
{
  internal sealed class BinaryObject
  {
    #region Fields

    int classId;
    int id;
    /// <summary>
    /// Kept in insertion order; IsSameContent compares two records position by position, so both
    /// must be built from the same class layout.
    /// </summary>
    List<BinaryProperty> properties = new List<BinaryProperty>();

    #endregion

    #region Constructors

    /// <summary>
    /// Reads each mapped property in the order the class element lists them. Reading slot.Instance
    /// loads the instance first if it is not yet in memory.
    /// </summary>
    internal BinaryObject(ObjectSlot slot)
    {
      this.id = slot.Id;
      this.classId = slot.ClassId;
      foreach (PropertyElement property in slot.ClassElement.Properties)
      {
        string value = GetSerializedValue(property, slot.Instance);
        this.AddProperty(property.Id, property.MappingKind, property.MappedTypeId, value);
      }
    }

    /// <summary>
    /// MoveToContent must land on the object element. The first Read moves to its first child, and
    /// the loop then consumes consecutive property elements until a node with another name appears,
    /// such as the closing tag.
    /// </summary>
    internal BinaryObject(Stream input)
    {
      using (XmlReader reader = XmlManager.CreateReader(input, false))
      {
        reader.MoveToContent();

        this.id = XmlConvert.ToInt32(reader.GetAttribute(BinaryKeys.Id));
        this.classId = XmlConvert.ToInt32(reader.GetAttribute(BinaryKeys.ClassId));

        reader.Read();
        while (reader.Name == BinaryKeys.PropertyNode)
        {
          int id = XmlConvert.ToInt32(reader.GetAttribute(BinaryKeys.Id));
          // WriteXml stores the mapping kind as its integer value. Enum.Parse accepts a numeric
          // string as well as a name, so either form loads.
          MappingKind mappingKind = (MappingKind)Enum.Parse(typeof(MappingKind), reader.GetAttribute(BinaryKeys.MappingKind), true);
          int typeId = XmlConvert.ToInt32(reader.GetAttribute(BinaryKeys.TypeId));
          string value = reader.GetAttribute(BinaryKeys.Value);
          this.AddProperty(id, mappingKind, typeId, value);

          reader.Read();
        }
      }
    }
    #endregion

    #region Static methods

    /// <summary>
    /// Stored properties absent from the model are ignored, and model properties with no stored
    /// value keep whatever the parameterless constructor set. A value is applied only when the
    /// stored mapping kind equals the model's, so a property whose kind changed is left untouched.
    /// </summary>
    internal static void Deserialize(BinaryObject binaryObj, ObjectSlot slot)
    {
      foreach (BinaryProperty bp in binaryObj.Properties)
      {
        PropertyElement p = slot.ClassElement.Properties.Find(bp.Id);
        if (p != null)
        {
          string value = bp.Value;
          if (p.MappingKind == MappingKind.DomainClass)
          {
            if (bp.MappingKind == MappingKind.DomainClass)
            {
              DeserializeDomainObject(value, slot, p);
            }
          }
          else if (p.MappingKind == MappingKind.Collection)
          {
            // For collections the mapped type ids must also share a sign. Stored -10 with model -5
            // passes; stored -10 with model 3 is skipped.
            if (bp.MappingKind == MappingKind.Collection && ((bp.MappedTypeId < 0 && p.MappedTypeId < 0) || (bp.MappedTypeId > 0 && p.MappedTypeId > 0) || (bp.MappedTypeId == 0 && p.MappedTypeId == 0)))
            {
              DeserializeCollection(value, slot, p);
            }
          }
          else if (p.MappingKind == MappingKind.Enumeration)
          {
            if (bp.MappingKind == MappingKind.Enumeration)
            {
              DeserializeEnumerationValue(value, slot.Instance, p);
            }
          }
          else if (p.MappingKind == MappingKind.PredefinedType)
          {
            if (bp.MappingKind == MappingKind.PredefinedType)
            {
              DeserializePredefinedType(value, slot.Instance, p);
            }
          }
        }
      }
    }

    /// <summary>
    /// Items are appended to the list instance the property already holds, not to a new list. A
    /// null or read-only list, or an empty stored value, leaves the property as it is.
    /// </summary>
    static void DeserializeCollection(string value, ObjectSlot slot, PropertyElement property)
    {
      if (string.IsNullOrEmpty(value)) return;

      IList list = property.GetValue(slot.Instance) as IList;
      if (list == null || list.IsReadOnly) return;

      // Items are comma-separated, so "3,0,7" yields three entries.
      string[] values = value.Split(',');
      if (property.CollectionItemMappingKind == MappingKind.DomainClass)
      {
        DeserializeDomainObjectCollection(slot, property, values, list);
      }
      else if (property.CollectionItemMappingKind == MappingKind.PredefinedType)
      {
        DeserializePredefinedTypeCollection(property, values, list);
      }
      else if (property.CollectionItemMappingKind == MappingKind.Enumeration)
      {
        DeserializeEnumerationValueCollection(property, values, list);
      }
    }

    /// <summary>
    /// Each unparseable name is skipped on its own, so the remaining items still load.
    /// </summary>
    static void DeserializeEnumerationValueCollection(PropertyElement property, string[] values, IList list)
    {
      foreach (string value in values)
      {
        try
        {
          list.Add(Enum.Parse(property.CollectionItemType, value, true));
        }
        catch
        {
          // Invalid value
        }
      }
    }

    /// <summary>
    /// XmlConvert.ToInt32 throws on a malformed reference. There is no catch here, unlike the enumeration
    /// and predefined paths.
    /// </summary>
    static void DeserializeDomainObject(string value, ObjectSlot slot, PropertyElement property)
    {
      int referenceId = XmlConvert.ToInt32(value);
      // Any reference that GetDomainObject cannot resolve to a live slot of a compatible type sets
      // the property to null.
      object obj = GetDomainObject(slot, referenceId, property.PropertyType);
      property.SetValue(slot.Instance, obj);
    }

    /// <summary>
    /// A stored 0 becomes a null entry and keeps its place. Any other reference that does not
    /// resolve to a live object of the item type is dropped, so the loaded list can be shorter than
    /// the stored one.
    /// </summary>
    static void DeserializeDomainObjectCollection(ObjectSlot slot, PropertyElement property, string[] values, IList list)
    {
      foreach (string value in values)
      {
        int referenceId = XmlConvert.ToInt32(value);
        if (referenceId == 0)
        {
          list.Add(null);
          continue;
        }
        object obj = GetDomainObject(slot, referenceId, property.CollectionItemType);
        if (obj != null && property.CollectionItemType.IsAssignableFrom(obj.GetType()))
        {
          list.Add(obj);
        }
      }
    }

    static void DeserializeEnumerationValue(string value, object obj, PropertyElement property)
    {
      try
      {
        object enumeration = Enum.Parse(property.PropertyType, value, true);
        property.SetValue(obj, enumeration);
      }
      catch
      {
        // Invalid value
      }
    }

    /// <summary>
    /// Any parse or assignment failure leaves the property at its current value.
    /// </summary>
    static void DeserializePredefinedType(string value, object obj, PropertyElement property)
    {
      try
      {
        object predefinedType = property.PredefinedTypeMapper.Parse(value);
        property.SetValue(obj, predefinedType);
      }
      catch
      {
        // Invalid value
      }
    }

    /// <summary>
    /// A failing item is skipped and the following items are still added.
    /// </summary>
    static void DeserializePredefinedTypeCollection(PropertyElement property, string[] values, IList list)
    {
      foreach (string value in values)
      {
        try
        {
          object predefinedType = property.CollectionItemPredefinedTypeMapper.Parse(value);
          list.Add(predefinedType);
        }
        catch
        {
          // Invalid value
        }
      }
    }

    /// <summary>
    /// Resolves a stored id through the object space. A missing or deleted slot, or one whose
    /// mapped type cannot be assigned to destinationType, gives null. Reading Instance on the
    /// referenced slot may load that object lazily.
    /// </summary>
    static object GetDomainObject(ObjectSlot slot, int referenceId, Type destinationType)
    {
      if (referenceId != 0)
      {
        ObjectSpace objectSpace = slot.ObjectSpace;

        ObjectSlot referencedSlot = objectSpace.GetSlot(referenceId);
        if (referencedSlot != null && !referencedSlot.IsDeleted && destinationType.IsAssignableFrom(referencedSlot.ClassElement.MappedType))
        {
          // A reference to the object being deserialized returns its own instance, which
          // EnsureInstance created before calling Deserialize.
          if (referenceId == slot.Id)
          {
            return slot.Instance;
          }
          return referencedSlot.Instance;
        }
      }
      return null;
    }

    /// <summary>
    /// Dispatches on the property's mapping kind; a kind with no branch throws
    /// InvalidOperationException.
    /// </summary>
    static string GetSerializedValue(PropertyElement property, object obj)
    {
      object value = property.GetValue(obj);

      if (property.MappingKind == MappingKind.PredefinedType)
      {
        return property.PredefinedTypeMapper.Serialize(value);
      }
      if (property.MappingKind == MappingKind.DomainClass)
      {
        return SerializeDomainObject(property.Model.ObjectSpace, value);
      }
      if (property.MappingKind == MappingKind.Collection)
      {
        IEnumerable collection = value as IEnumerable;
        return SerializeCollection(collection, property);
      }
      if (property.MappingKind == MappingKind.Enumeration)
      {
        return SerializeEnumerationValue(value);
      }
      throw new InvalidOperationException("Cannot serialize value.");
    }

    /// <summary>
    /// A null collection serializes as an empty string, which DeserializeCollection treats as
    /// nothing to add. An item kind with no branch also yields an empty string. Otherwise the items
    /// are joined with commas; for example, two enum values give "Red,Blue".
    /// </summary>
    static string SerializeCollection(IEnumerable collection, PropertyElement property)
    {
      if (collection == null) return string.Empty;

      List<string> values = new List<string>();

      if (property.CollectionItemMappingKind == MappingKind.DomainClass)
      {
        foreach (object value in collection)
        {
          values.Add(SerializeDomainObject(property.Model.ObjectSpace, value));
        }
      }
      else if (property.CollectionItemMappingKind == MappingKind.PredefinedType)
      {
        foreach (object value in collection)
        {
          values.Add(property.CollectionItemPredefinedTypeMapper.Serialize(value));
        }
      }
      else if (property.CollectionItemMappingKind == MappingKind.Enumeration)
      {
        foreach (object value in collection)
        {
          values.Add(SerializeEnumerationValue(value));
        }
      }
      return string.Join(",", values.ToArray());
    }

    /// <summary>
    /// Enum values become their name, or a number when undefined; Enum.Parse reads either form
    /// back, ignoring case.
    /// </summary>
    static string SerializeEnumerationValue(object value)
    {
      return value.ToString();
    }

    /// <summary>
    /// Encodes a reference as 0 for null or for an object whose slot is deleted, -1 for an object
    /// the object space has no slot for, and the slot id otherwise. On load, 0 in a collection
    /// becomes a null entry.
    /// </summary>
    static string SerializeDomainObject(ObjectSpace objectSpace, object value)
    {
      int referenceId = 0;
      if (value != null)
      {
        ObjectSlot slot = objectSpace.GetSlot(value);
        if (slot == null)
        {
          referenceId = -1;
        }
        else if (!slot.IsDeleted)
        {
          referenceId = slot.Id;
        }
      }
      return XmlConvert.ToString(referenceId);
    }

    #endregion

    #region Methods

    BinaryProperty AddProperty(int propertyId, MappingKind mappingKind, int typeId, string value)
    {
      BinaryProperty property = new BinaryProperty(propertyId, mappingKind, typeId, value);
      properties.Add(property);
      return property;
    }

    /// <summary>
    /// Linear scan by property id. Returns null when the id is absent, and the first match when an
    /// id repeats.
    /// </summary>
    internal BinaryProperty FindProperty(int id)
    {
      foreach (BinaryProperty property in this.properties)
      {
        if (property.Id == id)
        {
          return property;
        }
      }
      return null;
    }

    /// <summary>
    /// Both records must describe the same object, otherwise it throws. Values are compared by
    /// index. Two nulls count as equal, while a null and an empty string do not.
    /// </summary>
    internal static bool IsSameContent(BinaryObject obj1, BinaryObject obj2)
    {
      if (obj1.ClassId != obj2.ClassId)
      {
        throw new InvalidOperationException("Both binary objects must have the same class id.");
      }
      if (obj1.Id != obj2.Id)
      {
        throw new InvalidOperationException("Both binary objects must have the same id.");
      }

      for (int j = 0; j < obj1.properties.Count; j++)
      {
        string content1 = obj1.properties[j].Value;
        string content2 = obj2.properties[j].Value;
        if ((content1 != null && content2 != null) && (content1.Length != content2.Length))
        {
          return false;
        }
        if (content1 != content2)
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Writes one object element with one child element per property, in list order. This is the
    /// shape the stream constructor reads back.
    /// </summary>
    internal void WriteXml(XmlWriter writer)
    {
      writer.WriteStartElement(BinaryKeys.ObjectNode);
      writer.WriteAttributeString(BinaryKeys.Id, XmlConvert.ToString(this.id));
      writer.WriteAttributeString(BinaryKeys.ClassId, XmlConvert.ToString(this.classId));

      foreach (BinaryProperty p in this.properties)
      {
        writer.WriteStartElement(BinaryKeys.PropertyNode);
        writer.WriteAttributeString(BinaryKeys.Id, p.Id.ToString());
        writer.WriteAttributeString(BinaryKeys.MappingKind, ((int)p.MappingKind).ToString());
        writer.WriteAttributeString(BinaryKeys.TypeId, p.MappedTypeId.ToString());
        writer.WriteAttributeString(BinaryKeys.Value, p.Value);
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }
    #endregion

    #region Properties

    internal int ClassId
    {
      get { return classId; }
    }

    internal int Id
    {
      get { return id; }
    }

    internal IEnumerable<BinaryProperty> Properties
    {
      get { return properties; }
    }
    #endregion
  }
}
