/*
 * Read-only view of a property: its name, readable and writable flags, one access modifier string
 * for the whole property, and a description of its type.
 */
namespace GalraLio.Karvonite.Modeling
{
    public interface IMappedProperty
    {
        string AccessModifier
        {
            get;
        }

        bool CanRead
        {
            get;
        }

        bool CanWrite
        {
            get;
        }

        string Name
        {
            get;
        }

        IReflectedType PropertyType
        {
            get;
        }
    }
}
