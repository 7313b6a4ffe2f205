/*
 * Extends a type description with its base type and whether a parameterless constructor exists.
 */
namespace GalraLio.Karvonite.Modeling
{
    public interface IMappedType : IReflectedType
    {
        IReflectedType BaseType
        {
            get;
        }

        bool HasDefaultConstructor
        {
            get;
        }
    }
}
