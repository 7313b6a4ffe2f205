/*
 * Loads a mapping model from an XML file. The root must be marked valid, carries an evolution
 * number and a GUID, and nests assemblies, namespaces and class nodes; each class node becomes a
 * ClassElement in the class collection. Elements registered by id are then initialized in one pass
 * and prepared in a second, so every Prepare runs after all Initialize calls have finished. The
 * model keeps the object space that created it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GalraLio.Karvonite.Mapping
{
  /// <summary>
  /// Encapsulates information about mapped classes and properties.
  /// </summary>
  public sealed class Model
  {
    ClassElementCollection classes;
    /// <summary>
    /// Filled through RegisterElement; Dictionary.Add throws on a duplicate id.
    /// </summary>
    Dictionary<int, ModelElement> elements = new Dictionary<int, ModelElement>();
    int evolution;
    Guid guid;
    ObjectSpace objectSpace;

    internal Model(ObjectSpace objectSpace, string fileName)
    {
      if (objectSpace == null) throw new ArgumentNullException("objectSpace");
      if (fileName == null) throw new ArgumentNullException("fileName");
      this.objectSpace = objectSpace;
      this.ReadDocument(fileName);
    }

    /// <summary>
    /// Rebuilds the class collection on each call, keeping earlier classes and appending this
    /// namespace's, so classes from all namespaces accumulate.
    /// </summary>
    void PopulateClasses(XmlNode assemblyNode, XmlNode namespaceNode)
    {
      List<ClassElement> list = new List<ClassElement>();
      if (this.classes != null) list.AddRange(this.classes);
      foreach (XmlNode node in namespaceNode["Classes"])
      {
        ClassElement c = new ClassElement(this, node);
        list.Add(c);
      }
      this.classes = new ClassElementCollection(list);
    }

    void ReadDocument(string fileName)
    {
      using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(fs);
        XmlNode modelNode = doc.DocumentElement;
        // A file whose IsValid attribute is false is rejected before anything else is read.
        if (!XmlConvert.ToBoolean(modelNode.Attributes["IsValid"].Value)) throw new ModelException("Model file contains errors.");

        evolution = XmlConvert.ToInt32(modelNode.Attributes["Evolution"].Value);
        guid = XmlConvert.ToGuid(modelNode.Attributes["Guid"].Value);

        foreach (XmlNode assemblyNode in modelNode["Assemblies"])
        {
          foreach (XmlNode namespaceNode in assemblyNode["Namespaces"])
          {
            this.PopulateClasses(assemblyNode, namespaceNode);
          }
        }
      }

      // Runs after the file is closed and every class node has been read.
      foreach (ModelElement element in elements.Values)
      {
        element.Initialize();
      }

      foreach (ModelElement element in elements.Values)
      {
        element.Prepare();
      }
    }
    internal int Evolution
    {
      get { return evolution; }
    }
    internal void RegisterElement(ModelElement element)
    {
      this.elements.Add(element.Id, element);
    }

    /// <summary>
    /// Gets the classes in this <see cref="Model"/> instance.
    /// </summary>
    public ClassElementCollection Classes
    {
      get { return classes; }
    }

    public Guid Guid
    {
      get { return guid; }
    }

    /// <summary>
    /// Determines whether the specified System.Type is predefined type for Karvonite due to built in mappers.
    /// </summary>
    public static bool IsPredefinedType(Type type)
    {
      // Looks the type up among the built-in mappers by its assembly-qualified name.
      if (type == null) throw new ArgumentNullException("type");
      return PredefinedTypeMapper.GetTypeMapper(type.AssemblyQualifiedName) != null;
    }

    public ObjectSpace ObjectSpace
    {
      get { return objectSpace; }
    }
  }
}
