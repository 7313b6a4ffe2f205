/*
 * Contract for a detached description of a type: identity strings, classification flags, an
 * optional collection element type and member lists. It also offers lookups by name and an
 * assignability test that work on stored names rather than live Type objects. The
 * InheritanceModifier enum beside it folds the abstract and sealed flags into one value.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GalraLio.Karvonite.Modeling
{
    public interface IReflectedType
    {
        string AssemblyName
        {
            get;
        }

        string AssemblyQualifiedName
        {
            get;
        }

        IEnumerable<string> BaseTypes
        {
            get;
        }

        IReflectedType CollectionItemType
        {
            get;
        }

        /// <summary>
        /// ReflectedType leaves this null for leaf descriptions, as it does DeclaredProperties and
        /// Interfaces.
        /// </summary>
        ReadOnlyCollection<IMappedField> DeclaredFields
        {
            get;
        }

        ReadOnlyCollection<IMappedProperty> DeclaredProperties
        {
            get;
        }

        string DisplayName
        {
            get;
        }

        /// <summary>
        /// In ReflectedType this is the full name, a comma and the assembly simple name, the same
        /// format used for each BaseTypes entry.
        /// </summary>
        string FriendlyName
        {
            get;
        }

        string FullName
        {
            get;
        }

        string FullDisplayName
        {
            get;
        }

        IMappedField GetDeclaredField(string name);

        IMappedProperty GetDeclaredProperty(string name);

        IReflectedType GetInterface(string name);

        bool GlobalAssemblyCache
        {
            get;
        }

        InheritanceModifier InheritanceModifier
        {
            get;
        }

        ReadOnlyCollection<IReflectedType> Interfaces
        {
            get;
        }

        bool IsAbstract
        {
            get;
        }

        bool IsArray
        {
            get;
        }

        bool IsAssignableFrom(IReflectedType type);

        bool IsClass
        {
            get;
        }

        bool IsCollection
        {
            get;
        }

        bool IsEnum
        {
            get;
        }

        bool IsInterface
        {
            get;
        }

        bool IsGenericType
        {
            get;
        }

        bool IsPredefined
        {
            get;
        }

        bool IsSealed
        {
            get;
        }

        bool IsValueType
        {
            get;
        }

        string Name
        {
            get;
        }

        string Namespace
        {
            get;
        }

        bool SupportsChangeTracking
        {
            get;
        }
    }

    public enum InheritanceModifier
    {
        None,
        Abstract,
        Sealed,
        /// <summary>
        /// Chosen when a type is both abstract and sealed, which is how static classes appear in
        /// metadata.
        /// </summary>
        Static
    }
}
