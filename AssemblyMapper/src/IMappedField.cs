/*
 * Read-only view of a field: its name and its display-ready access modifier text.
 */
namespace GalraLio.Karvonite.Modeling
{
    public interface IMappedField
    {
        string AccessModifier
        {
            get;
        }

        string Name
        {
            get;
        }
    }
}
