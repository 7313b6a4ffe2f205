/*
 * Represents a class in the model, its place in a namespace, and the reflection data looked up for
 * it in the mapped assembly. ValidateCore calls UpdateReflectionData to resolve the mapped type by
 * namespace name and NameKey. It then fills the implements and inherits text and points the
 * inheritance element at the base class's model element. The class's errors are then set or
 * cleared. OnRead and OnWrite move the parameter count, the optional inheritance element and the
 * property children to and from XML, and OnWrite adds type attributes only once a mapped type has
 * been resolved.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

namespace GalraLio.Karvonite.Modeling {
  [DisplayName("Class")]
  public sealed class ClassElement : ModelElement {
    /// <summary>
    /// Comma-separated full display names of the mapped type's interfaces; null until the first
    /// refresh or clear, then empty when nothing resolves.
    /// </summary>
    private string implements;
    /// <summary>
    /// Comes either from XML in OnRead or from SetInheritance. SetInheritance creates it only for a
    /// non-null base class and later retargets it instead of replacing it.
    /// </summary>
    private InheritanceElement inheritance;
    private string inherits;
    /// <summary>
    /// Set only by UpdateReflectionData. Display properties fall back to names or empty text while
    /// it is null.
    /// </summary>
    private IMappedType mappedType;
    /// <summary>
    /// Type parameter count used to build the backtick suffix of NameKey.
    /// </summary>
    private int parameterCount;

    public ClassElement(NamespaceElement parent) 
      : base(parent) {
    }
    
    internal ClassElement(Model model, NamespaceElement parent, XmlNode node) 
      : base(model, parent, node) {
    }
    
    /// <summary>
    /// SetInheritance(null) retargets an existing inheritance element rather than removing it.
    /// </summary>
    private void ClearReflectionData() {
      SetInheritance(null);
      mappedType = null;
      implements = "";
      inherits = "";
    }

    /// <summary>
    /// The lookup key is the namespace name, a dot and the given name. For example, namespace
    /// "Shop" and "Map`2" give "Shop.Map`2". Null is returned whenever the assembly, its mapped
    /// assembly or the namespace is missing.
    /// </summary>
    private IMappedType GetMappedType(string name) {
      if(Assembly == null || Assembly.MappedAssembly == null || Namespace == null)
        return null;
      return Assembly.MappedAssembly.GetType(Namespace.Name + "." + name);
    }

    /// <summary>
    /// With no element yet and a null base class nothing is created; once an element exists, the
    /// new target, null included, is passed to SetTarget.
    /// </summary>
    private void SetInheritance(ClassElement baseClass) {
      if(inheritance == null) {
        if(baseClass != null)
          inheritance = new InheritanceElement(this, baseClass);
      }
      else
        inheritance.SetTarget(baseClass);
    }

    private void UpdateReflectionData() {
      // NameKey is used rather than Name so that generic classes match their backtick-suffixed
      // reflection names.
      mappedType = GetMappedType(NameKey);
      if(mappedType == null) {
        ClearReflectionData();
        return;
      }
      // For two interfaces, the names are joined as "First, Second". With none, the result is an
      // empty string.
      string[] interfaces = new string[mappedType.Interfaces.Count];
      for(int i = 0; i < mappedType.Interfaces.Count; i++)
        interfaces[i] = mappedType.Interfaces[i].FullDisplayName;
      implements = string.Join(", ", interfaces);
      // When BaseType is null, the earlier inheritance and inherits values are cleared.
      if(mappedType.BaseType != null) {
        // The inherits text below comes from the mapped base type whatever this model lookup
        // returns.
        ClassElement baseClass = Model.FindClass(mappedType.BaseType);
        SetInheritance(baseClass);
        inherits = mappedType.BaseType.FullDisplayName;
      } else {
        SetInheritance(null);
        inherits = "";
      }
    }

    /// <summary>
    /// Returns the resolved type's name when the given name maps to a type, otherwise the name
    /// unchanged.
    /// </summary>
    protected override string OnFormatName(string name) {
      IMappedType mappedType = GetMappedType(name);
      if(mappedType != null)
        return mappedType.Name;
      else
        return name;
    }

    protected override void OnRead(XmlNode node) {
      base.OnRead(node);
      // The base read runs first; XmlConvert.ToInt32 throws when the attribute text is not an
      // integer.
      parameterCount = XmlConvert.ToInt32(node.Attributes["ParameterCount"].Value);
      XmlNode inheritanceNode = node["Inheritance"];
      if(inheritanceNode != null)
        inheritance = new InheritanceElement(Model, this, inheritanceNode);
      // Each child of the Properties element is handed to a new PropertyElement with this class as
      // parent.
      foreach(XmlNode childNode in node["Properties"])
        new PropertyElement(Model, this, childNode);
    }

    protected override void OnWrite(XmlWriter writer) {
      base.OnWrite(writer);
      if(mappedType != null) {
        // BaseType is written as an empty string when the mapped type has no base type.
        writer.WriteAttributeString("BaseType", mappedType.BaseType == null ? "" : mappedType.BaseType.FriendlyName);
        writer.WriteAttributeString("Type", mappedType.FriendlyName);
      }
      writer.WriteAttributeString("ParameterCount", XmlConvert.ToString(parameterCount));
      if(inheritance != null)
        inheritance.Write(writer);
      writer.WriteStartElement("Properties");
      // Only PropertyElement children are written inside Properties, so the inheritance element is
      // not written twice.
      foreach(PropertyElement property in Elements.GetItems(typeof(PropertyElement)))
        property.Write(writer);
      writer.WriteEndElement();
    }

    /// <summary>
    /// Reflection data is refreshed first so every check below sees the current mapped type.
    /// </summary>
    protected override void ValidateCore() {
      UpdateReflectionData();
      // An element without a parent still gets its reflection data refreshed, but none of its
      // errors are touched.
      if(Parent == null)
        return;
      string message = null;
      // The same error covers a name that does not resolve and a resolved type that is not a
      // class.
      if(mappedType == null || !mappedType.IsClass)
        message = string.Format("The class '{0}' could not be found in the assembly file.", FullName);
      UpdateError(ModelElementError.ClassNotFound, message);
      // Without a mapped type the generic and constructor checks find nothing, so their errors
      // are cleared.
      message = null;
      if(mappedType != null && mappedType.IsGenericType)
        message = "Generics are't supported in this preview.";
      UpdateError(999999, message);
      message = null;
      if(mappedType != null && !mappedType.HasDefaultConstructor) {
        message = string.Format("The class '{0}' must have a default constructor.", mappedType.FullDisplayName);
      }
      UpdateError(ModelElementError.ClassHasNoParameterlessConstructor, message);
    }
        
    #region Properties

    internal InheritanceElement Inheritance {
      get {
        return inheritance;
      }
    }

    internal IMappedType MappedType {
      get {
        return mappedType;
      }
    }

    /// <summary>
    /// For example, Name "Map" with parameterCount 2 gives "Map`2", and a count of 0 gives the
    /// plain name.
    /// </summary>
    internal override string NameKey {
      get {
        if(parameterCount == 0)
          return base.Name;
        return Name + "`" + parameterCount.ToString();
      }
    }


    [Browsable(false)]
    public ClassElement Ancestor {
      get {
        // Null when no inheritance element exists.
        return Inheritance != null ? Inheritance.BaseClass : null;
      }
    }

    [Browsable(false)]
    public AssemblyElement Assembly {
      get {
        NamespaceElement ns = Namespace;
        return ns != null ? ns.Assembly : null;
      }
    }

    public override bool CanParent(Type type) {
      return type == typeof(PropertyElement) || type == typeof(InheritanceElement);
    }

    public override string DisplayName {
      get {
        if(mappedType != null)
          return mappedType.DisplayName;
        return base.DisplayName;
      }
    }

    /// <summary>
    /// <para>Gets the fully qualified name of the element.</para>
    /// </summary>
    [Description("The fully qualified name of the element.")]
    [MergableProperty(false)]
    [DisplayName("Full Name")]
    public string FullName {
      get {
        // Without model or parent only Name is returned. An unresolved class under "Shop" named
        // "Order" gives "Shop.Order", and a resolved one gives the mapped type's full display
        // name.
        if(Model == null || Parent == null)
          return Name;
        if(mappedType == null)
          return Parent.Name + "." + Name;
        else
          return mappedType.FullDisplayName;
     }
    }

    /// <summary>
    /// <para>Gets a value that indicates whether this is a generic 
    /// type.</para>
    /// </summary>
    [Browsable(false)]
    [Description("Indicates whether this is a generic type.")]
    [Category("Common")]
    public string Generic {
      get {
        // Text "True" or "False" from bool.ToString, or empty while unresolved.
        if(mappedType != null)
          return mappedType.IsGenericType.ToString();
        return "";
      }
    }

    /// <summary>
    /// <para>Gets the interfaces implemented by this class.</para>
    /// </summary>
    [Description("The interfaces implemented by this class.")]
    [Category("Common")]
    public string Implements {
      get {
        return implements;
      }
    }

    /// <summary>
    /// <para>Gets a value that defines the way this class participates 
    /// in inheritance.</para>
    /// </summary>
    [DisplayName("Inheritance Modifier")]
    [Description("Defines the way this class participates in inheritance.")]
    public string InheritanceModifier_ {
      get {
        if(mappedType != null)
          return Model.DisplayManager.GetInheritanceModifier(mappedType.InheritanceModifier);
        return "";
      }
    }

    /// <summary>
    /// <para>Gets the base type of this class.</para>
    /// </summary>
    [Category("Common")]
    [Description("The base type of this class.")]
    public string Inherits {
      get {
        return inherits;
      }
    }

    /// <summary>
    /// <para>Gets the namespace associated with this class.</para>
    /// </summary>
    [Browsable(false)]
    public NamespaceElement Namespace {
      get {
        // Null when the parent is not a NamespaceElement, which also makes Assembly null and stops
        // type lookups.
        return Parent as NamespaceElement;
      }
    }

    /// <summary>
    /// <para>Gets the number of type parameters in a generic type definition.</para>
    /// </summary>
    [DefaultValue(0)]
    [Browsable(false)]
    [DisplayName("Parameter Count")]
    [Description("The number of type parameters in a generic type definition.")]
    public int ParameterCount {
      get {
        return parameterCount;
      }
      set {
        // Negative values clamp to 0, so -3 becomes 0. An unchanged value skips the
        // Begin/EndChangeProperty bracket and raises no change.
        if(value < 0)
          value = 0;
        if(value != parameterCount) {
          BeginChangeProperty("Parameter Count");
          parameterCount = value;
          EndChangeProperty();
        }
      }
    }

    public override Type ShapeType {
      get {
        return typeof(Diagrams.ClassDiagram.ClassNodeShape);
      }
    }
    #endregion

    public override string ToString() {
      return FullName;
    }
  }
}
