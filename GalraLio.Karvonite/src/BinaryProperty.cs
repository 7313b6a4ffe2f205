/*
 * Holds one stored property of a serialized object: the property id that matches it to the model,
 * its mapping kind, its mapped type id and its value as text. All fields are set once in the
 * constructor and only read afterwards.
 */
using GalraLio.Karvonite.Mapping;

namespace GalraLio.Karvonite
{
  internal sealed class BinaryProperty
  {
    int id;
    MappingKind mappingKind;
    int mappedTypeId;
    string value;

    /// <summary>
    /// Initializes a new instance of the <see cref="BinaryProperty"/> class.
    /// </summary>
    internal BinaryProperty(int id, MappingKind mappingKind, int mappedTypeId, string value)
    {
      this.id = id;
      this.mappingKind = mappingKind;
      this.mappedTypeId = mappedTypeId;
      this.value = value;
    }

    internal int Id
    {
      get { return id; }
    }

    internal int MappedTypeId
    {
      get { return mappedTypeId; }
    }

    internal MappingKind MappingKind
    {
      get { return mappingKind; }
    }

    internal string Value
    {
      get { return value; }
    }
  }
}
