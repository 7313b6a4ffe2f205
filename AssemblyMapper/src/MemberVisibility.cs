/*
 * Visibility levels ordered from least to most visible; MappedProperty compares them numerically.
 */
namespace GalraLio.Karvonite.Modeling
{
    internal enum MemberVisibility
    {
        Private,
        Protected,
        Internal,
        ProtectedInternal,
        Public
    }
}
