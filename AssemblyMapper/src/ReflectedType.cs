/*
 * Takes a snapshot of a System.Type into plain fields, so the description can be serialized and
 * read without the Type. Populate fills every field in one pass. The leaf flag decides whether
 * interfaces, declared fields and declared properties are also captured. Nested descriptions of
 * property, base, element and interface types are always built as leaves, so the walk stops one
 * level down. The name lookups and IsAssignableFrom then work purely on stored strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace GalraLio.Karvonite.Modeling
{
    [Serializable]
    internal class ReflectedType : IReflectedType
    {
        /// <summary>
        /// Selects public and non-public instance members declared on the type itself; static and
        /// inherited members are left out.
        /// </summary>
        private const BindingFlags bindingFlags = BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | BindingFlags.DeclaredOnly;
        private string assemblyName;
        private string assemblyQualifiedName;
        /// <summary>
        /// Each entry is the full name, a comma and the assembly simple name of one class in the
        /// base chain, nearest first.
        /// </summary>
        private string[] baseTypes;
        private IReflectedType collectionItemType;
        private ReadOnlyCollection<IMappedField> declaredFields;
        private ReadOnlyCollection<IMappedProperty> declaredProperties;
        private string displayName;
        private string friendlyName;
        private bool globalAssemblyCache;
        private ReadOnlyCollection<IReflectedType> interfaces;
        private InheritanceModifier inheritanceModifier;
        private bool isAbstract;
        private bool isArray;
        private bool isClass;
        private bool isCollection;
        private bool isEnum;
        private bool isGenericType;
        private bool isInterface;
        private bool isPredefined;
        private bool isSealed;
        private bool isValueType;
        private string fullName;
        private string fullDisplayName;
        private string name;
        private string namespace_;
        private bool supportsChangeTracking;

        #region Constructors

        /// <summary>
        /// The two-argument form builds a full description with interfaces, fields and properties;
        /// MappedType uses it.
        /// </summary>
        internal ReflectedType(Type type, Language language)
            : this(type, language, false)
        {
        }

        internal ReflectedType(Type type, Language language, bool leaf)
        {
            this.Populate(type, language, leaf);
        }

        #endregion

        #region Public Properties

        public string AssemblyName
        {
            get { return assemblyName; }
        }

        public string AssemblyQualifiedName
        {
            get { return assemblyQualifiedName; }
        }

        public IEnumerable<string> BaseTypes
        {
            get
            {
                // Yielding item by item keeps callers from casting the result back to the array
                // and changing it.
                foreach (string item in baseTypes)
                {
                    yield return item;
                }
            }
        }

        public IReflectedType CollectionItemType
        {
            get { return collectionItemType; }
        }

        public ReadOnlyCollection<IMappedField> DeclaredFields
        {
            get { return declaredFields; }
        }

        public ReadOnlyCollection<IMappedProperty> DeclaredProperties
        {
            get { return declaredProperties; }
        }

        public string DisplayName
        {
            get { return displayName; }
        }

        public string FullDisplayName
        {
            get { return fullDisplayName; }
        }

        public string FullName
        {
            get { return fullName; }
        }

        public string FriendlyName
        {
            get { return friendlyName; }
        }

        public IMappedField GetDeclaredField(string name)
        {
            // Null for leaf descriptions, which then report no field; otherwise a linear,
            // case-sensitive search returns the first field with that name.
            if (declaredFields != null)
            {
                foreach (IMappedField mappedField in declaredFields)
                {
                    if (mappedField.Name == name)
                    {
                        return mappedField;
                    }
                }
            }
            return null;
        }

        public IMappedProperty GetDeclaredProperty(string name)
        {
            if (declaredProperties != null)
            {
                foreach (IMappedProperty mappedProperty in declaredProperties)
                {
                    if (mappedProperty.Name == name)
                    {
                        return mappedProperty;
                    }
                }
            }
            return null;
        }

        public IReflectedType GetInterface(string name)
        {
            if (interfaces != null)
            {
                foreach (IReflectedType reflectedType in interfaces)
                {
                    // Matches on the interface's full name, so callers must pass a
                    // namespace-qualified name, e.g. System.IDisposable.
                    if (reflectedType.FullName == name)
                    {
                        return reflectedType;
                    }
                }
            }
            return null;
        }

        public bool GlobalAssemblyCache
        {
            get { return globalAssemblyCache; }
        }

        public InheritanceModifier InheritanceModifier
        {
            get { return inheritanceModifier; }
        }

        public ReadOnlyCollection<IReflectedType> Interfaces
        {
            get { return interfaces; }
        }

        public bool IsAbstract
        {
            get { return isAbstract; }
        }

        public bool IsArray
        {
            get { return isArray; }
        }

        /// <summary>
        /// Compares friendly names: the result is true when the candidate is this very type or
        /// lists this type in its base chain. Interfaces never appear in BaseTypes, so an interface
        /// only matches itself.
        /// </summary>
        public bool IsAssignableFrom(IReflectedType type)
        {
            //Parameter checking disabled for perf.
            if (type.FriendlyName == this.FriendlyName)
            {
                return true;
            }
            else
            {
                // The list covers every ancestor, so a grandparent class matches as well as a
                // direct base.
                foreach (string str in type.BaseTypes)
                {
                    if (str == this.FriendlyName)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsClass
        {
            get { return isClass; }
        }

        public bool IsCollection
        {
            get { return isCollection; }
        }

        public bool IsEnum
        {
            get { return isEnum; }
        }

        public bool IsGenericType
        {
            get { return isGenericType; }
        }

        public bool IsInterface
        {
            get { return isInterface; }
        }

        public bool IsPredefined
        {
            get { return isPredefined; }
        }

        public bool IsSealed
        {
            get { return isSealed; }
        }

        public bool IsValueType
        {
            get { return isValueType; }
        }

        public string Name
        {
            get { return name; }
        }

        public string Namespace
        {
            get { return namespace_; }
        }

        public bool SupportsChangeTracking
        {
            get { return supportsChangeTracking; }
        }

        #endregion

        #region Private Methods

        private void Populate(Type type, Language language, bool leaf)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // Looks up ICollection<T> by its generic definition name; a type implementing it for
            // two different T makes GetInterface throw AmbiguousMatchException.
            Type collectionInterface = type.GetInterface(typeof(System.Collections.Generic.ICollection<>).FullName);

            this.assemblyName = type.Assembly.GetName().Name;
            this.assemblyQualifiedName = type.AssemblyQualifiedName;
            this.fullName = type.FullName;
            this.name = type.Name;
            this.namespace_ = type.Namespace;
            // Display names are computed twice: without the namespace for DisplayName and with it
            // for FullDisplayName.
            this.displayName = DisplayManager.GetDisplayName(type, language, false);
            this.fullDisplayName = DisplayManager.GetDisplayName(type, language, true);
            this.globalAssemblyCache = type.Assembly.GlobalAssemblyCache;
            this.isAbstract = type.IsAbstract;
            this.isArray = type.IsArray;
            // Arrays are excluded even when they expose ICollection<T>, so only non-array
            // collections get an element type.
            this.isCollection = (collectionInterface != null) && (!isArray);
            this.isClass = type.IsClass;
            this.isEnum = type.IsEnum;
            this.isGenericType = type.IsGenericType;
            this.isInterface = type.IsInterface;
            // Reads the IsGenericType property, so isGenericType must be assigned first; generic
            // types are never treated as predefined.
            this.isPredefined = (!IsGenericType) && Mapping.Model.IsPredefinedType(type);
            this.isSealed = type.IsSealed;
            this.isValueType = type.IsValueType;
            // Relies on fullName and assemblyName being set above; the format matches the
            // BaseTypes entries, which IsAssignableFrom depends on.
            this.friendlyName = this.FullName + "," + this.AssemblyName;
            // No code in this class sets it to anything other than false.
            this.supportsChangeTracking = false;

            if (isCollection)
            {
                // The element type is the interface's first generic argument, e.g. Int32 for
                // List<int>, described as a leaf.
                collectionItemType = new ReflectedType(collectionInterface.GetGenericArguments()[0], language, true);
            }

            List<string> baseTypeInfos = new List<string>();

            // Walks up until BaseType is null; e.g. for class B deriving from A, the entries are A
            // and then System.Object, and interfaces collect nothing.
            for (Type baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
            {
                baseTypeInfos.Add(baseType.FullName + "," + baseType.Assembly.GetName().Name);
            }
            this.baseTypes = baseTypeInfos.ToArray();

            // Leaf descriptions skip member and interface capture, leaving those collections null;
            // this stops each property type from pulling in its own properties without end.
            if (!leaf)
            {
                this.PopulateInterfaces(type, language);
                this.PopulateDeclaredFields(type, language);
                this.PopulateDeclaredProperties(type, language);
            }

            // Static classes are both abstract and sealed in metadata, so that test must come
            // before the single-flag ones; interfaces, being abstract, get Abstract.
            if (type.IsAbstract && type.IsSealed)
            {
                this.inheritanceModifier = InheritanceModifier.Static;
            }
            else if (type.IsSealed)
            {
                this.inheritanceModifier = InheritanceModifier.Sealed;
            }
            else if (type.IsAbstract)
            {
                this.inheritanceModifier = InheritanceModifier.Abstract;
            }
            else
            {
                this.inheritanceModifier = InheritanceModifier.None;
            }
        }

        private void PopulateDeclaredFields(Type type, Language language)
        {
            List<IMappedField> fieldList = new List<IMappedField>();

            foreach (FieldInfo fieldInfo in type.GetFields(bindingFlags))
            {
                fieldList.Add(new MappedField(fieldInfo, language));
            }

            // Wrapping the list in a ReadOnlyCollection stops callers from adding or removing
            // fields through DeclaredFields.
            this.declaredFields = new System.Collections.ObjectModel.ReadOnlyCollection<IMappedField>(fieldList);
        }

        private void PopulateDeclaredProperties(Type type, Language language)
        {
            List<IMappedProperty> propertyList = new List<IMappedProperty>();

            // Properties with index parameters, such as indexers, are included too, since
            // GetProperties does not filter them.
            foreach (PropertyInfo propertyInfo in type.GetProperties(bindingFlags))
            {
                propertyList.Add(new MappedProperty(propertyInfo, language));
            }

            this.declaredProperties = new System.Collections.ObjectModel.ReadOnlyCollection<IMappedProperty>(propertyList);
        }

        private void PopulateInterfaces(Type type, Language language)
        {
            List<IReflectedType> interfaceList = new List<IReflectedType>();
            // GetInterfaces includes interfaces inherited from base types and other interfaces,
            // not only those declared here; each becomes a leaf.
            Type[] types = type.GetInterfaces();

            foreach (Type interfaceType in types)
            {
                interfaceList.Add(new ReflectedType(interfaceType, language, true));
            }

            this.interfaces = new System.Collections.ObjectModel.ReadOnlyCollection<IReflectedType>(interfaceList);
        }

        #endregion
    }
}
