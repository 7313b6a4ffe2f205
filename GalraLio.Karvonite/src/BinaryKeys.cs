/*
 * Defines fixed one- or two-letter string keys that other code can share instead of repeating the
 * literals.
 */
namespace GalraLio.Karvonite
{
    internal static class BinaryKeys
    {
        internal const string ClassId = "C";
        internal const string Id = "Id";
        internal const string MappingKind = "M";
        internal const string ObjectNode = "O";
        internal const string PropertyNode = "P";
        internal const string TypeId = "T";
        internal const string Value = "V";
    }
}
